/*
 * Shows an exchange event as a tree of reward nodes bought with event points. Each EnableMenu
 * fetches the event; the first reply builds and places node objects in GenerateTree, and later
 * replies only reload them through ShowEvent. Clicking an affordable node confirms, posts its id,
 * and on success marks it claimed, updates points and inventory, and redraws. Lookups such as
 * tree[parent-1] assume nodes numbered 1 to N, so after sorting node n sits at index n-1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MatDoMenuController : MzMenuController
{
	public GameObject EventScroll;
	public GameObject ItemPrefab;
	public GameObject LblDiamond;

	private List<GameObject> listEventObj = new List<GameObject>();
	private bool isInit = false;
	private MatDoEventData eventData;
	private int maxGen = 2;
	private float widthScroll = 180f;
	private int width = 70;
	private int distancePerCol = 120;
	private int _selectedNode;

	/// <summary>
	/// Vertical offset of a split pair from its parent: 120 under a generation-0 parent, 60
	/// otherwise.
	/// </summary>
	private int distanceOfGen(int gen)
	{
		if (gen == 0)
		{
			return 120;
		}
		return 60;
	}

	/// <summary>
	/// Link height passed to SetLink: 160 for generation 0, 70 beyond it.
	/// </summary>
	private int widthLink(int gen)
	{
		if (gen == 0)
		{
			return 160;
		}
		return 70;
	}

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);

		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlMatDo, GetEventMatDoSuccess));

		LblDiamond.GetComponent<UILabel>().text = GameText.MD_CurrentMatDo + ": ";
	}

	/// <summary>
	/// Reloads the existing objects by index. A node can be claimed only once its parent is
	/// rewarded, and the root always can; Same keeps the links built in GenerateTree.
	/// </summary>
	private void ShowEvent()
	{
		for (int i = 0; i < eventData.tree.Count; i ++)
		{
			bool blur = true;

			if (i > 0)
			{
				blur = eventData.tree[eventData.tree[i].parent - 1].isReward;
			}

			listEventObj[i].GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[i], NodeChildType.Same);
			listEventObj[i].GetComponent<MatDoExchangeObject>().SetBlur(blur);
		}

		LblDiamond.GetComponent<UILabel>().text = string.Format("{0}: {1}[-]", GameText.MD_CurrentMatDo, (eventData.point <= 0 ? "[ff0000]" : "[00ff00]") + eventData.point);
	}

	/// <summary>
	/// Sorting by node puts node n at index n-1, which GenerateTree and ShowEvent rely on.
	/// </summary>
	private void GetEventMatDoSuccess(string result)
	{
		eventData = MzConverter.JsonToObject<MatDoEventData>(result);
		System.Comparison<MatDoEventItem> comparison = new System.Comparison<MatDoEventItem>(CompareEventNode);
		eventData.tree.Sort(comparison);
		eventData.ScanTreeItem();
		LblDiamond.GetComponent<UILabel>().text = string.Format("{0}: {1}[-]", GameText.MD_CurrentMatDo, (eventData.point <= 0 ? "[ff0000]" : "[00ff00]") + eventData.point);
		if (!isInit)
		{
			GenerateTree();
		}
		else
		{
			ShowEvent();
		}
		isInit = true;
	}

	public static int CompareEventNode(MatDoEventItem item1, MatDoEventItem item2)
	{
		return item1.node.CompareTo(item2.node);
	}

	public override void DisableMenu ()
	{
		base.DisableMenu ();
	}

	/// <summary>
	/// Places nodes left to right, 120 units per column. Two consecutive items with the same parent
	/// form a pair one generation deeper, bottom then top. Any other child keeps its parent's
	/// generation and height.
	/// </summary>
	private void GenerateTree()
	{
		listEventObj = new List<GameObject>();

		//Khởi tạo Node gốc
		GameObject node0 = GameObject.Instantiate(ItemPrefab) as GameObject;
		node0.GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[0], NodeChildType.Single);
		node0.transform.parent = EventScroll.transform.Find("Grid");
		node0.transform.localScale = new Vector3(1, 1, 1);
		node0.transform.localPosition = new Vector3(0, 0, 0);
		node0.GetComponent<MatDoExchangeObject>().SetBlur(true);
		eventData.tree[0].generation = 0;
		listEventObj.Add(node0);

		for (int i = 1; i < eventData.tree.Count; i ++)
		{
			// Reads the parent's object and generation by index, so a parent must come before its
			// children in node order.
			Vector3 oldPos = listEventObj[eventData.tree[i].parent - 1].transform.localPosition;
			int oldGen = eventData.tree[eventData.tree[i].parent - 1].generation;
			bool blur = eventData.tree[eventData.tree[i].parent - 1].isReward;

			if (i < eventData.tree.Count - 1)
			{
				if (eventData.tree[i].parent == eventData.tree[i + 1].parent)
				{
					//bot
					eventData.tree[i].generation = oldGen + 1;

					GameObject nodeDU = GameObject.Instantiate(ItemPrefab) as GameObject;
					nodeDU.GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[i], NodeChildType.Bot);
					nodeDU.transform.parent = EventScroll.transform.Find("Grid");
					nodeDU.transform.localScale = new Vector3(1, 1, 1);
					
					nodeDU.transform.localPosition = new Vector3(oldPos.x + distancePerCol, oldPos.y - distanceOfGen(oldGen), oldPos.z);
					nodeDU.GetComponent<MatDoExchangeObject>().SetLink(widthLink(oldGen));

					nodeDU.GetComponent<MatDoExchangeObject>().SetBlur(blur);
					listEventObj.Add(nodeDU);

					i ++;
					eventData.tree[i].generation = oldGen + 1;
					GameObject nodeTrenDau = GameObject.Instantiate(ItemPrefab) as GameObject;
					nodeTrenDau.GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[i], NodeChildType.Top);
					nodeTrenDau.transform.parent = EventScroll.transform.Find("Grid");
					nodeTrenDau.transform.localScale = new Vector3(1, 1, 1);
					
					nodeTrenDau.transform.localPosition = new Vector3(oldPos.x + distancePerCol, oldPos.y + distanceOfGen(oldGen), oldPos.z);
					nodeTrenDau.GetComponent<MatDoExchangeObject>().SetLink(widthLink(oldGen));

					nodeTrenDau.GetComponent<MatDoExchangeObject>().SetBlur(blur);
					listEventObj.Add(nodeTrenDau);
				}
				else
				{
					eventData.tree[i].generation = oldGen;
					GameObject nodePhai = GameObject.Instantiate(ItemPrefab) as GameObject;
					nodePhai.GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[i], NodeChildType.Single);
					nodePhai.transform.parent = EventScroll.transform.Find("Grid");
					nodePhai.transform.localScale = new Vector3(1, 1, 1);
					
					nodePhai.transform.localPosition = new Vector3(oldPos.x + distancePerCol, oldPos.y, oldPos.z);
					// A single child takes the link height of the next generation, so one under
					// the root gets 70.
					nodePhai.GetComponent<MatDoExchangeObject>().SetLink(widthLink(oldGen+1));
					nodePhai.GetComponent<MatDoExchangeObject>().SetBlur(blur);
					listEventObj.Add(nodePhai);
				}
			}
			else
			{
				eventData.tree[i].generation = oldGen;
				GameObject nodePhai = GameObject.Instantiate(ItemPrefab) as GameObject;
				nodePhai.GetComponent<MatDoExchangeObject>().LoadItem(eventData.tree[i], NodeChildType.Single);
				nodePhai.transform.parent = EventScroll.transform.Find("Grid");
				nodePhai.transform.localScale = new Vector3(1, 1, 1);
				
				nodePhai.transform.localPosition = new Vector3(oldPos.x + distancePerCol, oldPos.y, oldPos.z);
				nodePhai.GetComponent<MatDoExchangeObject>().SetLink(widthLink(oldGen+1));
				nodePhai.GetComponent<MatDoExchangeObject>().SetBlur(blur);
				listEventObj.Add(nodePhai);
			}

			// Tracks the rightmost x. The scroll widget is then sized to it plus 120, at least
			// 300, because widthScroll starts at 180.
			if (widthScroll < listEventObj[i].transform.localPosition.x)
			{
				widthScroll = listEventObj[i].transform.localPosition.x;
			}
		}

		EventScroll.transform.Find("Grid/Widget").GetComponent<UIWidget>().width = (int)widthScroll + 120;
		EventScroll.transform.Find("Grid/Widget").GetComponent<UIWidget>().ResizeCollider();
		EventScroll.GetComponent<UIScrollView>().ResetPosition();
	}

	/// <summary>
	/// Nothing happens when the points are below the node's cost.
	/// </summary>
	public void OnClickExchangeItem(GameObject obj)
	{
		int point = obj.GetComponent<MatDoExchangeObject>().exchangePoint;
		if (eventData.point >= point)
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MD_ConfirmExchange, point), delegate() { TryExchangeMatDo(obj.GetComponent<MatDoExchangeObject>().itemNode); });
		}
	}

	private void TryExchangeMatDo(int node)
	{
		_selectedNode = node;
		// Node n is read at index n-1; _selectedNode carries it to ExchangeSuccess.
		string id = eventData.tree[_selectedNode - 1].id;
		JSONObject obj = new JSONObject();
		obj.AddField("id", id);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMatDoExchange, obj.ToString(),ExchangeSuccess));
	}

	/// <summary>
	/// Marks the node rewarded and records it in node_pass, then takes the remaining points from
	/// the reply. The points are copied to the matching inventory item, which is removed at zero or
	/// below, before ShowEvent unlocks the node's children.
	/// </summary>
	private void ExchangeSuccess(string result)
	{
		RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(reward);
		PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);

		if (eventData.node_pass == null)
		{
			eventData.node_pass = new List<int>();
		}

		eventData.node_pass.Add(_selectedNode);
		eventData.tree.Find(x => x.node == _selectedNode).isReward = true;
		_selectedNode = 0;
		eventData.point = reward.point_change.remain;

		ItemScript item = GameManager.playerUser.GetItemByParentId(eventData.material_id);
		if (item != null)
		{
			if (eventData.point > 0)
			{
				item.quantity = eventData.point;
			}
			else 
			{
				GameManager.playerUser.RemoveItem(item);
			}
		}

		ShowEvent();
	}
}

/// <summary>
/// One tree node from the event reply; node is 1-based, parent 0 marks the root, and GenerateTree
/// fills generation.
/// </summary>
public class MatDoEventItem
{
	//Common mat_do data
	public string id;
	public int node;
	public int parent;
	public int point;
	//Queue mat_do data
	public bool isReward;

	public bool hasChild;
	//can be declare at runtime
	public int generation;
	public ItemScript item;
}
