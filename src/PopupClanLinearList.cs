/*
 * A horizontal pager of sprites. Awake builds one UISprite per name in spriteItemName under a
 * container inside the scroll panel. curItemId selects the page, and Update eases the container
 * each frame toward the left by the panel width times curItemId. setCurrent keeps the "n/total"
 * label and the follower sprite in step with the index.
 */
using UnityEngine;

public class PopupClanLinearList : MonoBehaviour
{
	public UILabel labelTitle;
	public UILabel labelCurrent;
	public UIButton buttonPrev;
	public UIButton buttonNext;
	public UIPanel scrollView;
	public UIAtlas itemsAtlas;
	public string[] spriteItemName;
	public UISprite followerSprite;

	int curItemId;
	int itemCount;

	public Transform contentParent;
	bool inited;

	void Awake()
	{
		// A container is created only when none is assigned in the inspector.
		if(contentParent == null)
		{
			contentParent = new GameObject("Container").transform;
			contentParent.parent = scrollView.transform;
			contentParent.localScale = Vector3.one;
			contentParent.localPosition = Vector2.zero;
		}
		for(int i = 0; i < spriteItemName.Length; i++)
		{
			GameObject go = new GameObject(
				"Item_" + i.ToString("D2"),
				typeof(UISprite)
				);
			go.GetComponent<UISprite>().atlas = itemsAtlas;
			go.GetComponent<UISprite>().spriteName = spriteItemName[i];
			go.GetComponent<UISprite>().MakePixelPerfect();
			go.transform.parent = contentParent;
			go.transform.localScale = Vector3.one;
			// Item i sits at its own sprite width times i; for example, with 200-wide sprites the
			// third item is at x = 400.
			go.transform.localPosition = Vector3.right * go.GetComponent<UISprite>().localSize.x * i;
		}

		// With no sprite names, the count falls back to children already placed under
		// contentParent.
		itemCount = spriteItemName.Length > 0 ? spriteItemName.Length : contentParent.childCount;

		setCurrent();

		inited = true;
	}

	public int itemIndex {
		get {
			return curItemId;
		}
	}

	public void SetIndex (int index, bool smoothing = true)
	{
		// SetIndex can be called before Unity runs Awake, so the setup is run here when the inited
		// flag is still false.
		if(!inited) Awake();

		// The index is clamped rather than wrapped; with 5 items, 9 becomes 4 and -2 becomes 0.
		// When smoothing is false, the container snaps to the page at once instead of easing.
		curItemId = Mathf.Clamp(index, 0, itemCount - 1);
		setCurrent();

		if(!smoothing){
			contentParent.localPosition = Vector3.left * scrollView.width * curItemId;
		}
	}

	void Update()
	{
		// Each frame moves 8 × deltaTime of the remaining distance; at 60 fps that is about 13%.
		contentParent.localPosition = Vector3.Lerp(contentParent.localPosition, Vector3.left * scrollView.width * curItemId, 8f * Time.deltaTime);
	}

	void setCurrent()
	{
		if(labelCurrent != null)
		{
			// The total shown is the number of sprite names, not itemCount; index 0 of four names
			// reads "1/4".
			labelCurrent.text = (curItemId + 1).ToString() + "/" + spriteItemName.Length.ToString();
		}
		if(followerSprite != null && curItemId >= 0 && curItemId < spriteItemName.Length)
		{
			followerSprite.spriteName = spriteItemName[curItemId];
		}
	}

	public void Previous()
	{
		// Previous and Next wrap around the ends: Previous from 0 goes to the last item, and Next
		// from the last goes to 0.
		curItemId = curItemId <= 0 ? itemCount - 1 : curItemId - 1;
		setCurrent();
	}

	public void Next ()
	{
		curItemId = curItemId >= itemCount - 1 ? 0 : curItemId + 1;
		setCurrent();
	}

}
