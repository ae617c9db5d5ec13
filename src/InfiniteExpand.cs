using UnityEngine;

/// <summary>
/// InfiniteScroll whose rows (InfiniteExpandObject) can be expanded, one row at a time.
/// </summary>
public class InfiniteExpand : InfiniteScroll
{
    /// <summary>
    /// Expands the row at display position index and closes all others; an index outside the
    /// rows closes them all.
    /// </summary>
    public void SetIndexExpand(int index)
    {
        for (int i = 0; i < listItemInScroll.Count; i++)
        {
            if (listItemInScroll[i] == null)
            {
                continue;
            }
            InfiniteExpandObject row = listItemInScroll[i].GetComponent<InfiniteExpandObject>();
            if (row == null)
            {
                continue;
            }
            if (i == index)
            {
                row.ExpandObject();
            }
            else
            {
                row.UnExpandObject();
            }
        }
        Reposition();
    }

    public void UnExpandAll()
    {
        SetIndexExpand(-1);
    }
}
