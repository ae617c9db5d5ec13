using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Star rating: shows the first stars of ListStar and hides the rest.
/// </summary>
public class StarsDetail : MonoBehaviour
{
    public List<GameObject> ListStar;

    public void ShowStars(int count)
    {
        for (int i = 0; i < ListStar.Count; i++)
        {
            if (ListStar[i] != null)
            {
                ListStar[i].SetActive(i < count);
            }
        }
        // Re-centres the shown stars when they sit in a grid.
        UIGrid grid = GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }
}
