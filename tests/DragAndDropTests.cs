/*
 * Checks the drag-and-drop manager with boxes built in code. Each box carries a Probe that answers
 * whether its element may be dragged or its receiver may take a drop. One more Probe, registered
 * with the manager in the constructor, records each notification it gets as a line in Told.
 * Host.Drag moves the pointer from an element toward a target. Each test compares the recorded
 * begin, per-move, cancel and drop lines and the element's final position.
 */
using System.Collections.Generic;
using System.Linq;
using inferno;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DragAndDropTests : SceneTest
{
    // Answers the can-drag and can-receive checks of its object; as a registered listener, writes what it is told.
    public class Probe : MonoBehaviour, IDragAndDropElementCanDrag, IDragAndDropReceiverCanReceive, IDragAndDropBeginDragListener,
        IDragAndDropDragListener, IDragAndDropCancelListener, IDragAndDropDropListener
    {
        /// <summary>
        /// A single flag answers both the can-drag and the can-receive check, so it works for an
        /// element box and a receiver box alike.
        /// </summary>
        public bool Allow = true;
        public List<string> Told = new List<string>();

        public bool CanDrag(DragAndDropManager manager, DragAndDropElement element) { return Allow; }

        public bool CanReceiveElement(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver dropReceiver) { return Allow; }

        public void OnBeginDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOverEnter, PointerEventData eventData)
        {
            Told.Add("begin " + element.name + Names(receiversOverEnter));
        }

        public void OnDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOverEnter, DragAndDropReceiver[] receiversOver, DragAndDropReceiver[] receiversOverExit, PointerEventData eventData)
        {
            // A move line reads "+entered =over -exited". For example, the move that first reaches
            // A gives "+ A = A -", and a move over nothing gives "+ = -".
            Told.Add("+" + Names(receiversOverEnter) + " =" + Names(receiversOver) + " -" + Names(receiversOverExit));
        }

        public void OnCancelDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOver, PointerEventData eventData)
        {
            Told.Add("cancel over" + Names(receiversOver));
        }

        public void OnDrop(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver dropReceiver, DragAndDropReceiver[] receiversOver, PointerEventData eventData)
        {
            Told.Add("drop on " + dropReceiver.name + " over" + Names(receiversOver));
        }

        static string Names(DragAndDropReceiver[] receivers)
        {
            // Each name gets a leading space; an empty array yields an empty string, which keeps
            // the move lines' fixed shape.
            return string.Concat(receivers.Select(r => " " + r.name));
        }
    }

    Probe listener;

    public DragAndDropTests()
    {
        // xUnit builds a new instance for each test, so each test registers its own listener and
        // starts with an empty Told.
        listener = new GameObject("Listener").AddComponent<Probe>();
        DragAndDropManager.Instance.Register(listener);
    }

    /// <summary>
    /// Builds a size-by-size RectTransform centred at (x, y) with a Probe, so the box answers the
    /// manager's checks through Allow, then adds T and returns it.
    /// </summary>
    static T Box<T>(string name, float x, float y, float size) where T : Component
    {
        GameObject go = new GameObject(name);
        RectTransform rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(size, size);
        rt.position = new Vector3(x, y, 0);
        go.AddComponent<Probe>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void L11_Drag_and_drop()
    {
        DragAndDropElement element = Box<DragAndDropElement>("E", 100, 100, 80);
        Box<DragAndDropReceiver>("A", 500, 500, 200);

        Host.Drag(element.gameObject, new Vector2(500, 500));

        // Three moves pass over nothing, one enters A, one stays over A, then the drop lands on A.
        // The element ends at the drop point.
        Assert.Equal(new[] { "begin E", "+ = -", "+ = -", "+ = -", "+ A = A -", "+ = A -", "drop on A over A" }, listener.Told);
        Assert.Equal(new Vector3(500, 500, 0), element.transform.position);
    }

    [Fact]
    public void Nothing_moves_when_the_element_cannot_be_dragged_and_a_refused_drop_cancels_and_puts_it_back()
    {
        DragAndDropElement element = Box<DragAndDropElement>("E", 100, 100, 80);
        DragAndDropReceiver receiver = Box<DragAndDropReceiver>("A", 500, 500, 200);
        element.GetComponent<Probe>().Allow = false;
        Host.Drag(element.gameObject, new Vector2(500, 500));
        // An element that refuses dragging produces no notification at all and stays at its start.
        Assert.Empty(listener.Told);
        Assert.Equal(new Vector3(100, 100, 0), element.transform.position);

        element.GetComponent<Probe>().Allow = true;
        receiver.GetComponent<Probe>().Allow = false;
        // With 1 as the third argument the drag records a single move, the one that enters A.
        Host.Drag(element.gameObject, new Vector2(500, 500), 1);
        Assert.Equal(new[] { "begin E", "+ A = A -", "cancel over A" }, listener.Told);
        // A drop on a refusing receiver is reported as a cancel, and the element returns to (100,
        // 100).
        Assert.Equal(new Vector3(100, 100, 0), element.transform.position);
    }

    [Fact]
    public void Receivers_are_told_entered_over_and_exited_and_the_first_accepting_one_under_the_drop_receives()
    {
        DragAndDropElement element = Box<DragAndDropElement>("E", 250, 500, 80);
        Box<DragAndDropReceiver>("A", 500, 500, 200);
        Box<DragAndDropReceiver>("B", 800, 500, 200).GetComponent<Probe>().Allow = false;
        Box<DragAndDropReceiver>("C", 850, 500, 200);
        // The inactive box overlaps C but never appears in any line.
        Box<DragAndDropReceiver>("Off", 850, 500, 200).gameObject.SetActive(false);

        Host.Drag(element.gameObject, new Vector2(800, 500), 5);

        // A is entered and then exited on the way. B and C are entered together. The drop goes to
        // C, which accepts, though B, which refuses, is also under the pointer.
        Assert.Equal(new[] { "begin E", "+ = -", "+ A = A -", "+ = A -", "+ = - A", "+ B C = B C -", "drop on C over B C" }, listener.Told);
    }
}
