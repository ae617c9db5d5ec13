/*
 * Keeps one live instance in a static field and passes notification values to NotificationAlert
 * components found under the groupNotif transforms. The alert list and the two eleven-slot flag
 * lists are filled lazily. Reading characterNotify or followerNotify while its backing list is
 * empty calls InitNotify, which also gathers the alerts if none are listed yet. The two HUD
 * properties report whether any slot in their list is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationController : MonoBehaviour
{
	public static NotificationController staticScript;
	public List<Transform> groupNotif;

	public List<NotificationAlert> listNotiAlert = new List<NotificationAlert>();
	public List<bool> characterNotify
	{
		get
		{
			if(MzUtilities.IsNullOrEmpty(_characterNotify))
				InitNotify();
			
			return _characterNotify;
		}
		set{ _characterNotify = value;}
	}
	public bool needNotifyCharacterHud{
		get{
			for (int i = 0; i < characterNotify.Count; i++) {
				if(characterNotify[i])
					return true;
			}
			return false;
		}
	}
	public List<bool> _characterNotify = new List<bool>();

	public List<bool> followerNotify
	{
		get{
			if(MzUtilities.IsNullOrEmpty(_followerNotify))
				InitNotify();
			return _followerNotify;
		}
		set{ _followerNotify = value;}
	}
	public bool needNotifyFollowerHud{
		get{
			for (int i = 0; i < followerNotify.Count; i++) {
				if(followerNotify[i])
					return true;
			}
			return false;
		}
	}
	public List<bool> _followerNotify = new List<bool>();

	void Awake()
	{
		staticScript = this;
	}

	/// <summary>
	/// Every listed alert whose Type equals key receives value, so several alerts can share one
	/// type; with no match nothing happens.
	/// </summary>
	public void SetNotif(VLNotificationType key, int value)
	{
		List<NotificationAlert> listParam = new List<NotificationAlert> ();
		for (int i = 0; i < listNotiAlert.Count; i++) {
			if (listNotiAlert [i].Type == key) {
				listParam.Add (listNotiAlert [i]);
			}
		}
			
		for (int i = 0; i < listParam.Count; i++) {
			listParam [i].SetNotif (value);
		}
	}

	public void InitNotify()
	{
		_characterNotify = new List<bool> ();
		for (int i = 0; i < 11; i++){
			_characterNotify.Add (false);
		}
		for (int i = 0; i < 11; i++) {
			_followerNotify.Add (false);
		}
		if(listNotiAlert.Count == 0)
			ReloadAllNoti ();
	}

	void ReloadAllNoti()
	{
		listNotiAlert.Clear ();
		for (int i = 0; i < groupNotif.Count; i++) {
			CheckGroup (groupNotif [i]);
		}
	}

	/// <summary>
	/// Walks the hierarchy depth-first, adding the transform's own alert before its children's, so
	/// nested alerts at any depth end up in listNotiAlert.
	/// </summary>
	void CheckGroup(Transform tranchil)
	{
		if (tranchil.GetComponent<NotificationAlert>() != null) {
			listNotiAlert.Add (tranchil.GetComponent<NotificationAlert>());
		}
		foreach (Transform item in tranchil) {
			CheckGroup (item);
		}
	}
}
