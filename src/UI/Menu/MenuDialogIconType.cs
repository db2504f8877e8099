namespace Vellalia.UI.Menu
{
    // row of Menu/dlgIcons; icoNone draws nothing
    enum MenuDialogIconType
    {
        icoNone = -1,
        icoQuery = 0
    }
}
