// Stand-in for NGUI's UIButtonColor and UIButton: the onClick list, the enabled state and the state
// sprite names; Press() is a tap on the button.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    [SerializeField] Color mDefaultColor = Color.white;

    public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool mIsEnabled = true;
    [SerializeField] string mNormalSprite;
    [SerializeField] string mPressedSprite;
    [SerializeField] string mHoverSprite;
    [SerializeField] string mDisabledSprite;

    /// <summary>False when the button was turned off, or when its component is disabled.</summary>
    public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

    public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; } }

    public string pressedSprite { get { return mPressedSprite; } set { mPressedSprite = value; } }

    public string hoverSprite { get { return mHoverSprite; } set { mHoverSprite = value; } }

    public string disabledSprite { get { return mDisabledSprite; } set { mDisabledSprite = value; } }

    /// <summary>A tap: runs onClick when the button is enabled and its object is shown.</summary>
    public void Press()
    {
        if (isEnabled && gameObject.activeInHierarchy) EventDelegate.Execute(onClick);
    }
}
