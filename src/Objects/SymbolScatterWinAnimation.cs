/*
 * Animates a winning scatter symbol: the symbol texture with a pulsing highlight on top and a glow
 * texture rotating about the cell centre. Enabling starts a 15-second rotation run and a 300 ms
 * highlight run and sets the pulse state to 0; disabling stops both and sets the state to -1.
 * While enabled, Update restarts the rotation whenever it ends and cycles the highlight: a 300 ms
 * run, a 500 ms hold, a 500 ms run started with -1, and then back to the start. Both Draw
 * overloads return early while the base loopwait timer is running.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Animation;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Vellalia.Reels;
using Vellalia.Logic;



namespace Vellalia.Objects
{
	public class SymbolScatterWinAnimation : SlotAnimation
	{
		private Slotmachine          slotmachine;
		private Texture2D            textureSymbol;
		private Texture2D            texture;
		private Texture2D            textureGlow;
		private TimeBasedAnimation   ani = new TimeBasedAnimation();
		private TimeBasedAnimation   aniRot = new TimeBasedAnimation();
		private SimpleTimer          timer = new SimpleTimer();
		/// <summary>
		/// -1 while disabled; 0 waits for the 300 ms run to end, 1 waits for the hold timer, and 2
		/// waits for the run started with -1 before going back to 0.
		/// </summary>
		private int                  state = -1;

		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				if (Enabled)
				{
					aniRot.Start(TimeSpan.FromMilliseconds(15000.0), 1);
					ani.Start(TimeSpan.FromMilliseconds(300), 1);
					state = 0;
				}
				else
				{
					state = -1;
					ani.Stop();
					aniRot.Stop();
				}
			}
		}

		public SymbolScatterWinAnimation(Slotmachine slotmachine) : base(15)
		{
			this.slotmachine = slotmachine;
		}

		public override void LoadContent(ContentManager content)
		{
			texture       = content.Load<Texture2D>("Moon/Symbols/Low/scatter_win");
			textureSymbol = content.Load<Texture2D>("Moon/Symbols/Low/scatter_win1");
			textureGlow   = content.Load<Texture2D>("Moon/Symbols/Low/scatter_win_glow");
			base.LoadContent(content);
		}

		public override void ReleaseContent()
		{
			textureSymbol = null;
			texture = null;
			textureGlow = null;
			base.ReleaseContent();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			
			if (Enabled)
			{
				ani.Update(gameTime);
				timer.Update(gameTime);
				aniRot.Update(gameTime);
				// Keeps the glow turning without a pause by starting a new 15-second run as soon
				// as one ends.
				if (!aniRot.Enabled)
				{
					aniRot.Start(TimeSpan.FromMilliseconds(15000.0), 1);
				}
				switch (state)
				{
				    case 0:
					    if (!ani.Enabled)
					    {
						    timer.Start(TimeSpan.FromMilliseconds(500.0));
						    state = 1;
					    }
					    break;
				    case 1:
					    if (!timer.Enabled)
					    {
						    ani.Start(TimeSpan.FromMilliseconds(500.0), -1);
						    state = 2;
					    }
					    break;
				    case 2:
					    if (!ani.Enabled)
					    {
						    ani.Start(TimeSpan.FromMilliseconds(300.0), 1);
						    state = 0;
					    }
					    break;
				}
			}	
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
					// The symbol and highlight are drawn 107 pixels above the cell, with the
					// highlight's alpha taken from ani.Position. The glow is centred on the cell
					// by rotating about its own centre at aniRot.Position × 360 degrees, so a
					// position of 0.25 gives a quarter turn.
					spriteBatch.Draw(textureSymbol, drawPosition - new Vector2(0, 107), Color.White);
					spriteBatch.Draw(texture, drawPosition - new Vector2(0, 107), Color.White * ani.Position);
					spriteBatch.Draw(textureGlow, drawPosition + new Vector2(ReelInfo.Width / 2, ReelInfo.Height / 2), null, Color.White, MathHelper.ToRadians(aniRot.Position * 360.0f), new Vector2(textureGlow.Width / 2, textureGlow.Height / 2), 1f, SpriteEffects.None, 0f);
				}
				finally
				{
					if ( batch ) spriteBatch.End();
				}
			}
		}
		
        /// <summary>
        /// Stencil-aware version used by SlotAnimations.DrawScatter2d. It draws three separate
        /// batches so the glow layers blend additively and the symbol alpha-blends, all under the
        /// caller's depth-stencil state.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, DepthStencilState stencil)
		{
			if (loopwait.Enabled)
			{
				return;
			}	
			if (Enabled)
			{
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive, null, stencil, null);
				try
				{
					spriteBatch.Draw(textureGlow, drawPosition + new Vector2(ReelInfo.Width / 2, ReelInfo.Height / 2), null, Color.White, MathHelper.ToRadians(aniRot.Position * 360f), new Vector2(textureGlow.Width / 2, textureGlow.Height / 2), 1f, SpriteEffects.None, 0f);
				}
				finally
				{
					spriteBatch.End();
				}
				
				SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencil, null);
				try
				{
					spriteBatch.Draw(textureSymbol, drawPosition - new Vector2(0, 107), Color.White);
					spriteBatch.Draw(texture, drawPosition - new Vector2(0, 107), Color.White * ani.Position);
				}
				finally
				{
					spriteBatch.End();
				}

                // A second glow turns the opposite way over the symbol, scaled to 75% of the
                // highlight; at an ani.Position of 0.5 it is drawn at 0.375 strength.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive, null, stencil, null);
				try
				{
					spriteBatch.Draw(textureGlow, drawPosition + new Vector2(ReelInfo.Width / 2, ReelInfo.Height / 2), null, Color.White * (0.75f * ani.Position), MathHelper.ToRadians(aniRot.Position * -360f), new Vector2(textureGlow.Width / 2, textureGlow.Height / 2), 1f, SpriteEffects.None, 0f);
				}
				finally
				{
					spriteBatch.End();
				}
			}
		}
	}
}
