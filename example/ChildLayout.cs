using UnityEngine;

/// <summary>
/// Lays its active children out in rows of cells centred on it (the scene's layout groups: the stand-in UI lays
/// nothing out). Used for the hand, the card lists, the bank's product lists and the enum values.
/// </summary>
public class ChildLayout : MonoBehaviour
{
    public int columns = 1;
    public Vector2 cell = new Vector2(200, 200);

    void OnEnable()
    {
        Arrange();
    }

    void OnTransformChildrenChanged()
    {
        Arrange();
    }

    public void Arrange()
    {
        int count = 0;
        foreach (Transform child in transform)
        {
            count += child.gameObject.activeSelf ? 1 : 0;
        }
        int index = 0;
        int rows = (count + columns - 1) / columns;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                int inRow = Mathf.Min(columns, count - index / columns * columns);
                child.localPosition = new Vector3((index % columns - (inRow - 1) / 2f) * cell.x, ((rows - 1) / 2f - index / columns) * cell.y, 0);
                index++;
            }
        }
    }
}
