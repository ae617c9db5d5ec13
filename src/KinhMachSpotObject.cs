/*
 * Shows one spot of a page. LoadSpotData stores the spot data and resets it to the locked look.
 * SetActiveSpot then switches the link slider fill, the icon sprite and the description's NGUI
 * colour tags between the unlocked and locked states; it reads the stored spot, so LoadSpotData
 * must run first.
 */
using UnityEngine;

public class KinhMachSpotObject : MonoBehaviour
{
    public GameObject LblDescription;
    public GameObject Link;
    public GameObject Icon;
    private KinhMachSpotData spot;
    public void LoadSpotData(KinhMachSpotData data)
    {
        spot = data;
        SetActiveSpot(false);
    }

    public void SetActiveSpot(bool unlocked)
    {
        Link.GetComponent<UISlider>().value = unlocked ? 1 : 0;
        if(unlocked)
        {
            AtlasManager.LoadSprite(Icon, "tl_poin_active");
            LblDescription.GetComponent<UILabel>().text = "[00ff00]" + spot.Description + "[-]";
        }
        else
        {
            AtlasManager.LoadSprite(Icon, "tl_poin_none");
            LblDescription.GetComponent<UILabel>().text = "[555555]" + spot.Description + "[-]";
        }
    }
}
