using UnityEngine;

/// <summary>
/// Holds no state or behaviour; both callbacks are empty.
/// </summary>
public class EventMenuController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
