/*
 * Debug overlay that draws two top-left buttons which load build scenes 2 and 3 asynchronously.
 */
using UnityEngine;

public class ToolGarbeLia : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 80, 50), "tool map"))
        {
            Application.LoadLevelAsync(2);
        }

        if (GUI.Button(new Rect(0, 51, 80, 50), "tool skill"))
        {
            Application.LoadLevelAsync(3);
        }
    }
}
