/*
 * Chooses one of four pointing animations, ClickMe1 to ClickMe4, from the quadrant of the marker's
 * local position. The chosen animation is rewound and played at normal speed.
 */
using UnityEngine;

public class TutorialClickMe : MonoBehaviour
{
    public void ShowPoint()
    {
        // The checks are separate ifs, so a point on an axis matches more than one. For example, x
        // 10, y 5 plays ClickMe2 alone, and x -10, y -5 plays ClickMe4.
        if (transform.localPosition.x >= 0 && transform.localPosition.y >= 0)
        {
            PlayAnimation(2);
        }
        if (transform.localPosition.x <= 0 && transform.localPosition.y >= 0)
        {
            PlayAnimation(1);
        }
        if (transform.localPosition.x >= 0 && transform.localPosition.y <= 0)
        {
            PlayAnimation(3);
        }
        if (transform.localPosition.x <= 0 && transform.localPosition.y <= 0)
        {
            PlayAnimation(4);
        }
    }

    private void PlayAnimation(int i)
    {
        this.GetComponent<Animation>()["ClickMe" + i].time = 0;
        this.GetComponent<Animation>()["ClickMe" + i].speed = 1f;
        this.GetComponent<Animation>().Play("ClickMe" + i);
    }
}
