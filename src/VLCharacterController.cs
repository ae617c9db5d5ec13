/*
 * Plays frame-by-frame character animation on two child SpriteRenderers: the character at child 0
 * and its shadow at child 1. Sprite sheets are loaded as VL_CharacterSection objects and shared by
 * every controller through the static CharacterSections cache, keyed by texture name. Play
 * switches the animation state and Redirect sets the facing by mirroring the renderers. Update
 * advances a fractional frame counter, loops or ends the state, and copies the matching frame into
 * both renderers. Coroutines handle the hit tint, the dying shake and the fade-out that finally
 * clears the state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class VLCharacterController : MonoBehaviour {
    [SerializeField]
    bool IsEnableBkEffect;
    /// <summary>
    /// The cache is shared by all controllers, so a section unloaded through
    /// UnloadCharSectionByName leaves the cache for every controller.
    /// </summary>
    public static List<VL_CharacterSection> CharacterSections = new List<VL_CharacterSection>();
    public static List<VLCharacterController> ListCharController = new List<VLCharacterController>();
    [HideInInspector]
    public VL_CharacterSection refCharacterSection;

    [SerializeField]
    string sheetPath = string.Empty;

    /// <summary>
    /// The sign of an angle id controls mirroring, and its magnitude 1..3 selects a sprite set.
    /// </summary>
    AnimationCharacter curStateId = AnimationCharacter.Idle;
    int curAngleId = 3;

    /// <summary>
    /// Frames per second for most playback; Update drops to 5 for Idle on sheets that have no Skill
    /// state.
    /// </summary>
    const float speedOffset = 11.1f;
    float speedMultiplier = 1f;
    bool playing = true;
    float curRealFrameId = 0;
    bool autoReturn = false;
    SpriteRenderer characterRenderer = null, shadowRenderer;
    /// <summary>
    /// colorNormal is the colour Atked fades back to; SetSlow swaps it for a cyan tint.
    /// </summary>
    Color colorAtked = new Color32(244, 81, 81, 255), colorNormal = Color.white;

    public static void UnloadCharSectionByName(string sectionName) {
        // Cache entries are matched by texture name; a name that is not cached is passed to
        // AssetBundleManager as a Character bundle instead.
        int where = CharacterSections.FindIndex(x => x.MainTexture.name.Equals(sectionName));
        if (where >= 0) {
			CharacterSections[where].UnloadMe();
			CharacterSections[where] = null;
			CharacterSections.RemoveAt(where);
		}else{
			AssetBundleManager.staticScript.UnloadBundle(sectionName, VLAssetBundleType.Character, true);
		}  
    }
    public void SetEnableBkEffect(bool active) {
        IsEnableBkEffect = active;
    }
    public bool LoadCharacterSection(string sheetPath) {
        this.sheetPath = sheetPath;
        bool sectionExist = false;
        // The cache key is the text after the last slash, so "chars/mob_01" looks up "mob_01";
        // with no slash, LastIndexOf gives -1 and the whole path is used.
        int sectionId = CharacterSections.FindIndex(x => x.MainTexture.name.Equals(sheetPath.Substring(sheetPath.LastIndexOf("/") + 1)));
        if (sectionId < 0) {
            VL_CharacterSection newSection = new VL_CharacterSection(sheetPath);
            // A section whose texture failed to load is not cached, and this controller is left
            // without a section.
            if (newSection.MainTexture != null) {
                CharacterSections.Add(newSection);
                refCharacterSection = CharacterSections[CharacterSections.Count - 1];
                sectionExist = true;
            } else {
                refCharacterSection = null;
            }

        } else {
            refCharacterSection = CharacterSections[sectionId];
            sectionExist = true;
        }
        if(sectionExist) {
			string nameAsset = refCharacterSection.MainTexture.name;
			// Sheets whose name contains "boss" but not "boss_hk" are drawn 1.25 times larger,
			// with a taller shadow.
			bool boss = ((nameAsset.IndexOf("boss") >= 0) && nameAsset.IndexOf("boss_hk") < 0);
            // Fetches the renderers when they have not yet been cached by Awake.
            if (characterRenderer == null) {
                characterRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
                shadowRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
            }
            characterRenderer.transform.localScale = (!boss) ? Vector3.one : Vector3.one * 1.25f;
			shadowRenderer.transform.localScale = (!boss) ? new Vector3(1f, 0.5f, 1f) : new Vector3(1.25f, 0.65f, 1f);
            // Redirect reapplies the mirror sign. For angle ids ±1..±3 it also resets the shadow
            // to the character's x and half its y, so a y of 1.25 becomes 0.625.
            Redirect(curAngleId);
        }

        if (!sectionExist) {
            DebugManager.staticScript.DebugLogError("can't find " + sheetPath);
        }
        return sectionExist;
    }
    MzSpritePolygonCollider2D spritePolygonVfx {
        get {
            return (characterRenderer == null) ? null : characterRenderer.GetComponent<MzSpritePolygonCollider2D>();
        }
    }
    int spriteSetIdFromAngleId {
        get {
            // Maps an angle id to a sprite set: -2 gives 1 and 3 gives 2, while 0 or magnitudes
            // above 3 are clamped into 0..2.
            return Mathf.Clamp(Mathf.Abs(curAngleId) - 1, 0, 2);
        }
    }
    public float SpeedMultiplier {
        get {
            return speedMultiplier;
        }
        set {
            // Zero or negative multipliers fall back to 1, which keeps frame advance and
            // CurrentLength positive.
            speedMultiplier = (value > 0f) ? value : 1f;
        }
    }
    public AnimationCharacter CurrentState {
        get {
            return curStateId;
        }
    }
    public int CharacterSortingOrder {
        get {
            return characterRenderer.sortingOrder;
        }
        set {
            characterRenderer.sortingOrder = value;
        }
    }
    public int ShadowSortingOrder {
        get {
            return shadowRenderer.sortingOrder;
        }
        set {
            shadowRenderer.sortingOrder = value;
        }
    }
    public Bounds bounds {
        get {
            return refCharacterSection != null ? refCharacterSection.RendererBounds : new Bounds();
        }
    }
    void Awake() {
        characterRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        shadowRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
    }
    void OnEnable() {
        if(characterRenderer != null && shadowRenderer != null) {
            characterRenderer.color = new Color(1f, 1f, 1f, 1f);
            shadowRenderer.color = new Color(0f, 0f, 0f, 0.5f);
        }
    }
    public bool Play(AnimationCharacter stateId, bool normal) {
        if(!normal) {
            // An abnormal play stops every running coroutine, including the hit tint, the shake
            // and the fade, then restores full colours after 0.2 seconds.
            StopAllCoroutines();
            StartCoroutine("WaitForSetColor");
        }
        return Play(stateId, 0f, true, true);
    }

    IEnumerator WaitForSetColor() {
        yield return new WaitForSeconds(0.2f);
        if(characterRenderer != null && shadowRenderer != null) {
            characterRenderer.color = new Color(1f, 1f, 1f, 1f);
            shadowRenderer.color = new Color(0f, 0f, 0f, 0.5f);
        }
    }

    public bool Alive() {
        // A character counts as alive only at full alpha and outside Dying, so it reads as dead as
        // soon as FadeOut starts lowering alpha.
        return (characterRenderer.color.a == 1f && !(curStateId == AnimationCharacter.Dying));
    }

    public bool Play(AnimationCharacter stateId, float normalizeTime = 0f, bool autoReturn = true, bool normal = true) {
        // Idle always resets the speed, even when the call is rejected because Idle is already
        // playing.
        if (stateId == AnimationCharacter.Idle)
            SpeedMultiplier = 1f;
        // Replaying the current state, or asking for a state missing from any of the three sprite
        // sets, returns false and changes nothing else.
        if (StateExist(stateId) && curStateId != stateId) {
            curStateId = stateId;
            if (refCharacterSection != null && refCharacterSection.MainTexture != null)
                curRealFrameId = (CurFrameCount / 1f) * normalizeTime;
            this.autoReturn = autoReturn;
            // Dying shakes only on sheets that have a Skill state, and it clears isFading so
            // Update can start FadeOut once the last frame is reached.
            if (stateId == AnimationCharacter.Dying) {
                if (StateExist(AnimationCharacter.Skill))
                    StartCoroutine("Vibration", 3);
                isFading = false;
            } else {
                if (!playing)
                    playing = true;
                // Any other state sets isFading, which keeps FadeOut from starting until a Dying
                // play clears it again.
                isFading = true;
                StopCoroutine("Vibration");
            }
            return true;
        }
        return false;
    }
    public void Redirect(int angleId) {
        curAngleId = angleId;
        // Only ids of magnitude 1..3 flip the renderers; other ids are stored but leave the scale
        // unchanged.
        if (Mathf.Abs(curAngleId) > 0 && Mathf.Abs(curAngleId) < 4) {
            float sign = curAngleId >= 0 ? 1 : -1;
            characterRenderer.transform.localScale = new Vector3(sign * Mathf.Abs(characterRenderer.transform.localScale.x), characterRenderer.transform.localScale.y, 1);
            shadowRenderer.transform.localScale = new Vector3(sign * Mathf.Abs(characterRenderer.transform.localScale.x), characterRenderer.transform.localScale.y / 2, 1);
            // The shadow material's _HorizontalSkew is set opposite to the facing sign.
            shadowRenderer.material.SetFloat("_HorizontalSkew", -sign);
        }
    }
    public float CurrentLength {
        get {
            // Gives the length of the current state in seconds at speedOffset: 10 frames at
            // multiplier 1 last about 0.9. Dying adds 1, plus 0.85 more with a Skill state, for
            // about 2.75; the result is -1 when no texture is loaded.
            return refCharacterSection != null && refCharacterSection.MainTexture != null ?
                CurFrameCount * (1f / (speedOffset * speedMultiplier)) +
                (curStateId == AnimationCharacter.Dying ? 1f + (StateExist(AnimationCharacter.Skill) ? 0.85f : 0f) : 0f) :
                -1f;
        }
    }
    public bool IsPlaying {
        set {
            playing = value;
        }
        get {
            return playing;
        }
    }
    public float CurRealFrameId {
        set {
            // Setting the frame by hand pauses playback and clamps the value to 0..CurFrameCount.
            if (playing) playing = false;
            curRealFrameId = Mathf.Clamp(value, 0f, CurFrameCount);
        }
        get {
            return curRealFrameId;
        }
    }
    public int CurFrameId {
        get {
            // Subtracting 0.5 before rounding maps a real counter of 2.7 to frame 2; the clamp
            // keeps the final frame shown while the counter sits at CurFrameCount.
            return Mathf.Clamp(Mathf.RoundToInt(curRealFrameId - 0.5f), 0, CurFrameCount - 1);
        }
    }
    public int CurFrameCount {
        get {
            return refCharacterSection == null ? 0 : refCharacterSection.FramesCount(curStateId, spriteSetIdFromAngleId);
        }
    }
    public int CurAngleId {
        get {
            return curAngleId;
        }
    }
    public bool StateExist(AnimationCharacter stateId) {
        // A state exists only when all three sprite sets hold at least one frame for it.
        return (refCharacterSection != null && refCharacterSection.MainTexture != null) ? 
            refCharacterSection.RespectivelyIdList(stateId, 0).Count > 0
            && refCharacterSection.RespectivelyIdList(stateId, 1).Count > 0
            && refCharacterSection.RespectivelyIdList(stateId, 2).Count > 0
            : false;
    }
    IEnumerator Vibration(float duration) {
        playing = false;
        // Makes twenty jitter steps of up to ±0.015 on each axis with playback paused throughout;
        // the shadow copies the character's offset.
        for (int i = 0; i < 20; ++i) {
            Vector3 rndPos = Vector3.right * (Random.value * 0.03f - 0.015f) + Vector3.up * (Random.value * 0.03f - 0.015f);
            for (float t = 0f; t < 0.01f; t += Time.deltaTime) {
                characterRenderer.transform.localPosition = Vector3.MoveTowards(characterRenderer.transform.localPosition, rndPos, Time.deltaTime * 100);
                shadowRenderer.transform.localPosition = characterRenderer.transform.localPosition;
                yield return 0;
            }
            yield return 0;
        }
        playing = true;
    }
    bool isFading = false;
    IEnumerator FadeOut() {
        isFading = true;
        // Fades over about one second, then restores the colours and sets state None with frame -1
        // and playback off, which stops Update from assigning sprites.
        for (float t = 1f; t > 0f; t -= Time.deltaTime) {
            characterRenderer.color = new Color(1f, 1f, 1f, t);
            shadowRenderer.color = new Color(0f, 0f, 0f, 0.5f * t);
            yield return 0;
        }
        characterRenderer.color = new Color(1f, 1f, 1f, 1f);
        shadowRenderer.color = new Color(0f, 0f, 0f, 0.5f);
        curStateId = AnimationCharacter.None;
        curRealFrameId = -1;
        characterRenderer.sprite = shadowRenderer.sprite = null;
        playing = isFading = false;
    }
    void Update() {
        if (refCharacterSection != null) {
			if (refCharacterSection.MainTexture != null) {
                if (CurFrameCount > 0) {
                    if (playing) {
                        if (curRealFrameId < CurFrameCount) {
                            // The playback rate is speedOffset times the multiplier, except Idle
                            // on sheets without a Skill state, which runs at 5 frames per second.
                            curRealFrameId += Time.deltaTime * ((StateExist(AnimationCharacter.Skill) || curStateId != AnimationCharacter.Idle) ? speedOffset : 5f) * speedMultiplier;
                        } else {
                            switch (curStateId) {
                                case AnimationCharacter.Idle:
                                case AnimationCharacter.Running:
                                    // Idle and Running loop back to the first frame.
                                    curRealFrameId = 0;
                                    break;
                                case AnimationCharacter.Attack:
                                case AnimationCharacter.Skill:
                                case AnimationCharacter.Hurt:
                                    // Without autoReturn these states hold on their last frame,
                                    // because the counter stays at the frame count.
                                    if (autoReturn) {
                                    Play(AnimationCharacter.Idle);
                                }
                                    break;
                                case AnimationCharacter.Dying:
                                    // Dying holds its last frame and starts FadeOut once per Dying
                                    // play.
                                    curRealFrameId = CurFrameCount;
                                    if (!isFading) {
                                    StartCoroutine("FadeOut");
                                }
                                    break;
                                default:
                                    // Any other state parks the counter at -1, which blocks the
                                    // sprite update below.
                                    curRealFrameId = -1;
                                    break;
                            }
                        }
                    }

                    // Sprites are reassigned only when the frame changes; the shadow reuses the
                    // character sprite, and the polygon effect is refreshed or disabled on each
                    // change.
                    if (curRealFrameId >= 0 && characterRenderer.sprite != refCharacterSection.RespectivelyFrame(curStateId, spriteSetIdFromAngleId, CurFrameId)) {
                        characterRenderer.sprite = refCharacterSection.RespectivelyFrame(curStateId, spriteSetIdFromAngleId, CurFrameId);
                        shadowRenderer.sprite = characterRenderer.sprite;
                        if (spritePolygonVfx != null) {
                            if (IsEnableBkEffect) spritePolygonVfx.LoadCurrentFrameSprite(sheetPath); else spritePolygonVfx.DisableEffect();
                        }
                    }

                }
            }
        }
    }
    void Start() {

    }
    public void Attacked() {
        // Coroutines cannot start on inactive objects, so hits on hidden characters are ignored; a
        // new hit restarts the tint.
        if (gameObject.activeInHierarchy) {
            StopCoroutine("Atked");
            StartCoroutine("Atked");
        }
    }
    IEnumerator Atked() {
        // Tints toward red over 0.05 seconds, holds for 0.2 seconds, then returns to colorNormal
        // over 0.25 seconds.
        for (float t = 0f; t < 0.05f; t += Time.deltaTime) {
            characterRenderer.color = Color.Lerp(characterRenderer.color, colorAtked, t / 0.05f);
            yield return 0;
        }
        yield return new WaitForSeconds(0.2f);
        for (float t = 0f; t < 0.25f; t += Time.deltaTime) {
            characterRenderer.color = Color.Lerp(characterRenderer.color, colorNormal, t / 0.25f);
            yield return 0;
        }
    }
    public void SetSlow(bool active) {
        // Within this class, colorNormal is read only by Atked.
        colorNormal = !active ? new Color32(255, 255, 255, 255) : new Color32(81, 241, 241, 255);
    }
    public void UnloadData(List<string> path) {
        // Acts only when this controller's sheet path is in the list; the section reference itself
        // is kept.
        if (!path.Contains(sheetPath)) return;
        characterRenderer.sprite = null;
        shadowRenderer.sprite = null;
        sheetPath = string.Empty;
        if (spritePolygonVfx != null) {
            if (IsEnableBkEffect) spritePolygonVfx.LoadCurrentFrameSprite(sheetPath); else spritePolygonVfx.DisableEffect();
        }
    }
}
