/*
 * Renders one milestone row of the accumulated-recharge scroll. It stores the milestone it is
 * given and rebuilds up to four reward icons by cloning a hidden sample. It then sets the claim
 * button's state and caption and writes a summary label. The milestone's main_data and tmp_index
 * must already be set, because the rewards and the daily coin total are looked up through them.
 * The clones and their items go into two parallel lists, which NapTichLuyManager reads to wire
 * icon click handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class NapTichLuyItemRewardDetail : InfiniteObject
{
    // có 1 obj item sample, lblText hiển thị tóm tắt
    public ItemObjectScript sampleItem;
    public UIButton btnStatus;
    public UILabel lblDetails;

    /// <summary>
    /// Horizontal gap between cloned icons: icon i is placed at the sample position plus 87*i on x,
    /// so the fourth icon (i = 3) sits 261 units to the right.
    /// </summary>
    const float DISTANCE_BETWEEN_ITEMBOX = 87f;
    
    [HideInInspector]
    public NapTichLuyMilestone bufferData;

    public string testVar;

    public List<ItemObjectScript> tmpItemsList = new List<ItemObjectScript>();

    public List<ItemScript> listItemDisplay = new List<ItemScript>();

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        
        // If obj is not a NapTichLuyMilestone, bufferData keeps its previous value and the row is
        // rebuilt from that.
        if (obj.GetType() == typeof(NapTichLuyMilestone))
        {
            bufferData = (NapTichLuyMilestone)obj;
        }

        // ----------------------
        // clear cmn items và khởi tạo lại từ đầu
        for (int i = 0; i < tmpItemsList.Count; i++)
        {
            // A destroyed Unity object compares equal to null, so entries already destroyed
            // elsewhere are skipped.
            if (tmpItemsList[i] != null)
                Destroy(tmpItemsList[i].gameObject);
        }
        tmpItemsList.Clear();
        listItemDisplay.Clear();

        // ----------------------
        // load list item icon
        List<ItemScript> listItem = bufferData.main_data.rewards[bufferData.tmp_index].listItemShow;
        // The sample stays hidden, and only clones are shown.
        sampleItem.gameObject.SetActive(false);

        // At most four icons are built, and items past the fourth in listItemShow are not
        // displayed.
        for (int i = 0; i < Mathf.Min(listItem.Count, 4); i++)
        {
            ItemObjectScript newItem = Object.Instantiate(sampleItem) as ItemObjectScript;
            newItem.transform.parent = sampleItem.transform.parent;
            newItem.transform.localScale = sampleItem.transform.localScale;
            newItem.transform.localPosition = sampleItem.transform.localPosition + Vector3.right * (DISTANCE_BETWEEN_ITEMBOX * i);
            // The clone's name is its index ("0" to "3"). ViewItemDetail parses this name to index
            // listItemDisplay, so both lists must be filled in the same order.
            newItem.name = i.ToString("0");
            newItem.LoadItem(listItem[i]);
            newItem.transform.Find("LblDescription").GetComponent<UILabel>().text = "x" + listItem[i].quantity;
            newItem.gameObject.SetActive(true);

            tmpItemsList.Add(newItem);
            listItemDisplay.Add(listItem[i]);
        }

        // ----------------------
        // load button status
        bool canReceive = bufferData.main_data.coin_hoard_by_day[bufferData.tmp_index] >= bufferData.coin_require;
        bool isReceived = bufferData.is_received;
        btnStatus.isEnabled = canReceive && !isReceived;
        // Caption choice: if the requirement is not met, the not-met text is shown; otherwise the
        // text is receive or received by flag. With both conditions true the button is disabled
        // and shows received.
        btnStatus.transform.GetChild(0).GetComponent<UILabel>().text = !canReceive ? GameText.EVT_NTL_NOTMEET : (!isReceived ? GameText.EVT_NTL_RECEIVE : GameText.EVT_NTL_RECEIVED);
        btnStatus.transform.GetChild(0).GetComponent<UILabel>().SetAnchor(btnStatus.gameObject, 10, 10, -10, -12);

        // ----------------------
        // load text
        lblDetails.text = string.Format("{0} {1} {2} {3} {4}, {5}:"
                                        , GameText.EVT_NTL_ACCU
                                        , (bufferData.tmp_index + 1)
                                        , GameText.EVT_NTL_AT_LEAST
                                        , bufferData.coin_require
                                        , GameText.EVT_NTL_KNB, GameText.EVT_NTL_CAN_RECEIVE);
    }
}

/// <summary>
/// Milestone of the accumulated event. The first three fields come from JSON, and NapTichLuyManager
/// sets main_data and tmp_index after parsing.
/// </summary>
public class NapTichLuyMilestone
{
    // ↓↓ from json
    public int coin_require;
    public string reward_id;
    public bool is_received;

    // ↓↓ phải gán sau khi thành công
    public NapTichLuyData main_data;

    // ↓↓ phải gán lúc tạo object
    public int tmp_index;
}

/// <summary>
/// Parsed response root; rewards, coin_hoard_by_day and list_milestone are read with the same
/// index.
/// </summary>
public class NapTichLuyData
{
    public List<RewardScript> rewards;
    public List<NapTichLuyMilestone> list_milestone;

    public List<int> coin_hoard_by_day;
    public int day_of_event;
}
