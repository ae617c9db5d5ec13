// Stand-in for NGUI's UIInput: a text field's value with onChange and onSubmit; Submit() is the
// Enter key.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, Password }

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";
    [SerializeField] InputType mInputType = InputType.Standard;

    /// <summary>Setting a different value runs onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (value == mValue) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value; } }

    public InputType inputType { get { return mInputType; } set { mInputType = value; } }

    /// <summary>Nothing is drawn here, so there is no label to refresh.</summary>
    public void UpdateLabel() { }

    public void Submit() { EventDelegate.Execute(onSubmit); }
}
