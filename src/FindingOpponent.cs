/*
 * Scrolls the attached UIScrollView by delta whenever Fake is called; Update does nothing.
 */
using UnityEngine;

public class FindingOpponent : MonoBehaviour
{
    public float delta = 10f;
    public float factor = 1f;
    
    void Fake()
    {
        gameObject.GetComponent<UIScrollView>().Scroll(delta);
	}

    void Update()
    {
    }
}
