// Stand-in for Unity's assets and Resources: there is no art here, so every asset is a blank
// placeholder; a TextAsset whose path exists under the resources folder (setting
// UNITY_RESOURCES_DIR) reads that file.
using System;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Reads the size from a PNG header; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect textureRect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect rect { get { return textureRect; } }
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
        public override string ToString() { return text; }
    }

    public class Material : Object
    {
        public void SetFloat(string propertyName, float value) { }
    }

    internal static class Assets
    {
        internal static bool IsAsset(Type t)
        {
            return t == typeof(AudioClip) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(Sprite)
                || t == typeof(TextAsset) || t == typeof(Material) || t == typeof(global::UIAtlas);
        }

        internal static Object Blank(Type type, string name)
        {
            Object asset = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            if (asset is TextAsset text)
            {
                string file = Resources.Find(name);
                if (file != null) text.text = File.ReadAllText(file);
            }
            return asset;
        }
    }

    public static class Resources
    {
        static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
            }
        }

        internal static string Find(string path)
        {
            foreach (string candidate in new[] { path, path + ".txt", path + ".json", path + ".bytes" })
            {
                string full = Path.Combine(Folder, candidate);
                if (File.Exists(full)) return full;
            }
            return null;
        }

        public static Object Load(string path) { return Load<Texture2D>(path); }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Assets.Blank(typeof(T), path);
        }

        /// <summary>The names of the sprites that a sheet under the resources folder is cut into,
        /// by its path, as its import settings name them (the player sets them from its table).</summary>
        public static System.Collections.Generic.Dictionary<string, string[]> SheetSprites =
            new System.Collections.Generic.Dictionary<string, string[]>();

        /// <summary>The assets of a path: the sprites of a sheet that SheetSprites names, else
        /// blanks named by index.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string[] names;
            if (SheetSprites.TryGetValue(path, out names)) return Array.ConvertAll(names, n => Load<T>(n));
            var all = new T[Placeholders.ListSize];
            for (int i = 0; i < all.Length; i++) all[i] = Load<T>(path + "/" + i);
            return all;
        }

        /// <summary>Every live object of a type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (GameObject go in Scene.AllObjects())
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public static void UnloadAsset(Object asset) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
