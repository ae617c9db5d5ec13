// Stand-in for NGUI's UIProgressBar and UISlider: the bar's value held as set.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value { get { return mValue; } set { mValue = value; } }
}

public class UISlider : UIProgressBar { }
