using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads and unloads the asset bundles of characters, skill effects and maps, and hands out their
/// texture and sprites by bundle name.
/// The bundle address (AssetBundleDownloader.baseAssetBundleUrl) may list its bundles in
/// "index", {"Character":["name",...],"EffectSkill":[...],"Map":[...]}, and serve each one as
/// "&lt;type&gt;/&lt;name&gt;", {"texture":{"width":W,"height":H},"sprites":[{"name","x","y","width","height"}]}.
/// A bundle that is not served there is made of the engine's blank assets, its sprites named as
/// the animation code reads them.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    static AssetBundleManager instance;

    /// <summary>
    /// The manager sits beside GameManager, as on the start scene; it is added there when the
    /// scene has none.
    /// </summary>
    public static AssetBundleManager staticScript
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AssetBundleManager>();
            }
            if (instance == null)
            {
                GameManager gameManager = FindObjectOfType<GameManager>();
                if (gameManager != null)
                {
                    instance = gameManager.assetBundleManager;
                    if (instance == null)
                    {
                        instance = gameManager.gameObject.AddComponent<AssetBundleManager>();
                    }
                }
            }
            return instance;
        }
    }

    class Bundle
    {
        public Texture2D texture;
        public Sprite[] sprites;
    }

    class BundleFile
    {
        public BundleTexture texture;
        public List<BundleSprite> sprites;
    }

    class BundleTexture
    {
        public int width;
        public int height;
    }

    class BundleSprite
    {
        public string name;
        public float x;
        public float y;
        public float width;
        public float height;
    }

    static readonly string[] placeholderAngles = { "02", "03", "04" };

    static readonly string[] placeholderStates = { "dung", "chay", "danhthuong", "skill", "bidanh", "chet" };

    const int placeholderFrames = 2;

    const int placeholderEffectFrames = 4;

    readonly Dictionary<string, Bundle> loadedBundles = new Dictionary<string, Bundle>();

    // Bundle names that the address serves, by type; null until the index was asked for.
    Dictionary<VLAssetBundleType, HashSet<string>> servedBundles;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Reads the bundle index of the address, then calls onDone. Without an index every bundle is
    /// a blank one.
    /// </summary>
    public IEnumerator CheckingInitDownloadAssetBundle(Action onDone)
    {
        string index = null;
        yield return AssetBundleDownloader.Download("index", text => index = text);
        servedBundles = new Dictionary<VLAssetBundleType, HashSet<string>>();
        Dictionary<string, List<string>> lists = MzConverter.JsonToObject<Dictionary<string, List<string>>>(index);
        if (lists != null)
        {
            foreach (KeyValuePair<string, List<string>> pair in lists)
            {
                VLAssetBundleType type;
                if (pair.Value != null && Enum.TryParse(pair.Key, true, out type))
                {
                    servedBundles[type] = new HashSet<string>(pair.Value);
                }
            }
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Loads the bundle unless it is loaded already.
    /// </summary>
    public IEnumerator LoadBundle(string bundleName, VLAssetBundleType type)
    {
        if (string.IsNullOrEmpty(bundleName) || loadedBundles.ContainsKey(Key(bundleName, type)))
        {
            yield break;
        }
        Bundle bundle = null;
        if (IsServed(bundleName, type))
        {
            string text = null;
            yield return AssetBundleDownloader.Download(type + "/" + bundleName, t => text = t);
            bundle = FromFile(bundleName, MzConverter.JsonToObject<BundleFile>(text));
            if (bundle == null && DebugManager.staticScript != null)
            {
                DebugManager.staticScript.DebugLogWarning("Asset bundle " + type + "/" + bundleName + " could not be read; blank assets used");
            }
        }
        if (bundle == null)
        {
            bundle = Placeholder(bundleName, type);
        }
        // Another load of the same bundle may have finished during the download.
        if (!loadedBundles.ContainsKey(Key(bundleName, type)))
        {
            loadedBundles.Add(Key(bundleName, type), bundle);
        }
    }

    /// <summary>
    /// Forgets the bundle; the blank and downloaded assets hold nothing to free, so
    /// unloadAllLoadedObjects changes nothing here.
    /// </summary>
    public void UnloadBundle(string bundleName, VLAssetBundleType type, bool unloadAllLoadedObjects)
    {
        if (!string.IsNullOrEmpty(bundleName))
        {
            loadedBundles.Remove(Key(bundleName, type));
        }
    }

    /// <summary>
    /// The texture of a loaded bundle, named after the bundle; null when it is not loaded.
    /// </summary>
    public Texture2D LoadTexture(string bundleName)
    {
        Bundle bundle = Find(bundleName);
        return bundle != null ? bundle.texture : null;
    }

    /// <summary>
    /// The sprites of a loaded bundle, the same array on every call; null when it is not loaded.
    /// </summary>
    public Sprite[] LoadArraySprite(string bundleName)
    {
        Bundle bundle = Find(bundleName);
        return bundle != null ? bundle.sprites : null;
    }

    static string Key(string bundleName, VLAssetBundleType type)
    {
        return type + "/" + bundleName;
    }

    bool IsServed(string bundleName, VLAssetBundleType type)
    {
        HashSet<string> names;
        return servedBundles != null && servedBundles.TryGetValue(type, out names) && names.Contains(bundleName);
    }

    Bundle Find(string bundleName)
    {
        if (string.IsNullOrEmpty(bundleName))
        {
            return null;
        }
        foreach (VLAssetBundleType type in Enum.GetValues(typeof(VLAssetBundleType)))
        {
            Bundle bundle;
            if (loadedBundles.TryGetValue(Key(bundleName, type), out bundle))
            {
                return bundle;
            }
        }
        return null;
    }

    static string AssetName(string bundleName)
    {
        return bundleName.Substring(bundleName.LastIndexOf('/') + 1);
    }

    static Bundle FromFile(string bundleName, BundleFile file)
    {
        if (file == null || file.texture == null)
        {
            return null;
        }
        Bundle bundle = new Bundle();
        bundle.texture = new Texture2D(Math.Max(1, file.texture.width), Math.Max(1, file.texture.height));
        bundle.texture.name = AssetName(bundleName);
        List<Sprite> sprites = new List<Sprite>();
        if (file.sprites != null)
        {
            foreach (BundleSprite data in file.sprites)
            {
                if (data == null || string.IsNullOrEmpty(data.name))
                {
                    continue;
                }
                Sprite sprite = Resources.Load<Sprite>(data.name);
                sprite.name = data.name;
                sprite.texture = bundle.texture;
                sprite.textureRect = new Rect(data.x, data.y, data.width, data.height);
                sprites.Add(sprite);
            }
        }
        bundle.sprites = sprites.ToArray();
        return bundle;
    }

    /// <summary>
    /// A character's sprites are named "&lt;angle&gt;_&lt;code&gt;_&lt;state&gt;_&lt;frame&gt;" (angles 02-04,
    /// the six animation states); an effect's "&lt;name&gt;_&lt;frame&gt;"; a map has its texture only.
    /// </summary>
    static Bundle Placeholder(string bundleName, VLAssetBundleType type)
    {
        Bundle bundle = new Bundle();
        string assetName = AssetName(bundleName);
        bundle.texture = Resources.Load<Texture2D>(assetName);
        bundle.texture.name = assetName;
        List<string> names = new List<string>();
        if (type == VLAssetBundleType.Character)
        {
            string code = assetName.Replace("_", string.Empty);
            foreach (string angle in placeholderAngles)
            {
                foreach (string state in placeholderStates)
                {
                    for (int i = 0; i < placeholderFrames; i++)
                    {
                        names.Add(angle + "_" + code + "_" + state + "_" + i);
                    }
                }
            }
        }
        else if (type == VLAssetBundleType.EffectSkill)
        {
            for (int i = 0; i < placeholderEffectFrames; i++)
            {
                names.Add(assetName + "_" + i);
            }
        }
        bundle.sprites = new Sprite[names.Count];
        for (int i = 0; i < names.Count; i++)
        {
            bundle.sprites[i] = Resources.Load<Sprite>(names[i]);
            bundle.sprites[i].name = names[i];
            bundle.sprites[i].texture = bundle.texture;
        }
        return bundle;
    }
}
