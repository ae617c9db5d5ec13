// Stand-in for NGUI's NGUITools: adding a prefab's copy under a parent, destroying, activation, and
// the camera of a layer.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Copies the prefab under the parent, keeping its local position, scale and layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (parent == null) return Object.Instantiate(prefab);
        return Object.Instantiate(prefab, parent.transform);
    }

    /// <summary>Detaches the object from its parent at once, and destroys it at the frame's end.</summary>
    public static void Destroy(GameObject go)
    {
        if (go == null) return;
        go.transform.SetParent(null);
        Object.Destroy(go);
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>An active camera on that layer, else the first active camera, else null.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        Camera[] cameras = Object.FindObjectsOfType<Camera>();
        foreach (Camera c in cameras)
            if (c.gameObject.layer == layer) return c;
        return cameras.Length > 0 ? cameras[0] : null;
    }

    public static void MakePixelPerfect(Transform t)
    {
        foreach (UIWidget w in t.GetComponents<UIWidget>()) w.MakePixelPerfect();
    }

    /// <summary>There is no sound output here.</summary>
    public static void PlaySound(AudioClip clip) { }
}
