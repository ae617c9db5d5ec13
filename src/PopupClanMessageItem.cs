/*
 * One clan message row, filled when the scroll hands it a ClanMessageScript; the content and the
 * relative time from create_time are wrapped in NGUI colour markup, which "[-]" closes.
 */
using UnityEngine;

public class PopupClanMessageItem : InfiniteObject
{
	public GameObject LblTitle;
	public GameObject LblContent;
	public GameObject LblTime;
	
	public ClanMessageScript message;
	
	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll (obj);
		
		if (obj.GetType () == typeof(ClanMessageScript)) {
			LoadMessage((ClanMessageScript)obj);
		}
	}
	
	private void LoadMessage(ClanMessageScript message)
	{
		this.message = message;
		LblTitle.GetComponent<UILabel> ().text = message.title;
		LblContent.GetComponent<UILabel> ().text = "[988575]" + message.content + "[-]";
		LblTime.GetComponent<UILabel> ().text = "[988575]" + MzConverter.StrTimeAgo (message.create_time) + "[-]";
	}
}
