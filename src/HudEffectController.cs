/*
 * Holds references to the HUD's UI effect objects, published through the static staticScript field
 * set in Awake so other code can reach them. PlayEyeEffect hides the system black screen and
 * replays the eye effect's height and alpha tweens from their start.
 */
using UnityEngine;

public class HudEffectController : MonoBehaviour
{
	public static HudEffectController staticScript;

	public UpgradeEffectScript UpgradeEffect;

	public VL_UIEffect_Detu RecruitFollowerEffect;

	public VL_UIEffect_HapThu SocketItemEffect;

	public VL_UIEffect_DucDo CraftItemEffect;

	public VL_BaseUIEffect UpgradeItemEffect;

	public VL_BaseUIEffect LevelUpeffect;

	public GameObject EyeEffect;

	private void Awake()
	{
		staticScript = this;
	}

	public void PlayEyeEffect()
	{
		EyeEffect.SetActive(value: true);
		SystemManager.staticScript.BlackScreen.SetActive(value: false);
		EyeEffect.GetComponent<TweenHeight>().ResetToBeginning();
		EyeEffect.GetComponent<TweenHeight>().PlayForward();
		EyeEffect.GetComponent<TweenAlpha>().ResetToBeginning();
		EyeEffect.GetComponent<TweenAlpha>().PlayForward();
	}
}
