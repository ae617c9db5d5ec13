// Stand-in for NGUI's UIRoot and UICamera: the UI's reference height, and the world position of the
// last touch (set by whoever plays the touch).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
    public static Vector3 lastWorldPosition;
}
