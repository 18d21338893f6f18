// Stand-in for the UniPasteBoard clipboard plug-in (global UniPasteBoard): the clipboard is a kept string.
public static class UniPasteBoard
{
    static string clipboard = string.Empty;

    public static void SetClipBoardString(string text)
    {
        clipboard = text;
    }
}
