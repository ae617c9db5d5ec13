/*
 * Runs the mail menu. On enable it fetches the mail list from the server and stores it on the
 * player user, then shows the current tab's mails in an infinite scroll; changing tab only
 * re-filters that stored list. A mail's button posts a reward, party join or conversation request
 * by mail type, and the success handlers update the clicked mail and redraw. On disable it sets
 * the mail notification to the number of unclaimed Reward and Party mails. The conversation and
 * message data shown by the private message popup are also defined here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for controlling the mail menu
/// </summary>
public class MailMenuController : MzMenuController
{

    /// <summary>
    /// Each MailScript's mailType is matched against these values to choose its tab; None is 0 and
    /// the rest count up from 1.
    /// </summary>
    public enum MailType
    {
        None = 0,
        System,
        Reward,
        Event,
        Party,
        Trade,
        PrivateMessage,
    }

    private class MailResponse
    {
        public List<MailScript> messages;
    }

    [SerializeField]
    private UILabel LblMailDescription;
    [SerializeField]
    private GameObject MailScroll;

    /// <summary>
    /// Mail whose button was clicked last; the success callbacks read and change it, so they act on
    /// the most recently clicked mail.
    /// </summary>
    private MailScript currentMail;

    /// <summary>
    /// Starts at System, so the first load shows system mails; only a change through the property
    /// triggers a reload.
    /// </summary>
    private MailType _currentType = MailType.System;

    public MailType CurrentMailType
    {
        get
        {
            return _currentType;
        }

        set
        {
            if (value != _currentType)
            {
                _currentType = value;
                this.LoadListMail();
            }
        }
    }

    /// <summary>
    /// Builds a fresh filtered copy on every read, holding only the current tab's mails sorted by
    /// CompareMailScript; the stored list keeps its own order, and a null stored list yields an
    /// empty list.
    /// </summary>
    private List<MailScript> listCurrentMail
    {
        get
        {
            if (GameManager.playerUser.listMail == null)
            {
                return new List<MailScript>();
            }
            else
            {
                List<MailScript> result = new List<MailScript>();
                for (int i = 0; i < GameManager.playerUser.listMail.Count; i++)
                {
                    if (GameManager.playerUser.listMail[i].mailType == CurrentMailType)
                    {
                        result.Add(GameManager.playerUser.listMail[i]);
                    }
                }

                result.Sort(CompareMailScript);
                return result;
            }
        }
    }

    /// <summary>
    /// Unclaimed mails come first because false sorts before true, and newer create_time comes
    /// first within each group. Example: unclaimed at 5, claimed at 9 and unclaimed at 7 order as
    /// 7, 5, 9.
    /// </summary>
    private int CompareMailScript(MailScript m1, MailScript m2)
    {
        int is_rewarded = m1.is_rewarded.CompareTo(m2.is_rewarded);
        if (is_rewarded != 0)
        {
            return is_rewarded;
        }

        return -m1.create_time.CompareTo(m2.create_time);
    }

    private int CompareMailScriptDe(MailScript m1, MailScript m2)
    {
        return -m1.create_time.CompareTo(m2.create_time);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(0);

        this.LblMailDescription.text = GameManager.gameData.message_live_time;

        // Each opening refetches the list, so the shown mails come from the latest response.
        this.RequestListMail();
    }

    /// <summary>
    /// Disables the menu
    /// </summary>
    public override void DisableMenu()
    {
        base.DisableMenu();

        // Counts mails with an unclaimed reward or party invite for the notification; a null list
        // leaves the notification unchanged.
        if (GameManager.playerUser.listMail != null)
        {
            List<MailScript> result = new List<MailScript>();
            for (int i = 0; i < GameManager.playerUser.listMail.Count; i++)
            {
                MailScript mail = GameManager.playerUser.listMail[i];
                if (mail.mailType == MailType.Party || mail.mailType == MailType.Reward)
                {
                    if (!mail.is_rewarded)
                    {
                        result.Add(mail);
                    }
                }
            }

            NotificationController.staticScript.SetNotif(VLNotificationType.MAIL, result.Count);
        }
    }

    private void RequestListMail()
    {
        this.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlMessageList, this.GetListMailSucceed));
    }

    private void GetListMailSucceed(string result)
    {
        MailResponse mailResponse = MzConverter.JsonToObject<MailResponse>(result);

        // The response replaces the whole stored list, which is kept newest first; the tab view
        // re-sorts its own copy.
        GameManager.playerUser.listMail = mailResponse.messages;

        GameManager.playerUser.listMail.Sort(this.CompareMailScriptDe);

        this.LoadListMail();
    }

    /// <summary>
    /// Ensures a non-null stored list before the filter reads it, then hands the tab's filtered
    /// list to the scroll.
    /// </summary>
    private void LoadListMail()
    {
        if (GameManager.playerUser.listMail == null)
        {
            GameManager.playerUser.listMail = new List<MailScript>();
        }

        MailScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listCurrentMail);
    }

    /// <summary>
    /// On click button change tab
    /// </summary>
    public void OnClickChangeTab(GameObject sender)
    {
        // Tabs are told apart by the sender's GameObject name; an unknown name leaves the current
        // tab as it is.
        switch (sender.name)
        {
            case "BtnSystem":
                this.CurrentMailType = MailType.System;
                break;
            case "BtnReward":
                this.CurrentMailType = MailType.Reward;
                break;
            case "BtnEvent":
                this.CurrentMailType = MailType.Event;
                break;
            case "BtnParty":
                this.CurrentMailType = MailType.Party;
                break;
            case "BtnTrade":
                this.CurrentMailType = MailType.Trade;
                break;
            case "BtnPrivate":
                this.CurrentMailType = MailType.PrivateMessage;
                break;
        }
    }

    public void OnClickBtnReward(GameObject sender)
    {
        // The clicked button's MailObject carries the mail; it is kept so the success handler
        // knows which mail to mark or remove.
        this.currentMail = sender.GetComponent<MailObject>().mailScript;
        JSONObject dataPost = new JSONObject();
        switch (this.currentMail.mailType)
        {
            // Reward and Trade mails post the same body to the same endpoint and share
            // ReceiveRewardSuccess.
            case MailType.Reward:
                dataPost = new JSONObject();
                dataPost.AddField("message_id", this.currentMail.id);
                dataPost.AddField("reward_id", this.currentMail.code_reward);

                this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRewardMessage, dataPost.ToString(), this.ReceiveRewardSuccess));
                break;
            case MailType.Event:
                // Event mails make no request; the link opens only when the game data allows
                // links.
                if (GameManager.gameData.contact.link_enable)
                {
                    Application.OpenURL(this.currentMail.link);
                }

                break;
            case MailType.Party:
                dataPost = new JSONObject();
                dataPost.AddField("id", this.currentMail.party_id);
                this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPartyJoin, dataPost.ToString(), this.JoinPartySucceed));
                break;
            case MailType.Trade:
                dataPost = new JSONObject();
                dataPost.AddField("message_id", this.currentMail.id);
                dataPost.AddField("reward_id", this.currentMail.code_reward);

                this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRewardMessage, dataPost.ToString(), this.ReceiveRewardSuccess));
                break;
            // Private messages fetch the conversation by mail_id and open it in the private
            // message popup.
            case MailType.PrivateMessage:
                dataPost = new JSONObject();
                dataPost.AddField("mail_id", this.currentMail.mail_id);
                this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMailDetail, dataPost.ToString(), this.RequestReadMailSuccess));
                break;
        }
    }

    /// <summary>
    /// Adds and shows the reward, then marks the mail claimed and redraws so its button hides and
    /// it sorts behind unclaimed mails.
    /// </summary>
    private void ReceiveRewardSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);

        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);

        this.currentMail.is_rewarded = true;
        this.LoadListMail();
    }

    private void JoinPartySucceed(string result)
    {
        this.currentMail.is_rewarded = true;
        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.JoinPartySuccess);
    }

    private void RequestReadMailSuccess(string result)
    {
        PrivateCoverstation converstation = MzConverter.JsonToObject<PrivateCoverstation>(result);
        // The clicked mail's mail_id is written into the conversation, since reply and delete post
        // this id.
        converstation.mail_id = this.currentMail.mail_id;
        // The delete callback removes the first stored mail whose id equals the current mail's id
        // and redraws; it is set before the popup shows.
        PopupMenuController.staticScript.PopupPrivateMessage.OnDeleteMessage = delegate ()
        {
            int index = 0;
            while (index < GameManager.playerUser.listMail.Count)
            {
                if (GameManager.playerUser.listMail[index].id.Equals(currentMail.id))
                {
                    GameManager.playerUser.listMail.RemoveAt(index);
                    break;
                }

                index++;
            }

            this.LoadListMail();
        };
        PopupMenuController.staticScript.PopupPrivateMessage.ShowPopup(converstation);
    }
}

/// <summary>
/// Conversation returned for one private mail; SortListMails puts its messages newest first.
/// </summary>
public class PrivateCoverstation
{
    public string mail_id;
    public string own;
    public string partner;
    public List<PrivateMessage> mails;

    private static System.Comparison<PrivateMessage> sortComparison;

    public void SortListMails()
    {
        if (sortComparison == null)
        {
            sortComparison = new System.Comparison<PrivateMessage>(ComparePrivateCoverstation);
        }

        this.mails.Sort(sortComparison);
    }

    public static int ComparePrivateCoverstation(PrivateMessage conv1, PrivateMessage conv2)
    {
        // Negated so larger ticks come first: ticks 200 sorts before ticks 100.
        return -conv1.ticks.CompareTo(conv2.ticks);
    }
}

public class PrivateMessage
{
    public bool is_own;
    public string content;

    public string time;

    public double ticks
    {
        get
        {
            return MzConverter.SafeConvertStringToDouble(this.time);
        }
    }

    /// <summary>
    /// Converts the millisecond timestamp to local time and renders how long ago it was; a time
    /// later than the server's current time gives an empty string.
    /// </summary>
    public string strTime
    {
        get
        {
            System.DateTime time = MzConverter.TimeStampMillisecondsToDateTimeLocalTime(MzConverter.SafeConvertStringToDouble(this.time));
            System.TimeSpan diff = TimeServerController.StaticScript.Now - time;
            if (time > TimeServerController.StaticScript.Now)
            {
                return string.Empty;
            }
            else
            {
                return MzConverter.TimeSpanToStringAgo(diff);
            }
        }
    }
}
