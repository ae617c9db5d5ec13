/*
 * Shows a dropped item as a sprite with its name under the battle map and animates its appearance.
 * EnableCube clears leftover tweens and any running drop animation, lays out the sprite and label,
 * then starts EffectEnable, which reveals the star and name only once the spin ends. SetDepth
 * keeps the panel's sorting order below 1000.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleCubeDetail : MonoBehaviour {
  public UISprite sprite;


  public GameObject star;
  public GameObject LblName;
  int scaleBox = 1;


  /// <summary>
  /// The target's localPosition becomes this object's local position under the map transform.
  /// </summary>
  public void EnableCube(Transform target, ItemScript item) {
    EnableCube(target.localPosition, item);
  }
  public void EnableCube(Vector3 target, ItemScript item) {
    transform.parent = BattleMapManager.staticScript.transform;
    // Stopping the running animation and destroying old tweens lets a reused cube start fresh.
    StopCoroutine("EffectEnable");
    DestroyObject(GetComponent<TweenScale>());
    DestroyObject(GetComponent<TweenPosition>());
    transform.localPosition = target;
    transform.localScale = new Vector3(1f, 1f, 1f) * scaleBox;
    AtlasManager.LoadSprite(sprite.gameObject, item.code);
    sprite.MakePixelPerfect();
    // Shrinks to 40% of the pixel-perfect size, rounding up, e.g. 101 px becomes 41.
    sprite.width = Mathf.CeilToInt(sprite.width * 0.4f);
    sprite.height = Mathf.CeilToInt(sprite.height * 0.4f);
    if (!string.IsNullOrEmpty(item.id)) {
      LblName.GetComponent<UILabel>().text = Common.ColorCodeByQuality(item.qualityNum) + item.name;
    } else {
      LblName.GetComponent<UILabel>().text = string.Empty;
    }
    // Activated before StartCoroutine, since Unity cannot start coroutines on an inactive object;
    // the sprite starts transparent and EffectEnable fades it in.
    gameObject.SetActive(true);
    transform.eulerAngles = Vector3.zero;
    sprite.color = new Color32(255, 255, 255, 0);
    StartCoroutine("EffectEnable");
    SetDepth(1);
  }

  /// <summary>
  /// At 24 frames per second the spin of three full turns lasts 15 frames. The hop rises 60 units
  /// over 8 frames and returns over 7, so the star and label reappear as the spin ends.
  /// </summary>
  IEnumerator EffectEnable() {
    yield return null;
    star.SetActive(false);
    LblName.SetActive(false);
    float framesPerSecond = 24;
    Vector3 position = transform.localPosition;
    LeanTween.rotateZ(gameObject, -1080, 15 / framesPerSecond);
    TweenColor.Begin(sprite.gameObject, 10 / framesPerSecond, Color.white);
    TweenPosition.Begin(gameObject, 8 / framesPerSecond, position + new Vector3(0, 60, 0));
    yield return new WaitForSeconds(8 / framesPerSecond);
    TweenPosition.Begin(gameObject, 7 / framesPerSecond, position);
    yield return new WaitForSeconds(7 / framesPerSecond);
    star.SetActive(true);
    LblName.SetActive(true);
  }

  /// <summary>
  /// Only stops the drop animation and hides the cube.
  /// </summary>
  public void ComeAndGetYourLove(Transform target, float time) {
    StopCoroutine("EffectEnable");
    gameObject.SetActive(false);
  }

  /// <summary>
  /// After the delay it flies to the target's world position in 0.4 s, shrinking and half-fading.
  /// It then grows and fades out over the next 0.1 s and 0.3 s before hiding, with its sorting
  /// order raised to 900.
  /// </summary>
  IEnumerator EffectComeAndGetYourLove(Transform target, float time) {
    yield return new WaitForSeconds(time);
    SoundManager.staticScript.PlayPickItemSound();
    star.SetActive(false);
    LblName.SetActive(false);
    SetDepth(900);
    TweenPosition.Begin(gameObject, 0.4f, target.position, true);
    TweenScale.Begin(gameObject, 0.4f, Vector3.one * scaleBox * 0.75f);
    TweenColor.Begin(sprite.gameObject, 0.4f, new Color32(255, 255, 255, 130));
    yield return new WaitForSeconds(0.4f);
    TweenColor.Begin(sprite.gameObject, 0.1f, new Color32(255, 255, 255, 200));
    TweenScale.Begin(gameObject, 0.4f, Vector3.one * scaleBox * 2);
    yield return new WaitForSeconds(0.1f);
    TweenColor.Begin(sprite.gameObject, 0.28f, new Color32(255, 255, 255, 0));
    yield return new WaitForSeconds(0.3f);
    DestroyObject(GetComponent<TweenPosition>());
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Depths of 1000 or more become 998, e.g. 1200 becomes 998 while 999 stays 999.
  /// </summary>
  public void SetDepth(int depth) {
    if (depth >= 1000) {
      depth = 998;
    }
    GetComponent<UIPanel>().sortingOrder = depth;
  }
}
