/*
 * Runs a menu with two options, where the player spends a material item to gain points and
 * rewards. The options come from the first two entries of
 * GameManager.gameData.lightingflower_config. EnableMenu wires four use buttons (1 or 10 uses per
 * option) and the point labels, then fetches the current view from the server. The parsed
 * ResponseMainView in hoaDangView is shared state. RefreshView displays it, OnClickUseHoaDang
 * checks remaining turns against it before posting, and UseHoaDangSuccess updates it locally
 * instead of fetching it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoaDangMenuController : MzMenuController
{
	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);

		// Without config, the menu closes itself and shows the locked-feature message. The rest of
		// the method reads entries 0 and 1, so it needs at least two entries.
		if (GameManager.gameData.lightingflower_config == null) {
			HomeMenuController.staticScript.OnClickCloseMenu ();
			DebugManager.staticScript.DebugLogError ("Thiếu dữ liệu hoa đăng");
			SystemManager.staticScript.ConfirmMessage.ShowMessage (GameText.SYS_FeatureLocked);
			return;
		}

		// Each option's type is copied into a local so the click closures capture the value read
		// now.
		int type1 = GameManager.gameData.lightingflower_config [0].type;
		EventDelegate.Set (btnType1Use1.onClick, () => {
			OnClickUseHoaDang (type1, 1);
		});
		EventDelegate.Set (btnType1Use2.onClick, () => {
			OnClickUseHoaDang (type1, 10);
		});
		int type2 = GameManager.gameData.lightingflower_config [1].type;
		EventDelegate.Set (btnType2Use1.onClick, () => {
			OnClickUseHoaDang (type2, 1);
		});
		EventDelegate.Set (btnType2Use2.onClick, () => {
			OnClickUseHoaDang (type2, 10);
		});

		EventDelegate.Set (btnRanking.onClick, OnClickBtnRanking);

		// des
		int point1 = GameManager.gameData.lightingflower_config [0].reward_point;
		// The second label of each option matches its 10-use button: reward_point 5 shows +5 and
		// +50.
		lblType1Des1.text = string.Format ("+{0} điểm", point1);
		lblType1Des2.text = string.Format ("+{0} điểm", point1 * 10);
		int point2 = GameManager.gameData.lightingflower_config [1].reward_point;
		lblType2Des1.text = string.Format ("+{0} điểm", point2);
		lblType2Des2.text = string.Format ("+{0} điểm", point2 * 10);

		RequestLoadView ();
	}

	public override void DisableMenu ()
	{
		base.DisableMenu ();
	}

	[SerializeField]
	private UILabel lblScore;
	[SerializeField]
	private UILabel lblTurn1;
	[SerializeField]
	private UILabel lblTurn2;

	[SerializeField]
	private UILabel lblType1Des1;
	[SerializeField]
	private UILabel lblType1Des2;
	[SerializeField]
	private UILabel lblType2Des1;
	[SerializeField]
	private UILabel lblType2Des2;

	[SerializeField]
	private UIButton btnType1Use1;
	[SerializeField]
	private UIButton btnType1Use2;
	[SerializeField]
	private UIButton btnType2Use1;
	[SerializeField]
	private UIButton btnType2Use2;

	[SerializeField]
	private UIButton btnRanking;

	#region RANKING
	private void OnClickBtnRanking ()
	{
		PopupMenuController.staticScript.PopupRanking.ShowRankingHoaDang ();
	}
	#endregion

	#region MAIN VIEW
	public class ResponseMainView
	{
		public List<int> turn_used;
		public int point;
		public bool in_event;
	}

	/// <summary>
	/// Null until the view request succeeds and parses, and OnClickUseHoaDang ignores clicks while
	/// it is null.
	/// </summary>
	private ResponseMainView hoaDangView;

	private void RequestLoadView ()
	{
		StartCoroutine (RequestManager.staticScript.RequestGet (
			GameAPI.UrlHoaDangMainView,
			RequestLoadViewSuccess));
	}

	private void RequestLoadViewSuccess (string result)
	{
		hoaDangView = MzConverter.JsonToObject<ResponseMainView> (result);

		// A failed parse leaves hoaDangView null, so the labels keep their state and use clicks do
		// nothing.
		if (hoaDangView == null) {
			return;
		}

		// Two zero entries keep the [0] and [1] reads in RefreshView and the turn check in range
		// when the server sends no usage.
		if (MzUtilities.IsNullOrEmpty (hoaDangView.turn_used)) {
			hoaDangView.turn_used = new List<int> ();
			hoaDangView.turn_used.Add (0);
			hoaDangView.turn_used.Add (0);
		}

		// Outside the event, the point labels, the score and the ranking button are hidden, while
		// the turn counters and use buttons stay.
		lblType1Des1.gameObject.SetActive (hoaDangView.in_event);
		lblType1Des2.gameObject.SetActive (hoaDangView.in_event);
		lblType2Des1.gameObject.SetActive (hoaDangView.in_event);
		lblType2Des2.gameObject.SetActive (hoaDangView.in_event);
		lblScore.gameObject.SetActive (hoaDangView.in_event);
		btnRanking.gameObject.SetActive (hoaDangView.in_event);

		RefreshView ();
	}

	private void RefreshView ()
	{
		int f = GameManager.gameData.lightingflower_config [0].max_used;
		int s = GameManager.gameData.lightingflower_config [1].max_used;
		// Shows remaining turns over the maximum: max_used 5 with 2 used displays 3/5.
		lblTurn1.text = string.Format ("Số lần thắp trong ngày: {0}/{1}", f - hoaDangView.turn_used [0], f);
		lblTurn2.text = string.Format ("Số lần thắp trong ngày: {0}/{1}", s - hoaDangView.turn_used [1], s);
		lblScore.text = string.Format ("Điểm đang có:\n {0}", hoaDangView.point);
	}
	#endregion

	#region USE HOA DANG
	public class ResponseUseHoaDang
	{
		public int reward_point;
		public List<RewardScript> rewards;
	}

	private void OnClickUseHoaDang (int type, int quantity)
	{
		// The type value is used directly as the index into lightingflower_config here and into
		// turn_used below.
		ItemData idata = GameManager.gameData.GetItemData (GameManager.gameData.lightingflower_config [type].material);
		if (idata == null) {
			return;
		}

		// A missing item and too few items give the same shortage message.
		ItemScript item = GameManager.playerUser.GetItemByParentId (idata.id);
		if (item == null) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage (string.Format ("Không đủ số lượng {0}", idata.GetItemDataName));
			return;
		}
		if (item.quantity < quantity) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage (string.Format ("Không đủ số lượng {0}", idata.GetItemDataName));
			return;
		}

		int maxUsed = GameManager.gameData.lightingflower_config [type].max_used;
		if (hoaDangView == null) {
			return;
		}
		// With max_used 10 and 3 used, 7 remain, so the 10-use button is refused while single uses
		// still pass.
		if (quantity > maxUsed - hoaDangView.turn_used [type]) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage ("Không thế thắp quá số lần còn lại");
			return;
		}

		JSONObject jsonData = new JSONObject ();
		jsonData.AddField ("type", type);
		jsonData.AddField ("quantity", quantity);
		// The callback closes over type and quantity so the success handler applies exactly what
		// was requested.
		StartCoroutine (RequestManager.staticScript.RequestPost (
			GameAPI.UrlHoaDangUse,
			jsonData.ToString (),
			(string result) => {
				UseHoaDangSuccess (type, quantity, result);
			}));
	}

	private void UseHoaDangSuccess (int type, int quantity, string result)
	{
		ResponseUseHoaDang data = MzConverter.JsonToObject<ResponseUseHoaDang> (result);
		ItemScript materialItem = GameManager.playerUser.GetItemByParentId (GameManager.gameData.lightingflower_config [type].material);
		// Material, points and turn counts change locally only after the server answers, without
		// another view fetch.
		GameManager.playerUser.UsingItem (materialItem, quantity);
		for (int i = 0; data.rewards != null && i < data.rewards.Count; i++) {
			GameManager.playerUser.AddReward (data.rewards [i]);
		}

		// Updating the cached view before RefreshView makes the counters show this use at once.
		hoaDangView.point += data.reward_point;
		hoaDangView.turn_used [type] += quantity;
		RefreshView ();

		// Rewards were already granted above, and the popups only display them. A single reward
		// gets its own popup, and several go into a list with a shared description.
		if (MzUtilities.IsNullOrEmpty (data.rewards)) {
			return;
		}

		if (data.rewards.Count == 1) {
			PopupMenuController.staticScript.PopupReward.ShowPopup (data.rewards [0], string.Empty, string.Empty);
		} else {
			List<RewardListData> popData = new List<RewardListData> ();
			for (int i = 0; i < data.rewards.Count; i++) {
				RewardListData addData = new RewardListData ();
				addData.reward = data.rewards [i];
				addData.description = "Phần thưởng Hoa Đăng";
				popData.Add (addData);
			}
			PopupMenuController.staticScript.PopupListReward.ShowPopup (popData);
		}
	}
	#endregion
}
