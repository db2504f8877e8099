/*
 * Darkens the whole screen by stretching a single texture over the manager's screen rectangle in
 * black. Its alpha is Opacity times the inherited transitionPosition, so the default 0.6 at a
 * transition position of 0.5 gives a 0.3-strength black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;
using Vellalia.Core;

namespace Vellalia.Objects
{
	public class BackgroundLight : Widget
	{
		private Texture2D texture;
		public float Opacity = 0.6f;
		
		public BackgroundLight(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}
		
		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Moon/Textures/blank");
		}
    
		public override void UnLoadContent()
		{
    		texture = null;
    		base.UnLoadContent();
		}
		
		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);
			}
			finally
			{
				// End sits in finally so the batch is closed even if Draw throws, and the next
				// Begin elsewhere does not fail.
				spriteBatch.End();
			}
		}
	}
}
