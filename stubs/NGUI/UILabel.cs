// Stand-in for NGUI's UILabel and NGUIText: the label's text and alignment held as values, and the
// escaping of NGUI markup.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Left;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }

    /// <summary>The link of a [url=...] tag in the text. Nothing is laid out here, so the point
    /// cannot pick among links: the first one is taken; null when the text holds none.</summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        int start = mText.IndexOf("[url=");
        if (start < 0) return null;
        start += 5;
        int end = mText.IndexOf(']', start);
        return end < 0 ? null : mText.Substring(start, end - start);
    }
}

public static class NGUIText
{
    public enum Alignment { Left, Right }

    /// <summary>Makes markup inert: each "[" is written "[[]", so no tag can open.</summary>
    public static string EscapeSymbols(string text)
    {
        return text == null ? null : text.Replace("[", "[[]");
    }
}
