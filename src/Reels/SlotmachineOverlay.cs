/*
 * Draws the slot machine's overlay layer as its own widget, letting it be placed in the widget
 * order apart from the machine itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Objects;
using Vellalia.Reels;

namespace Vellalia.Reels
{	
	public class SlotmachineOverlay : Widget
	{ 
		private Slotmachine slotmachine;
		
		public SlotmachineOverlay(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
			: base(manager, parent)
		{
			this.slotmachine = slotmachine;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Drawing is delegated entirely to the slot machine, and the base Draw is not called.
			slotmachine.DrawOverlay(spriteBatch);
		}
	}
}
