/*
 * Shows one invited friend in the friendship list from a PartyFriendResult passed in by the
 * scroll: the avatar, the level and a label with the name, an optional clan line and a VIP line.
 */
using UnityEngine;

public class FriendshipFriendItemDetail : InfiniteObject {

    public GameObject CharObj, LblDetail;

    public PartyFriendResult _data = new PartyFriendResult();
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(PartyFriendResult))
        {
            LoadData((PartyFriendResult)obj);
        }
    }

    private void LoadData(PartyFriendResult data)
    {
        _data = data;
        AtlasManager.LoadSprite(CharObj.transform.Find("Icon").gameObject, Common.StrAvatar(_data.code));
        CharObj.transform.Find("LblLevel").GetComponent<UILabel>().text = _data.level.ToString();
        string des = _data.player_name + "\n";
        // The coloured clan line is added only when a clan name is present, so a player without a
        // clan gets just the name and VIP lines.
        if (!string.IsNullOrEmpty(_data.clan))
        {
            des += "[fc02fc]" + _data.clan + "[-]\n";
        }
            
        des += "[ffff00]VIP" + _data.vip + "[-]\n";

        LblDetail.GetComponent<UILabel>().text = des;
    }
}
