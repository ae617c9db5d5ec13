/*
 * Ticket-buying menu driven by lottery_config. EnableMenu closes the menu if the config is
 * missing; otherwise it wires the buttons for 1 and 10 tickets, fills the prize and price labels
 * and requests the view. The view reply supplies the turns used and the numbers bought. Buying
 * posts a quantity, updates the local view, grants the rewards and shows them in a single or list
 * popup before refreshing the labels.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class XoSoMenuController : MzMenuController
{
    /// <summary>
    /// View reply: turn counts purchases already used, which RefreshView subtracts from max_turn,
    /// and number_bought holds the numbers owned.
    /// </summary>
    public class ResponseXoSoView
    {
        public int turn;
        public List<int> number_bought;

        /// <summary>
        /// Sorts number_bought in place and joins the numbers as two-digit strings separated by a
        /// comma and space. A number held by any of the three prizes is wrapped in a yellow colour
        /// tag; for example, [3, 15] with 15 a prize number gives "03, [ffff00]15[-]".
        /// </summary>
        public string NumberOwned()
        {
            StringBuilder sb = new StringBuilder();
            number_bought.Sort();
            for (int i = 0; i < number_bought.Count; i++)
            {
                bool highlight = false;
                string numStr = string.Empty;
                if (GameManager.gameData.lottery_config.prizes.SPECIAL.HasNumber(number_bought[i]))
                {
                    highlight = true;
                }

                if (GameManager.gameData.lottery_config.prizes.SECOND_PRIZE.HasNumber(number_bought[i]))
                {
                    highlight = true;
                }

                if (GameManager.gameData.lottery_config.prizes.FIRST_PRIZE.HasNumber(number_bought[i]))
                {
                    highlight = true;
                }

                if (highlight)
                {
                    numStr = "[ffff00]" + number_bought[i].ToString("00") + "[-]";
                }
                else
                {
                    numStr = number_bought[i].ToString("00");
                }

                if (i < number_bought.Count - 1)
                {
                    sb.Append(numStr + ", ");
                }
                else
                {
                    sb.Append(numStr);
                }
            }
            return sb.ToString();
        }
    }

    public class ResponseXoSoPlay
    {
        public List<int> numbers;
        public List<RewardScript> rewards;
    }

    /// <summary>
    /// Ticket counts for the two buy buttons: index 0 goes to btn1Time and index 1 to btn10Times.
    /// </summary>
    private static readonly List<int> listBuy = new List<int>() { 1, 10 };

    int playPrice;

    [SerializeField]
    private UILabel lblTimeRefresh;

    [SerializeField]
    private UILabel lblSpecialPrize;

    [SerializeField]
    private UILabel lblFirstPrize;

    [SerializeField]
    private UILabel lblSecondPrize;

    [SerializeField]
    private UILabel lblListNumber;

    [SerializeField]
    private UIButton btnListReward;

    [SerializeField]
    private UIButton btn1Time;

    [SerializeField]
    private UIButton btn10Times;

    [SerializeField]
    private UILabel lblTurnRemain;

    ResponseXoSoView xoSoView;
    List<RewardListData> listPrize;

    /// <summary>
    /// Stops with a locked-feature message when lottery_config is null, because everything below
    /// reads it.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        if (GameManager.gameData.lottery_config == null)
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
            DebugManager.staticScript.DebugLogError("Thiếu dữ liệu hoa đăng");
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SYS_FeatureLocked);
            return;
        }

        listPrize = GameManager.gameData.lottery_config.GetListReward();
        playPrice = GameManager.gameData.lottery_config.price;

        // EventDelegate.Set replaces the existing handlers, so reopening the menu does not stack
        // duplicate click handlers.
        EventDelegate.Set(btnListReward.onClick, OnClickBtnListReward);
        EventDelegate.Set(btn1Time.onClick, () => { OnClickBuyTicket(listBuy[0]); });
        EventDelegate.Set(btn10Times.onClick, () => { OnClickBuyTicket(listBuy[1]); });

        lblTimeRefresh.text = string.Format("Làm mới sau: {0}", GameManager.gameData.lottery_config.reset_time);
        lblSpecialPrize.text = GameManager.gameData.lottery_config.prizes.SPECIAL.NumberDescription();
        lblFirstPrize.text = GameManager.gameData.lottery_config.prizes.FIRST_PRIZE.NumberDescription();
        lblSecondPrize.text = GameManager.gameData.lottery_config.prizes.SECOND_PRIZE.NumberDescription();

        btn1Time.transform.Find("LblDes").GetComponent<UILabel>().text = string.Format("x{0} lần", listBuy[0]);
        btn10Times.transform.Find("LblDes").GetComponent<UILabel>().text = string.Format("x{0} lần", listBuy[1]);
        // Each price label shows the unit price times the ticket count; for example, a price of 50
        // gives 50 and 500.
        btn1Time.transform.Find("LblPrice").GetComponent<UILabel>().text = string.Format("{0}", playPrice * listBuy[0]);
        btn10Times.transform.Find("LblPrice").GetComponent<UILabel>().text = string.Format("{0}", playPrice * listBuy[1]);

        RequestLoadView();
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    private void OnClickBtnListReward()
    {
        PopupMenuController.staticScript.PopupListReward.ShowPopup(listPrize);
    }

    private void RequestLoadView()
    {

        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlXoSoMainView, RequestLoadViewSuccess));
    }

    /// <summary>
    /// RefreshView reads xoSoView, so the turn and number labels are filled only once this reply
    /// has arrived.
    /// </summary>
    private void RequestLoadViewSuccess(string result)
    {
        xoSoView = MzConverter.JsonToObject<ResponseXoSoView>(result);
        RefreshView();
    }

    private void RefreshView()
    {
        int maxTurn = GameManager.gameData.lottery_config.max_turn;
        // The remaining count is max_turn − turn; for example, max 20 with 7 used shows 13/20.
        lblTurnRemain.text = string.Format("Số lần mua trong ngày: {0}/{1}", maxTurn - xoSoView.turn, maxTurn);
        lblListNumber.text = xoSoView.NumberOwned();
    }

    /// <summary>
    /// Rejects locally a quantity larger than the turns left, such as 10 with 6 left, before
    /// posting. The callback captures quantity so BuyTicketSuccess can add it to turn.
    /// </summary>
    private void OnClickBuyTicket(int quantity)
    {
        int maxTurn = GameManager.gameData.lottery_config.max_turn;
        if (quantity > maxTurn - xoSoView.turn)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage("Không thế mua quá số lần còn lại");
        }
        else
        {
            JSONObject json = new JSONObject();
            json.AddField("quantity", quantity);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlXoSoPlay, json.ToString(), (result) =>
            {
                BuyTicketSuccess(quantity, result);
            }));
        }
    }

    private void BuyTicketSuccess(int quantity, string result)
    {
        ResponseXoSoPlay response = MzConverter.JsonToObject<ResponseXoSoPlay>(result);
        // Adds the requested quantity to turn locally, so the remaining count changes without
        // reloading the view.
        xoSoView.turn += quantity;
        if (response.numbers != null)
        {
            xoSoView.number_bought.AddRange(response.numbers);
        }
        for (int i = 0; response.rewards != null && i < response.rewards.Count; i++)
        {
            GameManager.playerUser.AddReward(response.rewards[i]);
        }

        // Returning here skips the popups, but the labels are still refreshed first.
        if (MzUtilities.IsNullOrEmpty(response.numbers) || MzUtilities.IsNullOrEmpty(response.rewards))
        {
            RefreshView();
            return;
        }
        // When there is one number or one reward, the first pair goes to the single reward popup.
        // Otherwise each number is paired with the reward at the same index, and entries beyond
        // the shorter list are dropped; for example, 10 numbers and 8 rewards give 8 entries.
        if (response.numbers.Count == 1 || response.rewards.Count == 1)
        {
            string description = response.numbers[0].ToString("00") + " - " + GameManager.gameData.lottery_config.GetPrizeDescription(response.numbers[0]);
            PopupMenuController.staticScript.PopupReward.ShowPopup(response.rewards[0], description);
        }
        else
        {
            List<RewardListData> list = new List<RewardListData>();
            for (int i = 0; i < response.numbers.Count; i++)
            {
                if (i < response.rewards.Count)
                {
                    RewardListData reward = new RewardListData();
                    reward.reward = response.rewards[i];
                    reward.description = response.numbers[i].ToString("00") + " - " +
                        GameManager.gameData.lottery_config.GetPrizeDescription(response.numbers[i]);
                    list.Add(reward);
                }
            }
            PopupMenuController.staticScript.PopupListReward.ShowPopup(list);
        }

        // Refreshes after the popup so the labels show the new turn count and the added numbers.
        RefreshView();
    }
}
