/*
 * Fills a HUD panel from a HudCharacterScript: avatar sprite, name, level, HP text and bar, plus
 * strength and mana when those widgets are assigned. SetInfo keeps a reference to the data object.
 * UpdateHp later changes that object's currHp and redraws only the HP bar, so SetInfo must run
 * before UpdateHp.
 */
using UnityEngine;

public class HudCharacterInfo : MonoBehaviour
{
    public GameObject Image;
    public GameObject LblName;
    public GameObject HpBar;
    public GameObject LblHp;
    public GameObject LblLevel;
    public GameObject ManaBar;
    public GameObject LblStrength;

    private HudCharacterScript charInfo;

    public void SetInfo(HudCharacterScript charInfo)
    {
        this.charInfo = charInfo;
        AtlasManager.LoadSprite(Image, Common.StrAvatar(charInfo.code));
        LblName.GetComponent<UILabel>().text = charInfo.name;
        LblLevel.GetComponent<UILabel>().text = charInfo.level.ToString();
        LblHp.GetComponent<UILabel>().text = charInfo.currHp + "/" + charInfo.maxHp;
        // The fill is currHp over maxHp as floats, e.g. 30/120 gives 0.25; a maxHp of 0 yields a
        // non-finite value rather than an exception.
        HpBar.GetComponent<UISlider>().value = (float)charInfo.currHp / (float)charInfo.maxHp;
        // The strength label and mana bar are optional and are skipped when unassigned.
        if(LblStrength != null)  LblStrength.GetComponent<UILabel>().text = charInfo.strength.ToString();
        if (ManaBar != null) ManaBar.GetComponent<UISlider>().value = (float)charInfo.currMana / (float)charInfo.maxMana;
    }

    public void UpdateHp(int currHp)
    {
        charInfo.currHp = currHp;
        // Only the slider is refreshed; the HP text label keeps its old value.
        HpBar.GetComponent<UISlider>().value = (float)charInfo.currHp / (float)charInfo.maxHp;
    }
}
