using UnityEngine;

/// <summary>
/// Row of an InfiniteScroll list. The scroll hands each row its item through LoadItemInScroll;
/// rows override it to draw the item and call the base first.
/// </summary>
public abstract class InfiniteObject : MonoBehaviour
{
    /// <summary>
    /// The item this row shows; null after ClearDataObject.
    /// </summary>
    [System.NonSerialized]
    public object dataObject;

    public virtual void LoadItemInScroll(object obj)
    {
        dataObject = obj;
    }

    /// <summary>
    /// Called by the scroll on rows left without an item (hidden by a shorter list, or a null
    /// entry); overrides blank their widgets.
    /// </summary>
    public virtual void ClearDataObject()
    {
        dataObject = null;
    }
}
