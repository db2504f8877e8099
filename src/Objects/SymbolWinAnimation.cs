/*
 * Draws a winning regular symbol from the machine's reel texture, optionally with a top or bottom
 * scatter piece, and adds a shadow and border through a BasicEffect when one is supplied. The
 * symbol texture is taken from Slotmachine.Texture_SlotSymbols rather than loaded here, so those
 * textures must already be loaded when LoadContent runs. All three symbol Draw overloads skip
 * drawing while loopwait runs or the animation is disabled. The batch flag decides whether each
 * call opens and closes its own SpriteBatch or draws into one the caller has already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Animation;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Vellalia.Logic;
using Vellalia.Reels;

namespace Vellalia.Objects
{
	public class SymbolWinAnimation : SlotAnimation
	{
		private Slotmachine          slotmachine;
		private Texture2D            textureSymbol;
		private Texture2D            textureBorder;
		private Texture2D            textureShadow;
		private Texture2D            textureScatterTop;
		private Texture2D            textureScatterBottom;
		private Texture2D            textureBlank;
		private SlotSymbol           symbol;
	
		public SymbolWinAnimation(Slotmachine slotmachine, SlotSymbol symbol) : base(15)
		{
			this.slotmachine = slotmachine;
			this.symbol      = symbol;
		}

		public override void LoadContent(ContentManager content)
		{
			textureSymbol        = slotmachine.Texture_SlotSymbols[(int)symbol];
			textureBorder        = content.Load<Texture2D>("Moon/Symbols/Low/symbol_border");
			textureShadow        = content.Load<Texture2D>("Moon/Symbols/Low/symbol_shadow");
			textureScatterTop    = content.Load<Texture2D>("Moon/Symbols/Low/scatter_top");
			textureScatterBottom = content.Load<Texture2D>("Moon/Symbols/Low/scatter_bottom");
			textureBlank         = content.Load<Texture2D>("Moon/Textures/blank");
			base.LoadContent(content);
		}
		
		public override void ReleaseContent()
		{
			textureSymbol        = null;
			textureBorder        = null;
			textureShadow        = null;
			textureScatterTop    = null;
			textureScatterBottom = null;
			textureBlank         = null;
			base.ReleaseContent();
		}
	
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
		
		public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
		{
			if (loopwait.Enabled)
			{
				return;
			}	
			if (Enabled)
			{
				if ( batch ) SpriteBatchExtension.Begin(spriteBatch);
				try
				{
					spriteBatch.Draw(textureSymbol, drawPosition, Color.White);
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}
			}
		}
		
		/// <summary>
		/// A scatterIntersect below 0 draws only the symbol; 0 adds the top scatter piece and any
		/// positive value adds the bottom piece.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, int scatterIntersect, bool batch)
		{
			if (loopwait.Enabled)
			{
				return;
			}	
			if (Enabled)
			{
				if ( batch ) SpriteBatchExtension.Begin(spriteBatch);
				try
				{
					spriteBatch.Draw(textureSymbol, drawPosition, Color.White);
					if (scatterIntersect >= 0)
					{
						if (scatterIntersect == 0)
						{
							spriteBatch.Draw(textureScatterTop, drawPosition, Color.White);
						}
						else
						{
							spriteBatch.Draw(textureScatterBottom, drawPosition, Color.White);
						}
					}
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}
			}
		}
		
		/// <summary>
		/// When effect is null, the plain overload is used before trans is read, so SlotAnimations
		/// can pass null for both.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, Vector2 dp, BasicEffect effect, WinLineTranslateAnimation trans, int scatterIntersect, bool batch)
		{
			if (effect == null)
			{
				Draw(spriteBatch, dp, scatterIntersect, batch);
				return;
			}
			
			if (loopwait.Enabled)
			{
				return;
			}	
			if (Enabled)
			{
				// The shadow uses ShadowMatrix and the later layers use Matrix. The shadow's alpha
				// follows trans.Position, so 0.5 draws it at half strength.
				effect.Texture = textureShadow;
				effect.World   = trans.ShadowMatrix;
				if ( batch ) SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
				try
				{
					// Every layer is offset by (640, 386) before the effect's World matrix is
					// applied; the border is moved a further 2 pixels up and left.
					spriteBatch.Draw(textureShadow, dp - new Vector2(640, 386), Color.White * trans.Position);
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}

				effect.World   = trans.Matrix;
				effect.Texture = textureBorder;
				if ( batch ) SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
				try
				{
					spriteBatch.Draw(textureBorder, dp - new Vector2(640, 386) - new Vector2(2, 2), Color.White);
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}

				effect.Texture = getTexture();
				if ( batch ) SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
				try
				{
					spriteBatch.Draw(textureSymbol, dp - new Vector2(640, 386), Color.White);
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}
				
                if (scatterIntersect >= 0)
				{
					if (scatterIntersect == 0)
					{
					    effect.Texture = textureScatterTop;
					}
					else
					{
					    effect.Texture = textureScatterBottom;
					}
					if ( batch ) SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
					try
					{
						spriteBatch.Draw(effect.Texture, dp - new Vector2(640, 386), Color.White);
					}
					finally
					{
						if ( batch ) spriteBatch.End();
					}
				}
			}
		}
		
		/// <summary>
		/// Fills one reel cell with black, ReelInfo.Width by ReelInfo.Height at dp. Unlike the Draw
		/// overloads it ignores Enabled and loopwait; SlotAnimations draws it behind symbol
		/// animations.
		/// </summary>
		public void DrawBlank(SpriteBatch spriteBatch, Vector2 dp, bool batch)
		{
			if ( batch ) SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(textureBlank, new Rectangle((int)dp.X, (int)dp.Y, ReelInfo.Width, ReelInfo.Height), Color.Black);
			}
			finally
			{
				if ( batch ) spriteBatch.End();
			}
		}

		protected Texture2D getTexture()
		{
			return textureSymbol;
		}
	}
}
