/*
 * Lets the player choose a new class and sex for the main character, previews the matching artwork
 * and stat sprites, and requests the class change from the server. InitPopup binds each class
 * button, by its GameObject name, to LoadClass, and the sex buttons to LoadSex. LoadClass resets
 * the sex choice and narrows the sex buttons for some classes. LoadSex resolves the chosen pair to
 * a CharacterData entry stored in dataChar. OnClickBtnChangeClass reads dataChar and either
 * redirects, asks for an unequip, or confirms and posts the change; a successful change logs the
 * player out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupChangeClassController : MzPopupController
{
    [SerializeField]
    private List<UIButton> listBtnClass;

    [SerializeField]
    private UITexture BackgroundCharacter;

    [SerializeField]
    private UISprite InfoDescription;

    [SerializeField]
    private UISprite InfoStatOverview;

    [SerializeField]
    private UIButton BtnMale;

    [SerializeField]
    private UIButton BtnFemale;

    [SerializeField]
    private UIButton BtnConfirm;

    [SerializeField]
    private UIButton BtnCancel;

    private CharacterData dataChar;

    /// <summary>
    /// Class loaded by the first ShowPopup; it must equal a class button's GameObject name and the
    /// class part of a listMainCharacter code.
    /// </summary>
    private string selectedClass = "ThieuLam";

    private string selectedSex = "Male";

    public override void InitPopup()
    {
        for (int index = 0; index < listBtnClass.Count; index++)
        {
            // The name is copied into a variable declared inside the loop so each closure keeps
            // its own value; reading listBtnClass[index] inside the delegate would use the shared
            // index, equal to Count after the loop.
            string charClass = listBtnClass[index].gameObject.name;
            EventDelegate.Set(listBtnClass[index].onClick, delegate
            {
                LoadClass(charClass);
            });
        }
        EventDelegate.Set(BtnConfirm.onClick, OnClickBtnChangeClass);
        EventDelegate.Set(BtnMale.onClick, delegate
        {
            LoadSex("Male");
        });
        EventDelegate.Set(BtnFemale.onClick, delegate
        {
            LoadSex("Female");
        });
        base.InitPopup();
    }

    public void ShowPopup()
    {
        // Reopening reloads the last selected class, so the sex is reset to that class's default
        // rather than kept.
        OnShowPopup();
        base.gameObject.SetActive(value: true);
        LoadClass(selectedClass);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        base.gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Both sex buttons are shown and Male is loaded first, then the switch hides one button for
    /// single-sex classes; for "NgaMy" the Male button is hidden and LoadSex("Female") replaces the
    /// Male lookup, giving the code "ngamy_female". Classes not listed keep both buttons and Male.
    /// </summary>
    private void LoadClass(string charClass)
    {
        selectedClass = charClass;
        BtnMale.gameObject.SetActive(value: true);
        BtnFemale.gameObject.SetActive(value: true);
        LoadSex("Male");
        switch (selectedClass)
        {
            case "ThieuLam":
            case "ThienVuong":
                BtnFemale.gameObject.SetActive(value: false);
                break;
            case "NgaMy":
            case "ThuyYen":
                BtnMale.gameObject.SetActive(value: false);
                LoadSex("Female");
                break;
        }
        // Sprite names come from the lowercased class, so "ThieuLam" selects "text_thieulam" and
        // "bieudo_thieulam"; MakePixelPerfect resizes each to its new sprite.
        InfoDescription.spriteName = "text_" + selectedClass.ToLower();
        InfoDescription.MakePixelPerfect();
        InfoStatOverview.spriteName = "bieudo_" + selectedClass.ToLower();
        InfoStatOverview.MakePixelPerfect();
    }

    /// <summary>
    /// Sets which sex button shows as active, then looks up the CharacterData whose code is
    /// "&lt;class&gt;_&lt;sex&gt;" in lowercase.
    /// </summary>
    private void LoadSex(string charSex)
    {
        selectedSex = charSex;
        switch (selectedSex)
        {
            case "Male":
                BtnMale.normalSprite = "male_active";
                BtnFemale.normalSprite = "female_none";
                break;
            case "Female":
                BtnMale.normalSprite = "male_none";
                BtnFemale.normalSprite = "female_active";
                break;
        }
        string code = selectedClass.ToLower() + "_" + selectedSex.ToLower();
        // List.Find gives null when no code matches; the preview and confirm button are then left
        // as they were, and OnClickBtnChangeClass does nothing.
        dataChar = GameManager.gameData.listMainCharacter.Find((CharacterData x) => x.code.Equals(code));
        if (dataChar != null)
        {
            BackgroundCharacter.GetComponent<UITexture>().mainTexture = Resources.Load("Artwork_CreateCharacter/art_create_" + code) as Texture2D;
            // Confirm is shown only when the chosen class differs from the main character's
            // current class; a different sex of the same class still hides it.
            BtnConfirm.gameObject.SetActive(!GameManager.playerUser.mainChar.characterData.character_class.Equals(dataChar.character_class));
        }
    }

    /// <summary>
    /// Checks run in order: no selection or same class returns; a non-main character already
    /// holding the class offers to open the follower view; a main character with equipment is asked
    /// to unequip; only the last branch posts the change.
    /// </summary>
    private void OnClickBtnChangeClass()
    {
        if (dataChar == null)
        {
            return;
        }
        if (GameManager.playerUser.mainChar.characterData.character_class.Equals(dataChar.character_class))
        {
            return;
        }
        bool otherChar = false;
        // The loop never breaks, so any number of matches just sets the flag.
        for (int i = 0; i < GameManager.playerUser.characters.Count; i++)
        {
            if (!GameManager.playerUser.characters[i].main && GameManager.playerUser.characters[i].characterData.character_class.Equals(dataChar.character_class))
            {
                otherChar = true;
            }
        }
        if (otherChar)
        {
            string mess = string.Format(GameText.ChangeClass_Mess_SameClass, dataChar.GetClassDescription);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(mess, delegate
            {
                ClosePopup();
                HomeMenuController.staticScript.ViewInfoFollower();
            }, null);
        }
        else if (!GameManager.playerUser.mainChar.IsUnequipAll)
        {
            string mess2 = GameText.ChangeClass_Mess_Unequip;
            SystemManager.staticScript.ConfirmMessage.ShowMessage(mess2, delegate
            {
                UnequipAll();
            }, null);
        }
        else
        {
            string mess3 = string.Format(GameText.ChangeClass_Mess_ConfirmChangeClass, GameManager.playerUser.mainChar.characterData.GetClassDescription, dataChar.GetClassDescription);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(mess3, delegate
            {
                JSONObject jSONObject = new JSONObject();
                jSONObject.AddField("character_id", dataChar.id);
                // The request carries only the id of the chosen CharacterData; ChangeClassSuccess
                // is called on success.
                StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlChangeClass, jSONObject.ToString(), ChangeClassSuccess, null));
            }, null);
        }
    }

    private void ChangeClassSuccess(string result)
    {
        // The response body is ignored; the player is logged out immediately.
        ServerManager.staticScript.LogoutImmidiately();
    }

    /// <summary>
    /// Posts one empty frame entry per equipment slot, e.g. six slots give six empty strings, then
    /// unequips every slot locally only after the server accepts. The change itself still needs
    /// another press of Confirm.
    /// </summary>
    private void UnequipAll()
    {
        CharacterScript currentChar = GameManager.playerUser.mainChar;
        CharacterUpdateFrame characterUpdateFrame = new CharacterUpdateFrame();
        characterUpdateFrame.character_id = currentChar.id;
        characterUpdateFrame.frame = new List<string>();
        for (int j = 0; j < currentChar.frame.Count; j++)
        {
            characterUpdateFrame.frame.Add(string.Empty);
        }
        string jsonRequest = MzConverter.ToJson(characterUpdateFrame);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlUpdateFrame, jsonRequest, delegate
        {
            for (int i = 0; i < currentChar.frame.Count; i++)
            {
                // currentChar was captured before the request, so the loop uses that character
                // even if mainChar changes meanwhile.
                GameManager.playerUser.CharacterUnequipItem(currentChar, i, true);
            }
        }, null));
    }
}
