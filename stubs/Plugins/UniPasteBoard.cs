// Stand-in for the UniPasteBoard clipboard plug-in: the clipboard is kept in memory.
public static class UniPasteBoard
{
    static string clipboard = "";

    public static string GetClipBoardString() { return clipboard; }

    public static void SetClipBoardString(string text) { clipboard = text; }
}
