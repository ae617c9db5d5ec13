/*
 * Pairs an effect name with the transform it should appear on.
 */
using UnityEngine;

public class BattleAddEffect {
	public string name {set; get;}
	public Transform target {set;get;}
}
