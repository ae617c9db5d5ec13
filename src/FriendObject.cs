/*
 * Fills one friend row of an infinite scroll list: when the scroll passes an item to
 * LoadItemInScroll, a FriendViewScript is unpacked into the avatar sprite, the level label, a
 * multi-line label with name, meta power and description, and an optional status badge.
 */
using UnityEngine;

public class FriendObject : InfiniteObject {

    public GameObject Avatar, LblName, Icon;
    public FriendViewScript friendScript;


    private void LoadPlayer(FriendViewScript friend)
    {   
        friendScript = friend;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(friend.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = friend.level.ToString();

        System.Text.StringBuilder text = new System.Text.StringBuilder ();
        text.AppendLine(friend.GetNameAndClan);
        text.AppendLine(string.Format ("{0}: [D7801A]{1}[-]", GameText.METAPOWER, friend.metaPower));
        text.AppendLine(friend.description);
        LblName.GetComponent<UILabel>().text = text.ToString();

        Icon.SetActive(true);
        switch (friend.iconType)
        {
            
            case FriendViewScript.Icon.Request: AtlasManager.LoadSprite(Icon, "icon_add_haohuu"); break;
            case FriendViewScript.Icon.Win: AtlasManager.LoadSprite(Icon, "badge_pvp_win"); break;
            case FriendViewScript.Icon.Lose: AtlasManager.LoadSprite(Icon, "badge_pvp_lose"); break;
            // Any icon type other than the three handled here hides the badge, and
            // MakePixelPerfect below still runs on the hidden sprite.
            default: Icon.SetActive(false); break;
        }
        Icon.GetComponent<UISprite>().MakePixelPerfect();
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // GetType equality accepts only an exact FriendViewScript, so a subclass or any other
        // object leaves the row unchanged after the base call.
        if (obj.GetType() == typeof(FriendViewScript)) {
            FriendViewScript friend = obj as FriendViewScript;
            LoadPlayer(friend);
        }
    }
}
