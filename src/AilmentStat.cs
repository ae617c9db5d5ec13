using UnityEngine;

/// <summary>
/// Empty component with no start or per-frame logic.
/// </summary>
public class AilmentStat : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
