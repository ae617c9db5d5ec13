using UnityEngine;

/// <summary>
/// Puts icons on widgets by name: a sprite name on the object's UISprite, or a texture from
/// Resources on its UITexture.
/// </summary>
public static class AtlasManager
{
    /// <summary>
    /// False when there is no UISprite, no name, or the sprite's atlas lists its sprites and the
    /// name is not among them; the sprite is then left as it was. makePixelPerfect snaps the
    /// widget after the change.
    /// </summary>
    public static bool LoadSprite(GameObject go, string spriteName, bool makePixelPerfect = false)
    {
        if (go == null || string.IsNullOrEmpty(spriteName))
        {
            return false;
        }
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite == null)
        {
            return false;
        }
        if (sprite.atlas != null && sprite.atlas.spriteList != null && sprite.atlas.spriteList.Count > 0
            && !sprite.atlas.spriteList.Exists(x => x != null && x.name == spriteName))
        {
            return false;
        }
        sprite.spriteName = spriteName;
        if (makePixelPerfect)
        {
            sprite.MakePixelPerfect();
        }
        return true;
    }

    /// <summary>
    /// Sets the object's UITexture to the texture at the Resources path.
    /// </summary>
    public static void LoadResourcesTexture(GameObject go, string path, bool makePixelPerfect = false)
    {
        if (go == null || string.IsNullOrEmpty(path))
        {
            return;
        }
        UITexture texture = go.GetComponent<UITexture>();
        if (texture == null)
        {
            return;
        }
        texture.mainTexture = Resources.Load<Texture2D>(path);
        if (makePixelPerfect)
        {
            texture.MakePixelPerfect();
        }
    }
}
