/*
 * Models one confetti piece that falls straight down at a fixed speed while spinning, lives for
 * LifeTime and then fades out. Start resets it and picks a random angle, scale and flip; Update
 * moves it and runs a two-state life cycle, and Draw renders it with its colour multiplied by the
 * current fade.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Animation;
using Vellalia.Core.RNG;

namespace Vellalia.Core.Particles
{
	public class ParticleConfetti
	{
		private bool enabled = false;
		private float fade = 1.0f;
		private TimeSpan delta = TimeSpan.Zero;
		/// <summary>
		/// -1 means finished or not started, 0 means counting life time, and 1 means fading out.
		/// </summary>
		private int state = -1;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private SpriteEffects effect;
		
		public Texture2D Texture = null;
		public float Angle = 0.0f;
		public float Speed = 3.0f;
		public TimeSpan LifeTime = TimeSpan.Zero;
		public Color Color = Color.White;
		public Vector2 Position = Vector2.Zero;
		public bool BlendAdditive = false;
		public int Layer = 0;
		public float Scale = 1.0f;
		
		public bool Enabled
		{
			get { return enabled; }
		}
		
		public void Start()
		{
			this.state = 0;
			this.enabled = true;
			this.delta = TimeSpan.Zero;
			this.Angle = CasinoRNG.GetNumberRange(0, 360);
			this.Speed = 2.7f;
			// Replaces any Scale set before Start with a random fraction, e.g. a draw of 75 gives
			// 0.75.
			Scale = CasinoRNG.GetNumberRange(50,101) / 100.0f;
			
			// When neither random test matches, effect keeps its previous value, which is
			// SpriteEffects.None on a new piece.
			if (CasinoRNG.GetNumberRange(0, 10) > 5)
				effect = SpriteEffects.FlipVertically;
			else if (CasinoRNG.GetNumberRange(0, 10) < 5)
				effect = SpriteEffects.FlipHorizontally;
		}
		
		public void Draw(SpriteBatch batch)
		{
			
			batch.Draw(this.Texture, Position, null, this.Color * fade, MathHelper.ToRadians(Angle), Vector2.Zero, Scale, effect, 0);
		}
		
		public void Update(GameTime gameTime)
		{
			if (this.enabled)
			{
				this.Position.Y += this.Speed;
				this.Position.X += 0.02f;
				Angle += .5f;
				switch (this.state)
				{
				case 0:
					this.delta += gameTime.ElapsedGameTime;
					if (this.delta > this.LifeTime)
					{
						this.state = 1;
						this.animation.Start(TimeSpan.FromMilliseconds(400), -1);
					}
					break;
				case 1:
					if (this.animation.Enabled)
					{
						this.animation.Update(gameTime);
						if (!this.animation.Enabled)
						{
							this.state = -1;
							this.enabled = false;
						}
						// fade follows the animation's Position on every update, including the one
						// where the animation ends.
						this.fade = this.animation.Position;
					}
					break;
				}
			}
		}
	}
}
