/*
 * Event data naming which slot game bar button raised the event.
 */
using System;

namespace Vellalia.UI
{
    public class SlotGameBarEventArgs
        : EventArgs
    {
        public SlotGameBarButton Button;
    }
}
