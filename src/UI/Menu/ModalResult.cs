/*
 * Three results, mrNone, mrYes and mrNo, numbered 0 to 2.
 */
namespace Vellalia.UI.Menu
{
    enum ModalResult
    {
        mrNone,
        mrYes,
        mrNo
    }
}
