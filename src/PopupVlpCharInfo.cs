/*
 * Holds a character entry's name, code and thumbnail sprite.
 */
using UnityEngine;

public class PopupVlpCharInfo {
	public string name;
	public string code;
	public Sprite thumb;
}
