using UnityEngine;

/// <summary>
/// Runs in the editor as well, so the bar follows fillAmount without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class manualSetFillAmount : MonoBehaviour {
    public float fillAmount = 0;
    UISprite spriteRenderer;

    // Use this for initialization
    void Start () {
        spriteRenderer = GetComponent<UISprite>();	
	}
	
	// Update is called once per frame
	void Update () {
	   // Copies the value only when it differs from the sprite's current fill.
	   if(spriteRenderer.fillAmount!=fillAmount)
        {
            spriteRenderer.fillAmount = fillAmount;
        }	
	}
}
