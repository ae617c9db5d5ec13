// Stand-in for NGUI's sprite widgets (UIBasicSprite, UISprite, UITexture, UI2DSprite), atlases
// (UIAtlas, UISpriteData) and UISpriteAnimation: names, images and settings held as values.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Tiled }

    public enum Flip { Nothing, Horizontally }

    [SerializeField] Type mType = Type.Simple;
    [SerializeField] Flip mFlip = Flip.Nothing;
    [SerializeField] float mFillAmount = 1f;

    public Type type { get { return mType; } set { mType = value; } }

    public Flip flip { get { return mFlip; } set { mFlip = value; } }

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = value; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = "";
    [SerializeField] UIAtlas mAtlas;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;

    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

/// <summary>An atlas is an asset (shared, not copied with the objects that use it), holding the
/// list of its sprites.</summary>
public class UIAtlas : UnityEngine.Object
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }
}

[Serializable]
public class UISpriteData
{
    public string name = "";
}

/// <summary>Plays a sprite's frames; with no art here only the play state and frame are held.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] bool mActive = true;
    [SerializeField] int mIndex;

    public void Play() { mActive = true; }

    public void ResetToBeginning() { mIndex = 0; }
}
