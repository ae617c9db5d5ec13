/*
 * Shows one mail row in the infinite scroll: it keeps the MailScript and fills the title, content
 * and time labels with color markup. The action button is shown and labelled by mail type: claim
 * for unclaimed Reward or Trade mails, detail for Event mails with a link and for private messages
 * with a mail_id, join for Party mails with a party id, and hidden in every other case. The kept
 * mailScript is what the mail menu reads when the button is clicked.
 */
using UnityEngine;

public class MailObject : InfiniteObject
{
    public GameObject LblTitle;
    public GameObject LblContent;
    public GameObject LblTime;
    public GameObject BtnReward;

    public MailScript mailScript;

    public void DisableBtnReward()
    {
        BtnReward.SetActive(false);
    }

    /// <summary>
    /// Resets the row to empty labels and a hidden button, dropping the mail reference.
    /// </summary>
    public void ClearDataObject()
    {
        mailScript = null;
        LblTitle.GetComponent<UILabel>().text = string.Empty;
        LblContent.GetComponent<UILabel>().text = string.Empty;
        LblTime.GetComponent<UILabel>().text = string.Empty;
        BtnReward.SetActive(false);
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Only an object whose exact runtime type is MailScript is loaded; anything else leaves
        // the labels as they were.
        if (obj.GetType() == typeof(MailScript))
        {
            MailScript mail = (MailScript)obj;
            LoadMail(mail);
        }
    }

    private void LoadMail(MailScript mail)
    {
        mailScript = mail;
        if (mailScript.mailType == MailMenuController.MailType.Reward
            || mailScript.mailType == MailMenuController.MailType.Trade)
        {
            if (mail.is_rewarded)
            {
                BtnReward.SetActive(false);
            }
            else
            {
                BtnReward.SetActive(!mail.is_rewarded);
                // The button's text lives on its child named Label, looked up on each load.
                BtnReward.transform.Find("Label").GetComponent<UILabel>().text = GameText.LBL_CLAIM;
            }
        }
        else if (mailScript.mailType == MailMenuController.MailType.Event)
        {
            if (string.IsNullOrEmpty(mail.link))
            {
                BtnReward.SetActive(false);
            }
            else
            {
                BtnReward.SetActive(true);
                BtnReward.transform.Find("Label").GetComponent<UILabel>().text = GameText.LBL_DETAIL;
            }
        }
        else if (mailScript.mailType == MailMenuController.MailType.Party)
        {
            if (!string.IsNullOrEmpty(mail.party_id))
            {
                BtnReward.SetActive(true);
                BtnReward.transform.Find("Label").GetComponent<UILabel>().text = GameText.LBL_JOIN;
            }
            else
            {
                BtnReward.SetActive(false);
            }
        }
        else if (mail.mailType == MailMenuController.MailType.PrivateMessage)
        {
            if (!string.IsNullOrEmpty(mail.mail_id))
            {
                BtnReward.SetActive(true);
                BtnReward.transform.Find("Label").GetComponent<UILabel>().text = GameText.LBL_DETAIL;
            }
            else
            {
                BtnReward.SetActive(false);
            }
        }
        else
        {
            BtnReward.SetActive(false);
        }

        // Labels are filled for every mail type after the button state is set.
        LblTitle.GetComponent<UILabel>().text = MzUtilities.ColorLabel(mailScript.title, "ffffff");
        LblContent.GetComponent<UILabel>().text = MzUtilities.ColorLabel(mailScript.content, "999999");
        LblTime.GetComponent<UILabel>().text = MzUtilities.ColorLabel(mailScript.strTime, "999999");
    }
}
