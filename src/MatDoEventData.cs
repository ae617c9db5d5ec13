/*
 * Holds one event's node tree; ScanTreeItem marks each node rewarded when its node appears in
 * node_pass, and flags its parent as having a child.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatDoEventData
{
	public string material_id;
	public int maxGeneration;
	public int point;
	public List<MatDoEventItem> tree;
	public List<int> node_pass;

	public MatDoEventData() {
	}

	public void ScanTreeItem() {
		for (int i = 0; i < tree.Count; i++) {
			if (!MzUtilities.IsNullOrEmpty(node_pass)){
				tree[i].isReward = node_pass.Exists(x => x == tree[i].node);
			}
			if (tree[i].parent > 0) {
				// parent is 1-based, so parent 3 flags tree[2]; a parent of 0 or less marks a root
				// and flags nothing.
				tree[tree[i].parent - 1].hasChild = true;
			}
		}
	}
}
