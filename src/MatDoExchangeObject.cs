/*
 * Renders one node of the exchange tree: its item, either its point cost or a claimed label, the
 * links toward its parent, and a grey or normal tint for whether it can be claimed. Rewarded nodes
 * get a disabled button.
 */
using UnityEngine;

public class MatDoExchangeObject : MonoBehaviour {

	public GameObject ItemObject;

	public GameObject LblPoint;
	public GameObject LblClaimed;

	public GameObject LinkBot;
	public GameObject LinkTop;
	public GameObject LinkLeft;
	public GameObject LinkRight;

	public int itemNode;
	public int exchangePoint;
	private Color32 disableColor = new Color32(150,150,150,255);

	public bool canClaim = true;

	public void LoadItem(MatDoEventItem item, NodeChildType type)
	{
		gameObject.SetActive(true);
		itemNode = item.node;
		exchangePoint = item.point;
		ItemObject.GetComponent<ItemObjectScript>().LoadItem(item.item, true, string.Empty);
		if (item.isReward)
		{
			LblClaimed.SetActive(true);
			LblPoint.SetActive(false);
		}
		else
		{
			LblClaimed.SetActive(false);
			LblPoint.SetActive(true);
			LblPoint.GetComponent<UILabel>().text = item.point.ToString();
		}
		GetComponent<UIButton>().isEnabled = !item.isReward;

		LinkRight.SetActive(item.hasChild);

		// A root node, with parent 0, hides all three incoming links. Same leaves them as the last
		// load set them, so a refresh keeps the layout.
		if (item.parent == 0)
		{
			LinkLeft.SetActive(false);
			LinkBot.SetActive(false);
			LinkTop.SetActive(false);
			return;
		}

		if (type == NodeChildType.Same)
		{
			return;
		}
		
		LinkLeft.SetActive(type == NodeChildType.Single);
		LinkBot.SetActive(type == NodeChildType.Bot);
		LinkTop.SetActive(type == NodeChildType.Top);
	}

	public void SetLink(int height)
	{
		LinkBot.GetComponent<UISprite>().height = height;
		LinkTop.GetComponent<UISprite>().height = height;
	}

	/// <summary>
	/// Tints every child widget grey when inactive, including inactive children.
	/// </summary>
	public void SetBlur(bool active)
	{
		canClaim = active;
		GetComponent<UIButton>().enabled = active;
		UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget widget in widgets)
		{
			if (!active)
			{
				widget.color = disableColor;
			}
			else
			{
				widget.color = new Color32(255, 255, 255, 255);
			}
		}
	}
}
