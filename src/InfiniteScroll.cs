using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List widget: one row per item, each a copy of ItemInScrollPrefab placed under Grid. A row is
/// given its item through InfiniteObject.LoadItemInScroll, then passed to the screen's callback.
/// Rows are kept for the next load and given the new items in order; rows beyond the new list
/// are cleared and hidden, so listItemInScroll may hold inactive rows.
/// </summary>
public class InfiniteScroll : MonoBehaviour
{
    public delegate void FunctionInfiniteObject(GameObject obj);

    public GameObject ItemInScrollPrefab;

    public UIGrid Grid;

    /// <summary>
    /// The rows in display order, row i showing item i of the last list loaded.
    /// </summary>
    [System.NonSerialized]
    public List<GameObject> listItemInScroll = new List<GameObject>();

    public void LoadInfiniteScroll<T>(List<T> listData)
    {
        LoadRows(listData, null, null);
    }

    public void LoadInfiniteScroll<T>(List<T> listData, FunctionInfiniteObject onUpdateObject)
    {
        LoadRows(listData, onUpdateObject, null);
    }

    public void LoadInfiniteScroll<T>(List<T> listData, List<EventDelegate> onLoadScrollDone)
    {
        LoadRows(listData, null, onLoadScrollDone);
    }

    public void LoadInfiniteScroll<T>(List<T> listData, InfiniteScrollLoadOption option)
    {
        if (option == null)
        {
            LoadRows(listData, null, null);
            return;
        }
        FunctionInfiniteObject onUpdateObject = null;
        if (option.onUpdateObject != null)
        {
            onUpdateObject = new FunctionInfiniteObject(option.onUpdateObject);
        }
        LoadRows(listData, onUpdateObject, option.onLoadScrollDone);
    }

    /// <summary>
    /// Clears and hides every row; the next load shows them again.
    /// </summary>
    public void ClearDataScroll()
    {
        RemoveDestroyedRows();
        for (int i = 0; i < listItemInScroll.Count; i++)
        {
            HideRow(listItemInScroll[i]);
        }
    }

    /// <summary>
    /// A null list loads as an empty one.
    /// </summary>
    private void LoadRows<T>(List<T> listData, FunctionInfiniteObject onUpdateObject, List<EventDelegate> onLoadScrollDone)
    {
        RemoveDestroyedRows();
        int count = listData == null ? 0 : listData.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject row = GetRow(i);
            if (row == null)
            {
                break;
            }
            row.SetActive(true);
            InfiniteObject infiniteObject = row.GetComponent<InfiniteObject>();
            if (infiniteObject != null)
            {
                // Rows test the item's type with GetType, so a null item is cleared instead.
                if (listData[i] != null)
                {
                    infiniteObject.LoadItemInScroll(listData[i]);
                }
                else
                {
                    infiniteObject.ClearDataObject();
                }
            }
            if (onUpdateObject != null)
            {
                onUpdateObject(row);
            }
        }
        for (int i = count; i < listItemInScroll.Count; i++)
        {
            HideRow(listItemInScroll[i]);
        }
        Reposition();
        if (onLoadScrollDone != null)
        {
            EventDelegate.Execute(onLoadScrollDone);
        }
    }

    /// <summary>
    /// Returns row index, making it from the prefab when the list has no such row yet.
    /// </summary>
    private GameObject GetRow(int index)
    {
        if (index < listItemInScroll.Count)
        {
            return listItemInScroll[index];
        }
        if (ItemInScrollPrefab == null)
        {
            Debug.LogError("InfiniteScroll " + name + ": no ItemInScrollPrefab");
            return null;
        }
        GameObject row = NGUITools.AddChild(GridObject, ItemInScrollPrefab);
        // Zero-padded, so that rows sorted by name keep the list order.
        row.name = index.ToString("000");
        listItemInScroll.Add(row);
        return row;
    }

    private void HideRow(GameObject row)
    {
        InfiniteObject infiniteObject = row.GetComponent<InfiniteObject>();
        if (infiniteObject != null)
        {
            infiniteObject.ClearDataObject();
        }
        row.SetActive(false);
    }

    private void RemoveDestroyedRows()
    {
        listItemInScroll.RemoveAll(x => x == null);
    }

    protected void Reposition()
    {
        if (Grid != null)
        {
            Grid.Reposition();
        }
    }

    private GameObject GridObject
    {
        get { return Grid != null ? Grid.gameObject : gameObject; }
    }
}
