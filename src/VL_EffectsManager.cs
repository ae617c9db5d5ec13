/*
 * Keeps a pool of effect GameObjects parented under this object, plus a list of sprites that
 * effects look up by name. FreeEffectObject hands out an inactive pooled effect or builds a new
 * one. Each effect reads its frames from loadedSprites through its manager link, so a sect's
 * sprites must be in loadedSprites before an effect plays them, or Play resolves no names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VL_EffectsManager : MonoBehaviour
{
    private string AtlasesPath = "Effects/";
    public static VL_EffectsManager staticScript;
    public List<GameObject> managedEffects = new List<GameObject>();
    public List<Sprite> loadedSprites;
    public List<Texture> loadedTextures = new List<Texture>();

    void Awake()
    {
        // Sets the static handle that other code uses to reach the manager; if more than one
        // manager wakes, the last Awake wins.
        staticScript = this;
    }

    private GameObject NewEffectObject()
    {
        // The new object gets this manager and this object's layer, and is added to the pool so
        // later calls can reuse it once it goes inactive.
        var newObj = new GameObject("VL_EFFECT", typeof(SpriteRenderer), typeof(VL_VisualEffect));
        newObj.transform.parent = transform;
        newObj.GetComponent<VL_VisualEffect>().manager = this;
        newObj.layer = gameObject.layer;

        managedEffects.Add(newObj);
        return newObj;
    }

    public IEnumerator LoadSkillsBySect(string sectName)
    {
        // The whole body runs on the first step of the coroutine and then ends at yield break.
        var sprites = AssetBundleManager.staticScript.LoadArraySprite(sectName);

        if(sprites != null)
        foreach (Sprite item in sprites)
        {
            loadedSprites.Add(item);
        };

        // Drops null entries, walking backwards so that RemoveAt does not shift indices that are
        // still to be checked.
        if(loadedSprites != null)
        for (int i = loadedSprites.Count - 1; i >= 0; --i)
        {
            if (loadedSprites[i] == null)
                loadedSprites.RemoveAt(i);
        }
        
        yield break;
    }

    public void UnLoadSkillsBySect(string sectName)
    {
        var sprites = AssetBundleManager.staticScript.LoadArraySprite(sectName);

        if (sprites != null)
            foreach (Sprite item in sprites)
            {
                // Removes each sprite by reference, one occurrence per call.
                loadedSprites.Remove(item);
            };
    }

    public VL_VisualEffect FreeEffectObject()
    {
        GameObject availableObject = null;

        for (int i = 0; i < managedEffects.Count; i++)
        {
            // An inactive object counts as free because Stop deactivates it.
            if (!managedEffects[i].activeInHierarchy)
            {
                availableObject = managedEffects[i];
                break;
            }
        }

        if (!availableObject)
        {
            availableObject = NewEffectObject();
        }

        return availableObject.GetComponent<VL_VisualEffect>();
    }

    void Start()
    {

    }
}
