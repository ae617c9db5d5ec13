/// <summary>
/// Static property that reads and writes the system clipboard text through UniPasteBoard.
/// </summary>
public class ClipboardHelper
{

    public static string clipBoard
    {
        get
        {
            return UniPasteBoard.GetClipBoardString();
        }
        set
        {
            UniPasteBoard.SetClipBoardString(value);
        }
    }
}
