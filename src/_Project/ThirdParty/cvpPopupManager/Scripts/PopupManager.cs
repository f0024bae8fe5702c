/*
 * Keeps the shown popups in a list whose last entry is the top, and mirrors that order in the
 * canvas's child order. Show moves a popup to the end and Remove takes one out, and both then call
 * RefreshBackground, which re-sorts the siblings and recolours the background. Whichever popup
 * becomes the top is told through PopupHaveBeenActivated. LateUpdate repeats the re-sort whenever
 * the child order drifts from the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Keeps the stack of shown popups under its canvas, with the modal background just under the top one.
 * The background and the back key close the top popup when it allows it.
 */
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake. OnBackgroundClick reads it, so a manager must have woken
    /// first.
    /// </summary>
    public static PopupManager instance { get; private set; }

    [Tooltip("Where the shown popups are placed (this transform when empty)")]
    public Transform canvas;
    [Tooltip("The modal background, placed under the top popup")]
    public PopupBackground background;

    private List<Popup> stack = new List<Popup>();

    private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }

    void Awake()
    {
        instance = this;
        if (canvas == null)
        {
            canvas = transform;
        }
        RefreshBackground();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Popup top = GetTopPopup();
            if (top != null && !top.IsForced())
            {
                top.CloseWithBackButton();
            }
        }
    }

    public Popup GetTopPopup()
    {
        // Unity's destroyed objects compare equal to null, so popups destroyed without Remove are
        // dropped here before the top is read.
        stack.RemoveAll(popup => popup == null);
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }

    public void Show(Popup popup)
    {
        // Removing first means that showing an already shown popup moves it to the top instead of
        // listing it twice.
        stack.Remove(popup);
        stack.Add(popup);

        popup.transform.SetParent(canvas, false);
        popup.gameObject.SetActive(true);
        popup.transform.SetAsLastSibling();
        Debug.Log(LogHeader + "Show " + popup.name + " (" + stack.Count + " shown)");

        RefreshBackground();
        popup.PopupHaveBeenActivated();
    }

    public void Remove(Popup popup, bool callPopupRemoveFromStackCallback)
    {
        // Read before removing, so the new top is activated only when the removed popup was the
        // top.
        Popup top = GetTopPopup();
        if (!stack.Remove(popup))
        {
            return;
        }
        Debug.Log(LogHeader + "Remove " + popup.name + " (" + stack.Count + " shown)");

        if (callPopupRemoveFromStackCallback)
        {
            popup.PopupHaveBeenRemovedFromStack();
        }

        RefreshBackground();
        if (popup == top && stack.Count > 0)
        {
            GetTopPopup().PopupHaveBeenActivated();
        }
    }

    public static void OnBackgroundClick()
    {
        Popup top = instance.GetTopPopup();
        if (top != null && top.backgroundCanClose && top.IsClosableByClient() && !top.IsForced())
        {
            top.Close();
        }
    }

    void LateUpdate()
    {
        // A popup puts itself last in its Start: keep the stack's order, the background under the top popup
        Popup top = GetTopPopup();
        int last = canvas.childCount - 1;
        // For example, with five children the top popup must sit at index 4 and the background at
        // index 3; anything else triggers a re-sort.
        bool misplaced = top != null && (top.transform.GetSiblingIndex() != last || (background != null && background.transform.GetSiblingIndex() != last - 1));
        bool shownAlone = top == null && background != null && background.gameObject.activeSelf;
        if (misplaced || shownAlone)
        {
            RefreshBackground();
        }
    }

    void RefreshBackground()
    {
        Popup top = GetTopPopup();
        // Sending the lower popups last in stack order, then the background, then the top,
        // rebuilds their relative order, and leaves other canvas children beneath them.
        for (int i = 0; i < stack.Count - 1; i++)
        {
            stack[i].transform.SetAsLastSibling();
        }

        if (background != null)
        {
            background.gameObject.SetActive(top != null);
            if (top != null)
            {
                background.transform.SetParent(canvas, false);
                background.transform.SetAsLastSibling();
                background.GetComponent<Image>().color = top.backgroundColor;
            }
        }

        if (top != null)
        {
            top.transform.SetAsLastSibling();
        }
    }
}
