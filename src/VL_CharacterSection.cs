/*
 * Holds one character sprite sheet and sorts its frames into index lists by animation and by one
 * of three direction slots. The constructor loads the texture and sprites from the sheet path. It
 * takes the lists from a JSON file shared by all instances when that file has an entry for the
 * texture name, and otherwise builds them from the sprite names with ParseAndAssign. It then
 * measures the idle frames of slot 2 to fill RendererBounds. RespectivelyIdList, FramesCount and
 * RespectivelyFrame read the lists, and UnloadMe releases the sheet.
 */
using UnityEngine;
using System.Collections.Generic;

public class VL_CharacterSection
{
    /// <summary>
    /// Null when the sheet failed to load, in which case RespectivelyIdList returns null.
    /// </summary>
    public Texture2D MainTexture;
    private string sheetPath;
    private Sprite[] spritesData;
    /// <summary>
    /// Each array holds three lists, one for each direction slot 0 to 2, and each list holds
    /// indexes into spritesData in frame order.
    /// </summary>
    private List<int>[] idListIdle;
    private List<int>[] idListRunning;
    private List<int>[] idListAttack;
    private List<int>[] idListSkill;
    private List<int>[] idListHurt;
    private List<int>[] idListDying;
    private Bounds rendererBounds = new Bounds();
    /// <summary>
    /// Static, so it is loaded once and shared by every instance.
    /// </summary>
    private static JSONObject characterDetails;
    private const string CHAR_DETAILS_PATH = "/Resources/SDA/characterDetails.json";

    public VL_CharacterSection(string sheetPath)
    {
        this.sheetPath = sheetPath;
        InitIdList(ref idListIdle);
        InitIdList(ref idListRunning);
        InitIdList(ref idListAttack);
        InitIdList(ref idListSkill);
        InitIdList(ref idListHurt);
        InitIdList(ref idListDying);

        MainTexture = AssetBundleManager.staticScript.LoadTexture(sheetPath);

        // Without a texture the constructor stops here, leaving the lists empty, spritesData null
        // and the bounds at their default.
        if(!MainTexture)
        {
            return;
        }
        spritesData = AssetBundleManager.staticScript.LoadArraySprite(sheetPath);
        LoadCharacterDetailsIfNaN();
        if (characterDetails != null)
        {
            loadCurSectionFromJSON();
        }
        // Bounds come only from the idle frames of slot 2. With no such frames the loop leaves the
        // maxima at 0 and the minima at 9999.
        List<int> stand = RespectivelyIdList(AnimationCharacter.Idle, 2);
        float totalMaxWidth = 0;
        float totalMaxHeight = 0;
        float totalMinWidth = 9999;
        float totalMinHeight = 9999;

        for(int i = 0; i < stand.Count; i++)
        {
            Rect frameRect = spritesData[stand[i]].textureRect;
            if (frameRect.width > totalMaxWidth)
            {
                totalMaxWidth = frameRect.width;
            }
            if (frameRect.height > totalMaxHeight)
            {
                totalMaxHeight = frameRect.height;
            }

            if (frameRect.width < totalMinWidth)
            {
                totalMinWidth = frameRect.width;
            }
            if (frameRect.height < totalMinHeight)
            {
                totalMinHeight = frameRect.height;
            }
        }
        // Only width and height are kept: max holds the largest frame size, min holds the
        // smallest, and z is 0.
        rendererBounds.max = new Vector3(totalMaxWidth, totalMaxHeight);
        rendererBounds.min = new Vector3(totalMinWidth, totalMinHeight);
    }
	public Bounds RendererBounds
	{
        get 
        { 
            return rendererBounds; 
        }    
	}

    public string SpriteNameById(int index)
    {
        return spritesData[index].name;
    }

    /// <summary>
    /// angleId must be 0 to 2. The returned list is the instance's own list, so a caller that
    /// changes it also changes later lookups.
    /// </summary>
    public List<int> RespectivelyIdList(AnimationCharacter stateId, int angleId)
    {
        if(MainTexture == null)
        {
            return null;
        }
        switch (stateId)
        {
            case AnimationCharacter.Idle:
                return idListIdle[angleId];
            case AnimationCharacter.Running:
                return idListRunning[angleId];
            case AnimationCharacter.Attack:
                return idListAttack[angleId];
            case AnimationCharacter.Skill:
                return idListSkill[angleId];
            case AnimationCharacter.Hurt:
                return idListHurt[angleId];
            case AnimationCharacter.Dying:
                return idListDying[angleId];
            default:
                return null;
        }
    }

    public int FramesCount(AnimationCharacter stateId, int angleId)
    {
        // States whose enum value is 0 or below report no frames without touching the lists.
        if (stateId <= 0)
        {
            return 0;
        }
        else
        {
            return RespectivelyIdList(stateId, angleId).Count;
        }
    }

