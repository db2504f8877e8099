using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Core.SpriteBatchExt
{
	/// <summary>
	/// The game draws into a render target of the virtual size, so a batch needs no scaling;
	/// touch points come in window coordinates and are mapped to the virtual screen.
	/// </summary>
	public static class SpriteBatchExtension
	{
		public static int VirtualWidth = 1280;
		public static int VirtualHeight = 768;

		/// <summary>
		/// The area of the window the virtual screen is presented in.
		/// </summary>
		public static Rectangle Viewport = new Rectangle(0, 0, VirtualWidth, VirtualHeight);

		public static Vector2 Transform(this Vector2 position)
		{
			return new Vector2(
				(position.X - Viewport.X) * VirtualWidth / Viewport.Width,
				(position.Y - Viewport.Y) * VirtualHeight / Viewport.Height);
		}

		public static void Begin(SpriteBatch spriteBatch)
		{
			spriteBatch.Begin();
		}

		public static void Begin(SpriteBatch spriteBatch, SpriteSortMode sortMode, BlendState blendState)
		{
			spriteBatch.Begin(sortMode, blendState);
		}

		public static void Begin(SpriteBatch spriteBatch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState)
		{
			spriteBatch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState);
		}

		public static void Begin(SpriteBatch spriteBatch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect)
		{
			spriteBatch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect);
		}
	}
}
