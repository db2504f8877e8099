/*
 * Lists the two ways a dialog can be closed: closed, or back.
 */
namespace Vellalia.UI.Menu
{
    enum DialogCloseReason
    {
        drClose,
        drBack
    }
}
