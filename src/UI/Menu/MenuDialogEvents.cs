/*
 * Event-argument types for dialog closing, dialog query results and unlock requests. Each one only
 * stores the values passed to its constructor in public fields.
 */
using System;
using Vellalia.Core.Widgets;

namespace Vellalia.UI.Menu
{
    class DialogCloseEventArgs: EventArgs
    {
        public DialogCloseReason Reason;

        public DialogCloseEventArgs(DialogCloseReason reason)
        {
            Reason = reason;
        }
    }

    class DialogQueryEventArgs: EventArgs
    {
        public ModalResult ModalResult;

        public DialogQueryEventArgs(ModalResult mr)
        {
            ModalResult = mr;
        }
    }

    class MenuDialogUnlockEventArgs : EventArgs
    {
        public string ProductID;
        public int Price;

        public MenuDialogUnlockEventArgs(string productID,int price)
        {
            ProductID = productID;
            Price = price;
        }
    }
}
