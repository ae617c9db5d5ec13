/*
 * JSON shapes for the recharge-gift event and their conversion into display rows. Both converters
 * pair rewards[i] with list_milestone[i], set each row's state from the received flag and the coin
 * total, and number rows from 1. They differ only in the description text. list_milestone needs at
 * least as many entries as rewards.
 */
using System.Collections.Generic;
using UnityEngine;

public class NapXuNhanQuaInfoDetail {
    public List<RewardScript> rewards{ get; set; }
    public List<NapXuNhanQuaInfoDDetail> list_milestone{ get; set; }
    public int coin_hoard{get;set;}

    public List<NapXuNhanQuaScript> ConvertToNxnqScript()
    {
        List<NapXuNhanQuaScript> list = new List<NapXuNhanQuaScript>();
        NapXuNhanQuaScript item = new NapXuNhanQuaScript();
        for (int i = 0; i < rewards.Count; i++)
        {
            item = new NapXuNhanQuaScript();
            item.id = list_milestone[i].reward_id;
            item.reward = rewards[i];
            item.coinRequire = list_milestone[i].coin_require;
            // A received milestone becomes Accepted, a total below the requirement becomes No, and
            // anything else becomes Yes. For example, coin_hoard 200 against a requirement of 200,
            // not yet received, gives Yes.
            item.Stt = list_milestone[i].is_received ? NapXuNhanQuaScript.SttItem.Accepted : (coin_hoard < list_milestone[i].coin_require ? NapXuNhanQuaScript.SttItem.No : NapXuNhanQuaScript.SttItem.Yes);
            item.index = i+1;
            // The requirement is wrapped in NGUI colour markup, [ffff00] to [-], so it shows
            // yellow.
            item.description = string.Format(GameText.NxnqReward, item.index, "[ffff00]"+item.coinRequire+" "+GameText.EVT_NTL_KNB+"[-]");
            list.Add(item);
        }
        return list;
    }

    public List<NapXuNhanQuaScript> ConvertToTxnqScript()
    {
        List<NapXuNhanQuaScript> list = new List<NapXuNhanQuaScript>();
        NapXuNhanQuaScript item = new NapXuNhanQuaScript();
        for (int i = 0; i < rewards.Count; i++)
        {
            item = new NapXuNhanQuaScript();
            item.id = list_milestone[i].reward_id;
            item.reward = rewards[i];
            item.coinRequire = list_milestone[i].coin_require;
            item.Stt = list_milestone[i].is_received ? NapXuNhanQuaScript.SttItem.Accepted : (coin_hoard < list_milestone[i].coin_require ? NapXuNhanQuaScript.SttItem.No : NapXuNhanQuaScript.SttItem.Yes);
            item.index = i+1;
            // This description gets only the requirement, not the row number.
            item.description = string.Format(GameText.TxnqReward, item.coinRequire);
            list.Add(item);
        }
        return list;
    }
}

public class NapXuNhanQuaInfoDDetail {
    public int coin_require { get; set; }
    public string reward_id { get; set; }
    public bool is_received { get; set; }
}

public class NapXuNhanQuaScript
{
    /// <summary>
    /// Set by the converters: Accepted when received, No when coins fall short, Yes otherwise.
    /// </summary>
    public enum SttItem
    {
        Accepted,
        Yes,
        No
    }

    public SttItem Stt = SttItem.No;
    public string id { get; set; }
    public RewardScript reward { get; set; }
    public int coinRequire { get; set; }
    public int index { get; set; }
    public string description { get; set; }

}
