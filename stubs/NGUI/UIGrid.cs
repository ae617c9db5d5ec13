// Stand-in for NGUI's UIGrid and UITable: Reposition lays the active children out, in their order,
// on cells of a fixed size (a grid in rows, a table in one column downward).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    [SerializeField] float mCellWidth = 200f;
    [SerializeField] float mCellHeight = 200f;
    [SerializeField] int mMaxPerLine;

    public void Reposition() { Layout(transform, mCellWidth, mCellHeight, mMaxPerLine); }

    /// <summary>Places the active children row by row, perLine to a row (0: one row).</summary>
    internal static void Layout(Transform parent, float cellWidth, float cellHeight, int perLine)
    {
        int index = 0;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            int column = perLine > 0 ? index % perLine : index;
            int row = perLine > 0 ? index / perLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}

public class UITable : MonoBehaviour
{
    [SerializeField] float mCellHeight = 100f;

    public void Reposition() { UIGrid.Layout(transform, 0f, mCellHeight, 1); }
}
