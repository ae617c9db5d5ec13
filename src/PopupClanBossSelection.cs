/*
 * A three-slot carousel for choosing a clan boss. LoadDataByIdList caches boss names and thumbnail
 * sprites, then Reset puts the avatars back at the home positions taken in Awake, with slot 1 in
 * the centre. Next and prev clicks rotate the socketPos targets and move curId. Update glides each
 * avatar toward its target, and refreshAvatarsProp redoes draw depths and tweens. setActive
 * switches between a selectable look with buttons and a dimmed look with no controls.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupClanBossSelection : MonoBehaviour {

    public UIButton nextBtn;
    public UIButton prevBtn;

    public Transform[] avatars = new Transform[3];
    public UILabel nickName;

    private bool activated = false;
    private int curId = 1;
    private Vector3[] socketPos = new Vector3[3];
    private Vector3[] fixedPos = new Vector3[3];
    private string[] tempBossName = new string[3];

    public static string thumbNameByCode(string code)
    {
        // Uses the digits after the last underscore, so "x_07" gives "boss_thumb7"; int.Parse
        // throws when that suffix is not an integer.
        int thumb = int.Parse(code.Substring(code.LastIndexOf("_")+1));
        return "boss_thumb"+thumb;
    }

    public void LoadDataByIdList(List<string> bossIdList)
    {
        // Each id fills the slot at the same index, so more ids than avatars would run past the
        // arrays.
        for (int i = 0; i < bossIdList.Count; i++)
        {
            CharacterScript boss = GameManager.gameData.GetMobById(bossIdList[i]);
            if (boss != null)
            {
                tempBossName[i] = boss.name;
                avatars[i].GetComponent<UISprite>().spriteName = thumbNameByCode(boss.characterData.code);
            }
            else
            {
                // An unknown id clears both the thumbnail and the cached name.
                avatars[i].GetComponent<UISprite>().spriteName = tempBossName[i] = string.Empty;
            }
        }
        Reset();
    }

    void Awake()
    {
        for (int i = 0; i < avatars.Length; i++)
        {
            // fixedPos keeps the home positions for Reset, while socketPos holds the targets that
            // clicks rotate.
            fixedPos[i] = socketPos[i] = avatars[i].localPosition;
        }
        EventDelegate.Set(nextBtn.onClick, onNextBtnClick);
        EventDelegate.Set(prevBtn.onClick, onPrevBtnClick);
    }

    public int currentIndex { get{ return curId; } }
    public bool isActive { get { return activated; } }

    public void Reset()
    {
        // A zero first entry means Awake has not captured positions yet, so they are captured here
        // instead.
        if (fixedPos[0].Equals(Vector3.zero)){
            for (int i = 0; i < avatars.Length; i++)
            {
                fixedPos[i] = socketPos[i] = avatars[i].localPosition;
            }
        }
        
        curId = 1;
        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i].localPosition = socketPos[i] = fixedPos[i];
            // The centre slot is full size and the side slots are 0.8 scale.
            avatars[i].localScale = i==curId ? Vector3.one : Vector3.one*0.8f;
            avatars[i].GetComponent<UISprite>().depth = i == curId ? 24 : 22;
        }
        nickName.text = tempBossName[curId];
    }

    public void Show(bool active)
    {
        Reset();
        setActive(active);
        gameObject.SetActive(true);
        
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

	public void setActive(bool active)
    {
        activated = active;
        if (activated)
        {
            for (int i = 0; i < avatars.Length; i++)
            {
                // The selected avatar is drawn white and the others near-black.
                avatars[i].GetComponent<UISprite>().color = (i == curId) ? new Color(1, 1, 1, 1) : new Color(0.117f, 0.117f, 0.117f, 1);
            }
        }
        else
        {
            for (int i = 0; i < avatars.Length; i++)
            {
                avatars[i].GetComponent<UISprite>().color = (i == curId) ? new Color(0, 0, 0, 1) : new Color(0, 0, 0, 0.715f);
                avatars[i].GetComponent<UISprite>().depth = i == curId ? 24 : 22;
            }
        }
        
        nextBtn.gameObject.SetActive(active);
        prevBtn.gameObject.SetActive(active);
        nickName.transform.Find("Bg").gameObject.SetActive(active);
        nickName.enabled = active;   
    }

 
	/// <summary>
	/// Each frame covers 5.5*deltaTime of the remaining distance, about 9% at 60 fps, which gives
	/// an easing slide.
	/// </summary>
	void Update () {
        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i].localPosition = Vector3.Lerp(avatars[i].localPosition, socketPos[i], 5.5f*Time.deltaTime);
        }
	}

    void onNextBtnClick()
    {
        // Decrements with wrap (0 becomes 2), and each avatar takes its right neighbour's target,
        // so the new curId avatar moves into the centre.
        curId = curId <= 0 ? avatars.Length - 1 : curId - 1;
        Vector3 firstPos = socketPos[0];
        for (int i = 0; i < socketPos.Length-1; i++)
        {
            socketPos[i] = socketPos[i + 1];
        }
        socketPos[socketPos.Length-1] = firstPos;

        
        refreshAvatarsProp(true);
    }

    void onPrevBtnClick()
    {
        // The mirror of next: increments with wrap (2 becomes 0) and shifts targets right.
        curId = curId >= avatars.Length - 1 ? 0 : curId + 1;
        Vector3 lastPos = socketPos[socketPos.Length-1];
        for (int i = socketPos.Length-1; i > 0; i--)
        {
            socketPos[i] = socketPos[i-1];
        }
        socketPos[0] = lastPos;

        
        refreshAvatarsProp(false);
    }

    void refreshAvatarsProp(bool ascendingOrder)
    {
        for (int i = 0; i < avatars.Length; i++)
        {
            UISprite sprite = avatars[i].GetComponent<UISprite>();
            if (i !=curId)
            {
                // World x is read before the avatars move, and the direction flag decides which
                // side draws on top during the swap.
                if (ascendingOrder) sprite.depth = avatars[i].position.x > 0 ? 22 : 23;
                else sprite.depth = avatars[i].position.x < 0 ? 22 : 23;

                // Reversed tweens dim and shrink the avatars that are no longer selected.
                avatars[i].GetComponent<TweenColor>().PlayReverse();
                avatars[i].GetComponent<TweenScale>().PlayReverse();
            }
            else
            {
                sprite.depth = 24;    
                avatars[i].GetComponent<TweenColor>().PlayForward();
                avatars[i].GetComponent<TweenScale>().PlayForward();
            }
        }

        // Restarting the fade from the start makes each new name fade in again.
        nickName.GetComponent<TweenAlpha>().ResetToBeginning();
        nickName.GetComponent<TweenAlpha>().PlayForward();
        nickName.text = tempBossName[curId];
    } 
}
