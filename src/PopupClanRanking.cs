/*
 * One popup serves three leaderboards: top clans, members by contribution, and members by boss
 * damage. Each entry point resets the scroll, sets the title and loads data. It then clones the
 * hidden "Sample Item" row once per entry, stacking rows 126 units apart and tracking every clone
 * in initedItems. Hide deactivates the popup and destroys those clones. Member data is shared with
 * the controller's members tab, and is fetched only when that tab holds none.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupClanRanking : MonoBehaviour
{
	public Transform titleBar;
	public Transform scrollView;
	/// <summary>
	/// The template row found in Awake; it stays inactive and only its clones are shown.
	/// </summary>
	Transform itemPrefab;
	PopupClanController controller;
	List<Transform> initedItems = new List<Transform>();

	/// <summary>
	/// Reads and writes the members tab's field, so a fetch made here also fills that tab. It needs
	/// controller to be set first.
	/// </summary>
	private ClanMembersData membersData{
		get { return controller.panelClanDetails.tabClanMembers.membersData; }
		set { controller.panelClanDetails.tabClanMembers.membersData = value; }
	}

	void setTitle(string text)
	{
		titleBar.Find("Text").GetComponent<UILabel>().text = text;
	}

	void Awake()
	{
		EventDelegate.Set(titleBar.Find("Close Button").GetComponent<UIButton>().onClick, Hide);
		itemPrefab = scrollView.Find("Sample Item");
		itemPrefab.gameObject.SetActive(false);
	}

	void resetScrollPos()
	{
		scrollView.GetComponent<UIPanel>().clipOffset = Vector2.up * -4;
		scrollView.transform.localPosition = Vector3.down * 19;
	}

	public void Show()
	{
		resetScrollPos();
		setTitle(GameText.MENUPU_GUILD_RANK_GUILD);
		
		gameObject.SetActive(true);
		// The panel stays transparent until the request succeeds; a failure hides the popup.
		GetComponent<UIPanel>().alpha = 0f;
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanGetTopClans, onGetTopClansSuccess, onGetTopClansFailure));
	}
	
	void onGetTopClansFailure(RequestResult result)
	{
		Hide();
	}
	
	void onGetTopClansSuccess(string result)
	{
		GetComponent<UIPanel>().alpha = 1f;
		ClanData data = MzConverter.JsonToObject<ClanData>(result);
		
		for(int i = 0; i < data.clans.Count; i++)
		{
			Transform item = Instantiate(itemPrefab) as Transform;
			item.parent = scrollView;
			item.localScale = Vector3.one;
			// Row i is placed 126 × i below the template; for example, the third row (i = 2) sits
			// 252 units down. The rank shown is i + 1.
			item.localPosition = itemPrefab.localPosition + Vector3.down * (i * 126);
			item.GetComponent<PopupClanRankingItem>().setContent(data.clans[i], i + 1);
			item.gameObject.SetActive(true);
			
			initedItems.Add(item);
		}
	}

	public void ShowTopDonate(PopupClanController controller)
	{
		resetScrollPos();
		setTitle(GameText.MENUPU_GUILD_RANK_MEMBER);
		// The controller from the first call is kept; later calls with a different controller do
		// not replace it.
		if(this.controller == null) this.controller = controller;
		
		if(membersData != null)
		{
			showTopDonate();
		}else{
			JSONObject param = new JSONObject();
			param.AddField("clan_id", controller.selectedClan.clan_id);
			// Runs the request on the controller's object. The result is stored in the shared
			// field, and positions are refreshed from the selected clan.
			controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanMemberList, param.ToString(), onGetMembersSuccess));
		}
	}
	
	void onGetMembersSuccess(string result)
	{
		membersData = MzConverter.JsonToObject<ClanMembersData>(result);
		membersData.RefreshPosition(controller.selectedClan);
		showTopDonate();
	}
	
	/// <summary>
	/// A selection sort over all members. Each pass takes the highest dedicate among members not
	/// yet picked, breaks ties by higher level, and keeps the earlier index when both are equal.
	/// For example, A(10, level 5), B(10, level 7) and C(3) rank B, A, C. tops ends with as many
	/// entries as members.
	/// </summary>
	void showTopDonate()
	{
		GetComponent<UIPanel>().alpha = 1f;
		List<ClanMemberDetails> members = membersData.clan_members;
		
		List<ClanMemberDetails> tops = new List<ClanMemberDetails>();
		for(int i = 0; i < members.Count; i++)
		{
			int maxDonate = -1;
			int maxLevel = -1;
			int target_i = -1;
			for(int j = 0; j < members.Count; j++)
			{
				if(tops.FindIndex(x=> x.id == members[j].id) >= 0) continue;
				
				if(members[j].dedicate > maxDonate)
				{
					maxDonate = members[j].dedicate;
					maxLevel = members[j].level;
					target_i = j;
				}else if(members[j].dedicate == maxDonate)
				{
					if(members[j].level > maxLevel)
					{
						maxLevel = members[j].level;
						target_i = j;
					}
				}
			}
			tops.Add(members[target_i]);
		}
		
		// When the members had to be fetched first, this is where the popup is first activated.
		gameObject.SetActive(true);
		for(int i = 0; i < tops.Count; i++)
		{
			Transform item = Instantiate(itemPrefab) as Transform;
			item.parent = scrollView;
			item.localScale = Vector3.one;
			item.localPosition = itemPrefab.localPosition + Vector3.down * (i * 126);
			item.GetComponent<PopupClanRankingItem>().setContent(tops[i], i + 1);
			item.gameObject.SetActive(true);
			
			initedItems.Add(item);
		}
	}

	public void ShowTopDamage(PopupClanController controller)
	{
		resetScrollPos();
		setTitle(GameText.MENUPU_GUILD_TOP_DAMAGEBOSS);
		if(this.controller == null) this.controller = controller;
		gameObject.SetActive(true);
		GetComponent<UIPanel>().alpha = 0f;
		
		// Damage rows are passed the member list, so the members are loaded before the top-damage
		// request is sent.
		if(membersData != null)
		{
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanTopDamage, onRequestTopDamageSuccess, onRequestTopDamageFailure));
		}else{
			JSONObject param = new JSONObject();
			param.AddField("clan_id", controller.selectedClan.clan_id);
			controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanMemberList, param.ToString(), onMembersTopDamageSuccess));
		}
	}
	
	/// <summary>
	/// One damage entry keyed by pid; each row receives it together with the member list.
	/// </summary>
	public class TopDamageItem{
		public string pid;
		public int damage;
	}
	class TopDamageData
	{
		public List<TopDamageItem> tops;
	}
	void onMembersTopDamageSuccess(string result)
	{
		membersData = MzConverter.JsonToObject<ClanMembersData>(result);
		membersData.RefreshPosition(controller.selectedClan);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanTopDamage, onRequestTopDamageSuccess, onRequestTopDamageFailure));
	}
	
	void onRequestTopDamageSuccess(string result)
	{
		GetComponent<UIPanel>().alpha = 1f;
		TopDamageData datas = MzConverter.JsonToObject<TopDamageData>(result);
		
		for(int i = 0; i < datas.tops.Count; i++)
		{
			Transform item = Instantiate(itemPrefab) as Transform;
			item.parent = scrollView;
			item.localScale = Vector3.one;
			item.localPosition = itemPrefab.localPosition + Vector3.down * (i * 126);
			item.GetComponent<PopupClanRankingItem>().setContent(datas.tops[i], i + 1, membersData.clan_members);
			item.gameObject.SetActive(true);
			
			initedItems.Add(item);
		}
	}
	
	void onRequestTopDamageFailure(RequestResult result)
	{
		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		
		// Destroying and then clearing the tracked clones means the next Show starts from an empty
		// list.
		for(int i = 0; i < initedItems.Count; i++)
		{
			Destroy(initedItems[i].gameObject);
		}
		
		initedItems.Clear();
	}

}
