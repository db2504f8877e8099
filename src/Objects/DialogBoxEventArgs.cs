/*
 * Event data naming a dialog box type and a CanClose flag.
 */
using System;

namespace Vellalia.Objects
{
	public class DialogBoxEventArgs : EventArgs
	{
		public DialogBoxType DialogType;
		public bool CanClose;
	}
}
