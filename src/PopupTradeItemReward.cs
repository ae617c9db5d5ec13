/*
 * Asks the player for a quantity between 1 and a maximum for one item, then passes that quantity
 * to a callback. The text input and the plus and minus buttons all update currentQuantity, and
 * OnChangeValue clamps whatever is typed. InitPopup must run before ShowPopup so that edits to the
 * text are hooked up.
 */
using UnityEngine;

public class PopupTradeItemReward : MzPopupController
{
    public GameObject ItemIcon;
    public GameObject BtnAdd, BtnMinus, InputQuantity, BtnUsing;

    private ItemScript itemScript;
    private int maxQuantity;
    private int currentQuantity = 1;

    public delegate void SubmitItem(int quantity);
    public SubmitItem submitItem;

    public override void InitPopup()
    {
        base.InitPopup();

        // Registers OnChangeValue so that every edit of the text is clamped and the buttons
        // refreshed.
        InputQuantity.GetComponent<UIInput>().onChange.Add(new EventDelegate(OnChangeValue));
    }

    public void ShowPopup(ItemScript itemDisplay, int max, SubmitItem sub)
    {
        this.itemScript = itemDisplay;
        this.maxQuantity = max;
        this.submitItem = sub;

        ItemIcon.GetComponent<ItemObjectScript>().LoadItem(itemDisplay, false);
        currentQuantity = 1;
        // Setting the input fires OnChangeValue only when the text changes, so it is called here
        // too; max is stored first.
        InputQuantity.GetComponent<UIInput>().value = "1";
        OnChangeValue();

        OnShowPopup();

        gameObject.SetActive(true);
    }

    public void OnClickBtnUsing()
    {
        // Passes the clamped quantity, which is never below 1 while maxQuantity is at least 1.
        submitItem(currentQuantity);
        ClosePopup();
    }

    void OnChangeValue()
    {
        // Example with maxQuantity 5: typing "9" gives 5 and typing "-3" gives 1, and the text is
        // rewritten to match.
        int quantity = MzConverter.SafeConvertStringToInt(InputQuantity.GetComponent<UIInput>().value);
        if (quantity <= 1) quantity = 1;
        // The upper bound is checked after the lower bound, so a maxQuantity below 1 yields
        // maxQuantity.
        if (quantity >= maxQuantity) quantity = maxQuantity;
        currentQuantity = quantity;
        InputQuantity.GetComponent<UIInput>().value = currentQuantity.ToString();

        BtnAdd.GetComponent<UIButton>().isEnabled = (currentQuantity < maxQuantity);
        BtnMinus.GetComponent<UIButton>().isEnabled = (currentQuantity > 1);
    }

    public void AddQuantity()
    {
        if (currentQuantity < maxQuantity)
        {
            currentQuantity++;
            // Setting the text fires OnChangeValue, and that call also refreshes the minus button.
            InputQuantity.GetComponent<UIInput>().value = currentQuantity.ToString();
            BtnAdd.GetComponent<UIButton>().isEnabled = (currentQuantity < maxQuantity);
        }
    }

    public void MinusQuantity()
    {
        if (currentQuantity > 1)
        {
            currentQuantity--;
            InputQuantity.GetComponent<UIInput>().value = currentQuantity.ToString();
            BtnMinus.GetComponent<UIButton>().isEnabled = (currentQuantity > 1);
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }
}
