/*
 * Serializable base for clan tabs rooted at rootContainer. The first Show with a root runs
 * OnRunFirstTime once and then activates the root; Hide deactivates it. isVisible uses
 * activeInHierarchy, so a tab under an inactive parent counts as hidden. isInited only reports
 * whether controller has been set.
 */
using UnityEngine;

[System.Serializable]
public class PopupClan_BaseTab
{
	public Transform rootContainer;
	protected PopupClanController controller;

	public bool isVisible { get { return rootContainer != null && rootContainer.gameObject.activeInHierarchy; } }
	public bool isInited { get { return controller != null; } }

	/// <summary>
	/// A first-show flag, separate from isInited, which depends only on controller.
	/// </summary>
	bool isInitialized;
	public virtual void Show()
	{
		// Without a root, Show does nothing, not even the first-run hook.
		if(rootContainer)
		{
			if(!isInitialized){
				isInitialized = true;
				OnRunFirstTime();
			}
			if(!rootContainer.gameObject.activeInHierarchy)
				rootContainer.gameObject.SetActive(true);
		}
	}
	public virtual void Hide()
	{
		if(rootContainer) rootContainer.gameObject.SetActive(false);
	}
	public virtual void OnRunFirstTime(){}

	/// <summary>
	/// Sets the text of every direct child that has a UILabel; the parent's own label and deeper
	/// descendants are left untouched.
	/// </summary>
	protected void SetChildText(Transform parent, string text)
	{
		for(int i = 0; i < parent.childCount; i++)
		{
			UILabel label = parent.GetChild(i).GetComponent<UILabel>();
			if(label != null)
			{
				label.text = text;
			}
		}
	}

	protected enum TweenerAction
	{
		Reset,
		PlayForward,
		PlayReverse
	}
}