    public Sprite RespectivelyFrame(AnimationCharacter stateId, int angleId, int frameId)
    {
        // frameId is a position in the list, not a sprite index. For example, if the idle list for
        // slot 0 is [4, 7], frame 1 returns spritesData[7].
        return this.spritesData[RespectivelyIdList(stateId, angleId)[frameId]];
    }

    private void InitIdList(ref List<int>[] array)
    {
        array = new List<int>[3];
        for(int i = 0; i < array.Length; i ++)
        {
            array[i] = new List<int>();
        }
    }

    public void UnloadMe()
    {
        // The id lists are kept. After this call RespectivelyIdList returns null because
        // MainTexture is null.
        spritesData = null;
        MainTexture = null;
        AssetBundleManager.staticScript.UnloadBundle(sheetPath, VLAssetBundleType.Character, true);
        sheetPath = string.Empty;
    }

    private void ClearAllListId()
    {
        for (int i = 0; i < 3; i++)
        {
            idListIdle[i].Clear();
            idListRunning[i].Clear();
            idListAttack[i].Clear();
            idListSkill[i].Clear();
            idListHurt[i].Clear();
            idListDying[i].Clear();
        }
    }

	/// <summary>
	/// Each sprite name is read as a number, an underscore, a segment, an underscore, the state, an
	/// underscore and an index. For example, "3_x_chay_05" gives angle 3 and state "chay", so
	/// sprite i goes into idListRunning[1]. The trailing index is not read, frames keep the order
	/// of the array, and unknown states are skipped.
	/// </summary>
	public void ParseAndAssign()
	{
        ClearAllListId();

        for (int i = 0; i < spritesData.Length; i++)
        {
            string name = spritesData[i].name;

            int angleSplitId = name.IndexOf("_");
            int stateSplitId = name.IndexOf("_", angleSplitId + 1);
            int indexSplitId = name.LastIndexOf("_");

            int angleNum = int.Parse(name.Substring(0, angleSplitId));
            string stateString = name.Substring(stateSplitId + 1, indexSplitId - stateSplitId - 1);
            // Angle numbers 2 to 4 map to slots 0 to 2.
            int indexId = angleNum - 2;

            switch (stateString)
            {
                case "dung":
                    {
                        idListIdle[indexId].Add(i);
                    }
                    break;
                case "chay":
                    {
                        idListRunning[indexId].Add(i);
                    }
                    break;
                case "danhthuong":
                    {
                        idListAttack[indexId].Add(i);
                    }
                    break;
                case "skill":
                    {
                        idListSkill[indexId].Add(i);
                    }
                    break;
                case "bidanh":
                    {
                        idListHurt[indexId].Add(i);
                    }
                    break;
                case "chet":
                    {
                        idListDying[indexId].Add(i);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Loads the TextAsset "SDA/characterDetails" from Resources the first time any instance needs
    /// it.
    /// </summary>
    public void LoadCharacterDetailsIfNaN()
    {
        if (characterDetails != null)
        {
            return;
        }
        else
        {
            TextAsset jsonString = Resources.Load<TextAsset>("SDA/characterDetails");
            characterDetails = new JSONObject(jsonString.text);
        }
    }

    public void loadCurSectionFromJSON()
    {
        // A texture name missing from the JSON falls back to parsing the sprite names.
        if (!characterDetails.HasField(MainTexture.name))
        {
            this.ParseAndAssign();
            saveCurSectionToJSON();
        }
        else
        {
            ClearAllListId();
            // k from 1 to 6 selects each animation's JSON key and list in turn.
            for (int k = 1; k < 7; k++)
            {
                List<int>[] idList = null;
                string JSONKeyAction = string.Empty;
                switch (k)
                {
                    case 1:
                        {
                            JSONKeyAction = "idListIdle";
                            idList = idListIdle;
                        }
                        break;
                    case 2:
                        {
                            JSONKeyAction = "idListRunning";
                            idList = idListRunning;
                        }
                        break;
                    case 3:
                        {
                            JSONKeyAction = "idListAttack";
                            idList = idListAttack;
                        }
                        break;
                    case 4:
                        {
                            JSONKeyAction = "idListSkill";
                            idList = idListSkill;
                        }
                        break;
                    case 5:
                        {
                            JSONKeyAction = "idListHurt";
                            idList = idListHurt;
                        }
                        break;
                    case 6:
                        {
                            JSONKeyAction = "idListDying";
                            idList = idListDying;
                        }
                        break;
                }
                for (int i = 0; i < 3; i++)
                {
                    // The keys are direction_01 to direction_03, built from i + 1 with the D2
                    // format. Each value is read as a number and truncated to an int sprite index.
                    JSONObject frameArray = characterDetails
                                        .GetField(MainTexture.name)
                                            .GetField(JSONKeyAction)
                                                .GetField("direction_" + (i + 1).ToString("D2"));

                    for (int j = 0; j < frameArray.list.Count; j++)
                    {
                        idList[i].Add((int)frameArray.list[j].n);
                    }
                }
            }
        }
    }

    public void saveCurSectionToJSON()
    {
    }
}
