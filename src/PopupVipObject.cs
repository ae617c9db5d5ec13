/*
 * One row of the payment scroll. It keeps the VLPaymentMethodData it is given in data, where
 * OnClickBtnExchange reads it, and draws it with a price format, coin badge and sprites chosen by
 * method.
 */
using UnityEngine;

public class PopupVipObject : InfiniteObject
{
	public GameObject Border;
	public GameObject Image;
	public GameObject GosuCoin;
    public GameObject KnbNp;

    public UILabel LblAmount;
	public UILabel LblMoney;

    public VLPaymentMethodData data;
    
    const string SpriteItemNganPhieu = "item_nganphieu";
    const string SpriteIconNganPhieu = "icon_nganphieu";

    const string SpriteItemKNB = "item_vang";
    const string SpriteIconKNB = "icon_vang";
    public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll (obj);
		// Exact type comparison, so any other object, including a subclass of VLPaymentMethodData,
		// leaves the row unchanged.
		if (obj.GetType () == typeof(VLPaymentMethodData)) {
			VLPaymentMethodData item = (VLPaymentMethodData)obj;
            LoadItem(item);
        }
	}
    public void LoadItem(VLPaymentMethodData item)
    {
        data = item;
        // GOSU methods format price with "0.#" (20000 → 20000, 1.5 → 1.5) and show the coin badge.
        // Apple uses two decimals plus " $" (0.99 → 0.99 $). Google uses group separators plus "
        // VND" (20000 → 20,000 VND where the culture groups with commas). KNB methods load the
        // vang sprites and NganPhieu methods the nganphieu ones.
        switch (item.method)
        {
            case VLPaymentMethod.KnbGosu:
                {
                    LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
                    LblMoney.text = item.price.ToString("0.#");
                    GosuCoin.SetActive(true);
                    AtlasManager.LoadSprite(Image, SpriteItemKNB);
                    AtlasManager.LoadSprite(KnbNp, SpriteIconKNB);
                }
                break;
            case VLPaymentMethod.NganPhieuGosu:
                {
                    LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
                    LblMoney.text = item.price.ToString("0.#");
                    GosuCoin.SetActive(true);
                    AtlasManager.LoadSprite(Image, SpriteItemNganPhieu);
                    AtlasManager.LoadSprite(KnbNp, SpriteIconNganPhieu);
                }
                break;
            case VLPaymentMethod.KnbApple:
                {
                    LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
                    LblMoney.text = item.price.ToString("0.00") + " $";
					GosuCoin.SetActive(false);
					AtlasManager.LoadSprite(Image, SpriteItemKNB);
					AtlasManager.LoadSprite(KnbNp, SpriteIconKNB);
				}
                break;
            case VLPaymentMethod.NganPhieuApple:
                {
                    LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
                    LblMoney.text = item.price.ToString("0.00") + " $";
					GosuCoin.SetActive(false);
					AtlasManager.LoadSprite(Image, SpriteItemNganPhieu);
					AtlasManager.LoadSprite(KnbNp, SpriteIconNganPhieu);
				}
                break;
			case VLPaymentMethod.KnbGG:
				{
					LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
					LblMoney.text = item.price.ToString("#,0") + " VND";
					GosuCoin.SetActive(false);
					AtlasManager.LoadSprite(Image, SpriteItemKNB);
					AtlasManager.LoadSprite(KnbNp, SpriteIconKNB);
				}
				break;
			case VLPaymentMethod.NganPhieuGG:
				{
					LblAmount.text = string.Format("[ffff00]{0}[-]", item.amount.ToString());
					LblMoney.text = item.price.ToString("#,0") + " VND";
					GosuCoin.SetActive(false);
					AtlasManager.LoadSprite(Image, SpriteItemNganPhieu);
					AtlasManager.LoadSprite(KnbNp, SpriteIconNganPhieu);
				}
				break;
        }
        // Resizes the icon to the sprite just loaded, since the two icon sprites can differ in
        // size.
        KnbNp.GetComponent<UISprite>().MakePixelPerfect();
    }
}
/// <summary>
/// Row model: name is the key OnClickBtnExchange uses, price is formatted per method, and amount is
/// the count shown.
/// </summary>
public class VLPaymentMethodData
{
    public string name;
    public double price;
    public int amount;
    public VLPaymentMethod method;
}
