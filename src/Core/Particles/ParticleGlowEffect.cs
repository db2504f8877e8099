/*
 * Plays one expanding, fading glow sprite: after a delay counted in Update calls, an 800 ms
 * animation drives both a growing scale and a falling alpha, and the effect counts as enabled
 * while that animation runs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Vellalia.Core.Animation;

namespace Vellalia.Core.Particles
{
	public class ParticleGlowEffect
	{
		private Vector2 drawPosition = Vector2.Zero;
		private Texture2D texture = null;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private int delay = 0;
		
		public Color Color = Color.White;
		public float Scale = 1.0f;
		public bool BlendAdditive = false;
		public int Layer = 0;
		
		public bool Enabled
		{
			get { return this.animation.Enabled; }
		}
		
		public void Start(Vector2 position, Texture2D texture, int delay)
		{
			this.texture = texture;
			this.drawPosition = position;
			this.delay = delay;
			this.animation.Start(TimeSpan.FromMilliseconds(800), 1);
		}
		
		public void Update(GameTime gameTime)
		{
			// The delay counts Update calls, not elapsed time.
			if (this.delay > 0)
			{
				this.delay--;
				return;
			}
			this.animation.Update(gameTime);
		}
		
		public void Draw(SpriteBatch batch)
		{
			if (this.animation.Enabled)
			{
				if (this.delay > 0)
					return;
				// Skips drawing on the frame the delay runs out and marks it -1 so later frames
				// draw.
				if (this.delay == 0)
				{
					this.delay = -1;
					return;
				}
				
				float drawScale = Scale + this.animation.Position;
				
				// Offsetting by 64*(1-drawScale) keeps the point 64 pixels right of and below
				// drawPosition fixed as the sprite grows; at drawScale 1.5 the corner moves by -32
				// on each axis.
				batch.Draw(this.texture, drawPosition + new Vector2(64 - 64 * drawScale, 64 - 64 * drawScale), null, this.Color * (1.0f - this.animation.Position), 0, Vector2.Zero, drawScale, SpriteEffects.None, 0);
			}
		}
	}
}
