/*
 * Quantity picker popup for using an item. The caller supplies bounds, texts and a SubmitItem
 * callback through UsingItemPopupInfo, or through the shorter overloads that build one.
 * currentQuantity starts at minQuantity and changes through the plus and minus buttons or typed
 * input, which OnChangeValue clamps into range. The enabled state of the buttons is recomputed
 * after changes. OnClickBtnUsing passes the chosen quantity to the callback and then closes.
 */
using UnityEngine;

public class PopupUsingItemController : MzPopupController 
{
    public class UsingItemPopupInfo
    {
        /// <summary>
        /// Set title of popup
        /// </summary>
        public string title;
        public ItemScript itemScript;
        public SubmitItem onSubmitItem;
        public int maxQuantity;
        public int minQuantity;

        /// <summary>
        /// Description for popup
        /// </summary>
        public string description;

        /// <summary>
        /// The defaults allow exactly one unit; callers must raise maxQuantity for a wider range.
        /// </summary>
        public UsingItemPopupInfo()
        {
            //default value for create Using Item Popup Info

            title = GameText.Title_UseItem;
            description = GameText.Pop_Use_Des1;
            minQuantity = 1;
            maxQuantity = 1;
        }
    }

    public delegate void SubmitItem(int quantity);

	public SubmitItem submitItem;

	public GameObject ItemIcon;

	public GameObject BtnAdd;
	public GameObject BtnMinus;        

	public GameObject InputQuantity;
	public GameObject BtnUsing;        

	public GameObject LblName;	

    public UILabel LblDescription;

	private UsingItemPopupInfo usingItemInfo;

    private int currentQuantity = 1;

    public override void InitPopup()
    {
        base.InitPopup();

        // This is registered once in InitPopup, so typed edits go through OnChangeValue each time
        // the popup is shown.
        InputQuantity.GetComponent<UIInput>().onChange.Add(new EventDelegate(OnChangeValue));
    }

    public void ShowPopup(ItemScript item, SubmitItem submitItem)
    {
        // Without an explicit bound, the whole stack, item.quantity, is the maximum.
        ShowPopup(item, submitItem, item.quantity);
    }

    public void ShowPopup(ItemScript item, SubmitItem submitItem, int maxQuantity)
    {
        var info = new UsingItemPopupInfo();
        info.itemScript = item;
        info.onSubmitItem = submitItem;
        info.maxQuantity = maxQuantity;
        ShowPopup(info);
    }

    public void ShowPopup(UsingItemPopupInfo info)
    {
        this.usingItemInfo = info;
        this.LblMenuTitle.text = info.title;
        this.LblDescription.text = info.description;
        // This resets to the minimum on every show, so an earlier choice does not carry over.
        currentQuantity = this.usingItemInfo.minQuantity;
        InputQuantity.GetComponent<UIInput>().value = this.usingItemInfo.minQuantity.ToString();
        OnShowPopup();

        this.submitItem = info.onSubmitItem;

        gameObject.SetActive(true);
        // ItemIcon carries the quality border sprite, and its first child carries the item's own
        // icon.
        AtlasManager.LoadSprite(this.ItemIcon, Common.StrBorderByQuality(this.usingItemInfo.itemScript.qualityNum));
        AtlasManager.LoadSprite(this.ItemIcon.transform.GetChild(0).gameObject, this.usingItemInfo.itemScript.code);

        this.LblName.GetComponent<UILabel>().text = this.usingItemInfo.itemScript.GetItemName;

        this.BtnAdd.GetComponent<UIButton>().isEnabled = (currentQuantity < this.usingItemInfo.maxQuantity);
        this.BtnMinus.GetComponent<UIButton>().isEnabled = (currentQuantity > this.usingItemInfo.minQuantity);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    private void OnChangeValue()
    {
        int num = MzConverter.SafeConvertStringToInt(this.InputQuantity.GetComponent<UIInput>().value);
        // Clamping example: with range 1..5, a typed 0 becomes 1 and a typed 9 becomes 5.
        if (num <= this.usingItemInfo.minQuantity) num = this.usingItemInfo.minQuantity;
        if (num >= this.usingItemInfo.maxQuantity) num = this.usingItemInfo.maxQuantity;
        currentQuantity = num;
        // The clamped value is written back, so the field shows the number that will be submitted.
        this.InputQuantity.GetComponent<UIInput>().value = num.ToString();
        this.BtnAdd.GetComponent<UIButton>().isEnabled = (currentQuantity < this.usingItemInfo.maxQuantity);
        this.BtnMinus.GetComponent<UIButton>().isEnabled = (currentQuantity > this.usingItemInfo.minQuantity);
    }

	public void AddQuantity(){
		// The guard makes extra clicks at the maximum do nothing.
		if (currentQuantity < this.usingItemInfo.maxQuantity) {
			currentQuantity++;
			this.InputQuantity.GetComponent<UIInput>().value = currentQuantity.ToString();
            this.BtnAdd.GetComponent<UIButton>().isEnabled = (currentQuantity < this.usingItemInfo.maxQuantity);
		}				
	}

	public void MinusQuantity(){
		// The guard makes extra clicks at the minimum do nothing.
		if (currentQuantity > this.usingItemInfo.minQuantity) {
			currentQuantity--;
			this.InputQuantity.GetComponent<UIInput>().value = currentQuantity.ToString();
            this.BtnMinus.GetComponent<UIButton>().isEnabled = (currentQuantity > this.usingItemInfo.minQuantity);
		}
	}

	public void OnClickBtnUsing()
	{
        // The callback runs before the popup closes and receives the last clamped quantity.
        if (submitItem != null) submitItem(currentQuantity);
        ClosePopup();
	}

}
