/*
 * A widget that gives a SlotAnimations overlay grid its own place in the drawing order. It
 * forwards Draw to DrawOverlay only while that SlotAnimations is enabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;


namespace Vellalia.Objects
{
	public class SlotAnimationsOverlay : Widget
	{
		private SlotAnimations animations;
		
		public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations animations) : base(manager, parent)
	    {
	        this.animations = animations;
	    }
	    
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (animations.Enabled)
			{
				animations.DrawOverlay(spriteBatch);
			}
		}
	}
}
