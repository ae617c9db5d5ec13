using UnityEngine;

/// <summary>
/// Background effect on a character's sprite renderer: it takes the shape of the frame that the
/// renderer shows, and is cleared when the effect is turned off.
/// </summary>
public class MzSpritePolygonCollider2D : MonoBehaviour
{
    /// <summary>The frame whose outline the effect is drawn from, and the sheet it came from.</summary>
    public Sprite currentFrame;
    public string currentSheet;

    public void LoadCurrentFrameSprite(string sheetPath)
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        currentSheet = sheetPath;
        currentFrame = spriteRenderer == null ? null : spriteRenderer.sprite;
        enabled = currentFrame != null;
    }

    public void DisableEffect()
    {
        currentFrame = null;
        currentSheet = string.Empty;
        enabled = false;
    }
}
