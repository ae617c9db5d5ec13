using UnityEngine;

[ExecuteInEditMode]
public class SetAlphaBlurPvp : MonoBehaviour
{

    UIWidget sprite;
    public float alpha;
    // Use this for initialization
    void Start () {
        sprite = this.GetComponent<UIWidget>();
    }
	
	// Update is called once per frame
	void Update () {
        // Copy only when different, so unchanged frames leave the widget untouched.
        if (sprite.alpha != alpha)
        {
            sprite.alpha = alpha;
        }
	}
}
