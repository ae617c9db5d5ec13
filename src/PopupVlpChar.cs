/*
 * Scroll row that, given a PopupVlpCharInfo, keeps it in tempCharScript and shows its thumb at
 * native size; other object types are ignored.
 */
using UnityEngine;

public class PopupVlpChar : InfiniteObject 
{
    public UI2DSprite sprConcept;
    [HideInInspector]
    public PopupVlpCharInfo tempCharScript;
    
    public override void LoadItemInScroll (object obj)
    {
        base.LoadItemInScroll (obj);
		if (obj.GetType () == typeof(PopupVlpCharInfo)) {
            tempCharScript = (PopupVlpCharInfo)obj;
            sprConcept.sprite2D = tempCharScript.thumb;
            sprConcept.MakePixelPerfect();
        }
    }
}
