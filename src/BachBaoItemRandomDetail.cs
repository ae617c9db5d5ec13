/*
 * Shows one box item in a cell. LoadData stores the item data, creates a star display under this
 * object on the first call and reuses it on later calls, then passes the item's script and code to
 * ItemObj. SelectObj toggles the highlight. BlurObj dims the item when a group id differs from the
 * parent value in the data set by LoadData.
 */
using System;
using UnityEngine;

public class BachBaoItemRandomDetail : MonoBehaviour
{
    public BachBaoBoxItemData _itemData = new BachBaoBoxItemData();

    public GameObject ItemObj;

    public GameObject Blur;
    public GameObject HighLight;

    private Transform _star;

    private void Awake()
    {

    }

    /// <summary>
    /// Load itemData
    /// </summary>
    /// <param name="item"></param>
    public void LoadData(BachBaoBoxItemData item)
    {
        _itemData = item;
        // The star prefab is instantiated only once, so reloading the same cell with new data
        // reuses the existing star object.
        if (_star==null)
        {
            Transform tf = Instantiate(BachBaoRuongManager.StaticScript.PrefapStars);
            tf.parent = transform;
            tf.localScale = Vector3.one;
            tf.localPosition = Vector3.zero;
            _star = tf;
        }

        _star.GetComponent<StarsDetail>().ShowStars((int)_itemData.star);
        ItemObj.GetComponent<ItemObjectScript>().LoadItemWithOtherCode(item.itemScript, item.code);
    }

    /// <summary>
    /// Select this obj
    /// </summary>
    /// <param name="isSelect"></param>
    public void SelectObj(bool isSelect)
    {
        HighLight.SetActive(isSelect);
    }

    /// <summary>
    /// Blur between under obj
    /// </summary>
    /// <param name="groupId"></param>
    public void BlurObj(string groupId)
    {
        // A null or empty group id clears the blur for this item.
        if (string.IsNullOrEmpty(groupId))
        {
            Blur.SetActive(false);
            return;
        }
        // With groupId "A", an item whose parent is "A" stays clear and one whose parent is "B" is
        // blurred.
        Blur.SetActive(!_itemData.parent.Equals(groupId));
    }
}
