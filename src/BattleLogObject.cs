/*
 * Shows a running battle log in a label. ShowBeginBattle appends an opening line for a fight that
 * has just started. ShowEndBattle files the finished BattleLog into a rolling list and rewrites
 * the label from scratch with the descriptions of the newest entries. BattleLog holds the outcome
 * of one fight and builds its text each time BattleDescription is read, picking the heading by
 * battle type and listing rewards only for a win. Because ShowEndBattle replaces the whole text,
 * any opening line appended earlier is gone once the fight ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BattleLogObject : MonoBehaviour
{
    public GameObject LblMapName;
    public GameObject LblBattleLog;
    /// <summary>
    /// Oldest entry first. ShowEndBattle drops index 0 as soon as the count passes maxLogNumber, so
    /// at most 10 entries are kept.
    /// </summary>
    private List<BattleLog> listBattleLog = new List<BattleLog>();
    private int maxLogNumber = 10;

    public void LoadMapName(string name)
    {
    }

    /// <summary>
    /// Replaces the whole label text, unlike ShowBeginBattle, which appends to it.
    /// </summary>
    public void SetBattleLog(string log)
    {
        LblBattleLog.GetComponent<UILabel>().text = log;
    }

    /// <summary>
    /// Appends to the current label text rather than replacing it. TongKim and Normal share the mob
    /// heading. BossSatThu matches no case, so nothing is added for it.
    /// </summary>
    public void ShowBeginBattle(BattleLog log)
    {
        switch (log.logType)
        {
            case BattleLog.LogBattleType.PvP:
                this.LblBattleLog.GetComponent<UILabel>().text += string.Format(GameText.LOG_BATTLE_PVP, log.monsterName);
                break;
            case BattleLog.LogBattleType.TongKim:
                this.LblBattleLog.GetComponent<UILabel>().text += string.Format(GameText.LOG_BATTLE_MOB, log.monsterName);
                break;
            case BattleLog.LogBattleType.Normal:
                this.LblBattleLog.GetComponent<UILabel>().text += string.Format(GameText.LOG_BATTLE_MOB, log.monsterName);
                break;
            case BattleLog.LogBattleType.BossHk:
                this.LblBattleLog.GetComponent<UILabel>().text += string.Format(GameText.LOG_BATTLE_BOSS, log.monsterName);
                break;
            case BattleLog.LogBattleType.ClanWar:
                this.LblBattleLog.GetComponent<UILabel>().text += string.Format(GameText.LOG_BATTLE_TOWER, log.monsterName);
                break;
        }
    }

    /// <summary>
    /// Adds the entry, trims the list to the newest maxLogNumber entries, then rebuilds the text
    /// from every kept entry in order. Example: with 10 entries held, the 11th Add makes the count
    /// 11, RemoveAt(0) drops the oldest, and 10 descriptions are joined. The collider is resized
    /// after the text changes.
    /// </summary>
    public void ShowEndBattle(BattleLog log)
    {
        listBattleLog.Add(log);
        if (listBattleLog.Count > maxLogNumber)
        {
            listBattleLog.RemoveAt(0);
        }
        System.Text.StringBuilder battleLog = new StringBuilder();

        for (int i = 0; i < listBattleLog.Count; i++)
        {
            battleLog.Append(listBattleLog[i].BattleDescription);
        }

        this.LblBattleLog.GetComponent<UILabel>().text = battleLog.ToString();
        this.LblBattleLog.GetComponent<UILabel>().ResizeCollider();
    }

    public void UpdateColider()
    {
        LblBattleLog.GetComponent<UILabel>().ResizeCollider();
    }
}

/// <summary>
/// Result of one fight as the log shows it. Its text is built anew on each read of
/// BattleDescription.
/// </summary>
public class BattleLog
{
    public enum LogBattleType
    {
        Normal,
        BossHk,
        PvP,
        TongKim,
        BossSatThu,
        ClanWar
    }

    public string monsterName { get; set; }

    public bool isWin { get; set; }

    public RewardScript reward { get; set; }

    public List<ItemScript> listItemAutoSell { get; set; }

    public bool isFullInventory { get; set; }

    public LogBattleType logType { get; set; }

    /// <summary>
    /// Builds the entry text on every read, and reading it has a side effect: for BossHk and
    /// ClanWar it sets isWin to true before the reward section is checked. Those types therefore
    /// list rewards whenever reward is set. BossSatThu gets no heading and keeps its own isWin.
    /// </summary>
    public string BattleDescription
    {
        get
        {
            StringBuilder battleLog = new StringBuilder();
            if (this.logType == LogBattleType.PvP)
            {
                battleLog.AppendFormat(GameText.LOG_BATTLE_PVP, monsterName);
                battleLog.AppendFormat("{0}: {1}\n", GameText.LOG_BATTLE_RESULT, (isWin) ? GameText.LOG_BATTLE_WIN : GameText.LOG_BATTLE_LOSE);
            }
            else if (this.logType == LogBattleType.TongKim)
            {
                battleLog.AppendFormat(GameText.LOG_BATTLE_MOB, monsterName);
                battleLog.AppendFormat("{0}: {1}\n", GameText.LOG_BATTLE_RESULT, (isWin) ? GameText.LOG_BATTLE_WIN : GameText.LOG_BATTLE_LOSE);
            }
            else if (this.logType == LogBattleType.Normal)
            {
                battleLog.AppendFormat(GameText.LOG_BATTLE_MOB, monsterName);
                battleLog.AppendFormat("{0}: {1}\n", GameText.LOG_BATTLE_RESULT, (isWin) ? GameText.LOG_BATTLE_WIN : GameText.LOG_BATTLE_LOSE);
            }
            else if (this.logType == LogBattleType.BossHk)
            {
                battleLog.AppendFormat(GameText.LOG_BATTLE_BOSS, monsterName);
                this.isWin = true;
            }
			else if (this.logType == LogBattleType.ClanWar)
			{
				battleLog.AppendFormat(GameText.LOG_BATTLE_TOWER, monsterName);
				this.isWin = true;
			}
            // Rewards are listed only on a win with a reward object. Experience is always shown
            // then, silver whenever its change object exists, and coin only when its change is
            // above zero.
            if (this.isWin && this.reward != null)
            {
                battleLog.AppendFormat(GameText.LOG_BATTLE_REWARD_EXP, reward.exp);
                if (reward.silver_change != null)
                {
                    battleLog.AppendFormat(GameText.LOG_BATTLE_REWARD_SILVER, reward.silver_change.change);
                }
                if (reward.coin_change != null && reward.coin_change.change > 0)
                {
                    battleLog.AppendFormat(GameText.LOG_BATTLE_REWARD_KNB, reward.coin_change.change);
                }
                // && binds tighter than ||, so the items heading appears when there are reward
                // items or auto-sold items; either one alone is enough.
                if (reward.items != null && reward.items.Count > 0 || listItemAutoSell != null && listItemAutoSell.Count > 0)
                {
                    battleLog.Append(GameText.LOG_BATTLE_REWARD_ITEM + ": ");
                    if (reward.items != null)
                    {
                        // Names are joined with ", ", with no separator after the last one.
                        // Material and USABLE_ITEM entries get their quantity appended with no
                        // space. Example: A (Material, quantity 3) then B gives "Ax3, B".
                        for (int item_index = 0; item_index < reward.items.Count; item_index++)
                        {
                            if (item_index == reward.items.Count - 1)
                            {
                                battleLog.Append(reward.items[item_index].GetItemName);
                                if (reward.items[item_index].itemType == ItemScript.ItemType.Material || reward.items[item_index].itemType == ItemScript.ItemType.USABLE_ITEM)
                                {
                                    battleLog.Append("x" + reward.items[item_index].added_quantity);
                                }
                            }
                            else
                            {
                                battleLog.Append(reward.items[item_index].GetItemName);
                                if (reward.items[item_index].itemType == ItemScript.ItemType.Material || reward.items[item_index].itemType == ItemScript.ItemType.USABLE_ITEM)
                                {
                                    battleLog.Append("x" + reward.items[item_index].added_quantity);
                                }
                                battleLog.Append(", ");
                            }
                        }
                    }
                    if (!MzUtilities.IsNullOrEmpty(listItemAutoSell))
                    {
                        // Separator between the reward items and the auto-sold items. It is added
                        // only when reward items were written before it.
                        if (reward.items != null && reward.items.Count > 0)
                        {
                            battleLog.Append(", ");
                        }
                        for (int item_index = 0; item_index < listItemAutoSell.Count; item_index++)
                        {
                            if (item_index == listItemAutoSell.Count - 1)
                            {
                                battleLog.AppendFormat("{0} {1}", listItemAutoSell[item_index].GetItemName, GameText.LOG_BATTLE_AUTOSELL);
                            }
                            else
                            {
                                battleLog.AppendFormat("{0} {1}, ", listItemAutoSell[item_index].GetItemName, GameText.LOG_BATTLE_AUTOSELL);
                            }
                        }
                    }
                    // The full-inventory note sits inside the items branch, so it shows only when
                    // some item line was written.
                    if (this.isFullInventory)
                    {
                        battleLog.AppendFormat("\n{0}\n", GameText.LOG_BATTLE_FULLINVENTORY);
                    }
                }
            }
            // Appended to every entry, whether won or lost, with or without rewards.
            battleLog.AppendFormat("\n\n{0}\n", GameText.LOG_BATTLE_FINDING);
            return battleLog.ToString();
        }
    }
}
