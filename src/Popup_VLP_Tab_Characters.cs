/*
 * Fills a character tab for the VLP popup. LoadCharsData loads a thumbnail sheet from Resources
 * and keeps only characters with a matching "thumb_<code>" sprite. It sorts them into four lists
 * by code and wires a filter whose choice calls doneReload. doneReload loads the chosen list into
 * the InfiniteScroll and starts a coroutine that focuses the first active row and loads it into
 * the previewer. focusBorder's parent doubles as state: while it sits under the scroll itself, no
 * row holds the focus yet. UnloadData clears the selected list, detaches the rows' data and
 * releases the loaded texture and sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Serializable, so its public fields can be set in the inspector when it is held as a field of a
/// serialized object.
/// </summary>
[Serializable]
public class Popup_VLP_Tab_Characters
{

    public PopupVlpCharPreview previewer;
    public UILabel lblName, lblLevel, lblLocation;
    public Transform focusBorder;
    public InfiniteScroll scrlCharList;
    
    private PopupVlpCharInfo focusChar;

    private const string THUMB_SHEET_PATH = "SDA/thumb_mob_boss";
    private Texture2D texThumbnails;
    private List<Sprite> thumbSprites;
    /// <summary>
    /// Index 0 holds every character with a thumbnail, 1 mob codes, 2 boss codes and 3 boss_hk
    /// codes. This matches the order of the filter buttons.
    /// </summary>
    private List<PopupVlpCharInfo>[] tempCharsData;



    /// <summary>
    /// The index into tempCharsData of the list the scroll shows.
    /// </summary>
    private int selectedData;

    public void LoadCharsData(List<CharacterData> charsData, PopupVlpFilter filter)
    {
        // On later loads the four lists are cleared and reused instead of being reallocated.
        if (tempCharsData != null)
        {
            for (int i = 0; i < tempCharsData.Length; i++)
            {
                tempCharsData[i].Clear();
            }
        }
        else
        {
            tempCharsData = new List<PopupVlpCharInfo>[4] {
                new List<PopupVlpCharInfo>(),
                new List<PopupVlpCharInfo>(),
                new List<PopupVlpCharInfo>(),
                new List<PopupVlpCharInfo>()
            };
        }


        texThumbnails = Resources.Load<Texture2D>(THUMB_SHEET_PATH);
        // The sprites are kept so UnloadData can release each one.
        thumbSprites = new List<Sprite>(Resources.LoadAll<Sprite>(THUMB_SHEET_PATH));


        for (int i = 0; i < charsData.Count; i++)
        {
            PopupVlpCharInfo tmp = new PopupVlpCharInfo();
            tmp.name = charsData[i].name;
            tmp.code = charsData[i].code;
            // Characters with no matching thumbnail get no entry in any list.
            tmp.thumb = thumbSprites.Find(x => x.name.Equals("thumb_" + charsData[i].code));

            if (tmp.thumb != null)
            {
                addIfNotExist(tempCharsData[0], tmp);

                // boss_hk is checked first because such a code also contains "boss". A code
                // containing neither "boss" nor "mob" goes only into the all list.
                if (tmp.code.IndexOf("boss_hk") >= 0)
                {
                    addIfNotExist(tempCharsData[3], tmp);
                }
                else if (tmp.code.IndexOf("boss") >= 0)
                {
                    addIfNotExist(tempCharsData[2], tmp);
                }
                else if (tmp.code.IndexOf("mob") >= 0)
                {
                    addIfNotExist(tempCharsData[1], tmp);
                }
            }
        }


        filter.SetButtonsContent(new string[] { GameText.CLASS_ALL, GameText.MENUPU_VLP_MOB_NORMAL, GameText.MENUPU_VLP_BOSS_NORMAL, GameText.MENUPU_VLP_BOSS_HK },
                                doneReload, GameText.MENUPU_VLP_CHARACTER_FILTER);
        // The boss_hk option, index 3, is passed false here.
        filter.SetOptionActive(3, false);

        filter.onShowMe = onFilterAppear;
        filter.onHideMe = onFilterHidden;
    }

    /// <summary>
    /// The previewer is hidden while the filter is shown and shown again when the filter hides.
    /// </summary>
    private void onFilterAppear()
    {
        previewer.Visible = false;
    }

    private void onFilterHidden()
    {
        previewer.Visible = true;
    }
    

    private void addIfNotExist(List<PopupVlpCharInfo> target, PopupVlpCharInfo sample)
    {
        // Entries are matched by code, so a duplicate code keeps only its first entry.
        if (target.FindIndex(x => x.code.Equals(sample.code)) < 0)
        {
            target.Add(sample);
        }
    }

    private void doneReload(int index)
    {
        selectedData = index;
        focusChar = null;
        // Moving the border back under the scroll is the signal setFocusBorder waits on. Its loop
        // runs while the border's parent is the scroll.
        focusBorder.parent = scrlCharList.transform;
        focusBorder.gameObject.SetActive(false);

        scrlCharList.LoadInfiniteScroll(tempCharsData[selectedData], onScrlItemUpdate);
        if (tempCharsData[selectedData].Count > 0)
        {
            focusChar = tempCharsData[selectedData][0];
        }
        else
        {
            focusChar = null;
        }
        // Loaded again after focusChar is set, so onScrlItemUpdate sees the new focus when it
        // marks rows.
        scrlCharList.LoadInfiniteScroll(tempCharsData[selectedData], onScrlItemUpdate);

        scrlCharList.StartCoroutine(setFocusBorder());
    }

    IEnumerator setFocusBorder()
    {
        // The loop ends once the border has been moved onto a row. Each inactive row passed costs
        // one frame.
        while (focusBorder.transform.parent == scrlCharList.transform)
        {
            for (int i = 0; i < scrlCharList.listItemInScroll.Count; i++)
            {
                if (scrlCharList.listItemInScroll[i].gameObject.activeInHierarchy)
                {
                    onCharClick(scrlCharList.listItemInScroll[i]);
                    focusBorder.transform.parent = scrlCharList.listItemInScroll[i].transform;
                    focusBorder.transform.localPosition = Vector3.zero;
                    // Reloaded after the border is moved onto a row, so row updates now take the
                    // reparenting branch in onScrlItemUpdate.
                    scrlCharList.LoadInfiniteScroll(tempCharsData[selectedData], onScrlItemUpdate);
                    
                    previewer.UnloadSect();
                    previewer.LoadBySect(focusChar.code);
                    yield break;
                }
                else
                {
                    yield return 0;
                }
            }
            yield return 0;
        }
    }


    public void UnloadData()
    {
        if (texThumbnails != null)
        {
            // Only the list currently shown is cleared. The other three keep their entries until
            // the next LoadCharsData.
            tempCharsData[selectedData].Clear();
            for (int i = 0; i < scrlCharList.listItemInScroll.Count; i++)
            {
                if (scrlCharList.listItemInScroll[i] != null)
                {
                    // Detaches each row from its character data, so no row still points at data
                    // whose sprites are released below.
                    scrlCharList.listItemInScroll[i].GetComponent<PopupVlpChar>().tempCharScript = null;
                }
            }
            Resources.UnloadAsset(texThumbnails);
            for (int i = 0; i < thumbSprites.Count; i++)
            {
                Resources.UnloadAsset(thumbSprites[i]);
            }
            texThumbnails = null;
            thumbSprites = null;
        }
    }


    private void onScrlItemUpdate(GameObject sender)
    {
        // Set replaces any earlier click handler, so a row reused by the scroll calls onCharClick
        // only once.
        EventDelegate.Set(sender.GetComponent<UIButton>().onClick, delegate() {
            onCharClick(sender);
        });

        if (focusChar != null)
        {
            bool border = false;
            for (int i = 0; i < scrlCharList.listItemInScroll.Count; i++)
            {
                if (scrlCharList.listItemInScroll[i] != null &&
                    scrlCharList.listItemInScroll[i].GetComponent<PopupVlpChar>().tempCharScript == focusChar)
                {
                    border = true;
                    // The border follows the focused row only after it has first been placed on a
                    // row. While it sits under the scroll, setFocusBorder does the placing.
                    if (focusBorder.parent != scrlCharList.transform)
                    {
                        focusBorder.parent = scrlCharList.listItemInScroll[i].transform;
                        focusBorder.localPosition = Vector3.zero;
                    }
                    break;
                }
            }
            // The border is hidden when the focused character is not in any current row, for
            // example after it scrolls out of the pooled rows.
            focusBorder.gameObject.SetActive(border);
        }
    }

    private void onCharClick(GameObject sender)
    {
        focusBorder.parent = sender.transform;
        focusBorder.localPosition = Vector3.zero;

        // The previewer is reloaded only when the focus changes. Clicking the focused row again
        // just places the border on it.
        if (focusChar != sender.GetComponent<PopupVlpChar>().tempCharScript)
        {
            focusChar = sender.GetComponent<PopupVlpChar>().tempCharScript;
            if (focusChar != null)
            {
                previewer.UnloadSect();
                previewer.LoadBySect(focusChar.code);
            }
        }


        resetDetailInfo();
    }


    private void resetDetailInfo()
    {
        // The level and location labels are always hidden. The name label is updated only when a
        // character is focused.
        bool status = focusChar != null;
        focusBorder.gameObject.SetActive(status);
        lblLevel.gameObject.SetActive(false);
        lblLocation.gameObject.SetActive(false);


        if (status)
        {
            lblName.text = focusChar.name;
        }
    }
}
