/*
 * Join-timeout state that OpenConnection arms and Update counts down.
 */
using BestHTTP;
using BestHTTP.WebSocket;
using UnityEngine;

public partial class PopupBossFightingController
{
	bool tryJoinBoss;
	float _countdownJoinBoss = 0;
	
	float timeoutJoinBoss = 5;

	private bool isInit = false;
}
