/*
 * Moves one star particle outward from Center along the direction Angle: Update steps a point
 * along X away from Center, rotates it about Center to get drawPosition, eases Speed down and runs
 * a life cycle of counting LifeTime and then a 400 ms fade before disabling itself. Draw renders
 * only drawPosition, so the star appears at the origin until Update has run once.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Animation;

namespace Vellalia.Core.Particles
{
	public class ParticleStar
	{
		private float fade = 1.0f;
		private Vector2 position = Vector2.Zero;
		private Vector2 drawPosition = Vector2.Zero;
		private bool enabled = false;
		private TimeSpan delta = TimeSpan.Zero;
		private int state = -1;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private float rot = 0.0f;
		
		public Texture2D Texture = null;
		public Vector2 Center = Vector2.Zero;
		public float Angle = 0.0f;
		public float Speed = 2.3f;
		public TimeSpan LifeTime = TimeSpan.Zero;
		public Color Color = Color.White;
		public bool BlendAdditive = false;
		public int Layer = 0;
		public float Scale = 1.0f;
		
		public bool Enabled
		{
			get { return enabled; }
		}
		
		public void Start()
		{
			this.position = this.Center;
			this.state = 0;
			this.enabled = true;
			this.delta = TimeSpan.Zero;
			this.rot = 0;
		}
		
		public void Draw(SpriteBatch batch)
		{
			batch.Draw(this.Texture, drawPosition, null, this.Color * fade, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
		}
		
		public void Update(GameTime gameTime)
		{
			if (this.enabled)
			{
				// position stays on the horizontal line through Center; the rotation below turns
				// that line to point along Angle.
				this.position.X += this.Speed;
				this.drawPosition = RotateVector2(this.position, MathHelper.ToRadians(this.Angle), this.Center);
				drawPosition = RotateVector2(this.drawPosition, this.rot, this.Center);
				// Speeds above 2.3 drop by 0.1 per update, so a start speed of 4.0 comes down to
				// 2.3 after about 17 updates; anything below is raised to 2.3.
				if (Speed > 2.3f)
					Speed -= 0.1f;
				else if (Speed < 2.3f)
					Speed = 2.3f;
				
				// State 0 counts elapsed time up to LifeTime; state 1 runs the fade and disables
				// the star when it ends.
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
						this.fade = this.animation.Position;
					}
					break;
				}
			}
		}
		
		// Rotates a point around the pivot by the given angle in radians
		private Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)
		{
			// Translate so the pivot is the origin, rotate, translate back; e.g. the point
			// (Center.X+10, Center.Y) at 90 degrees gives (Center.X, Center.Y+10).
			float cos = (float) Math.Cos(radians);
			float sin = (float) Math.Sin(radians);
			Vector2 p = new Vector2();
			p.X = point.X - pivot.X;
			p.Y = point.Y - pivot.Y;
			return new Vector2
			{
				X = (p.X * cos - p.Y * sin) + pivot.X,
				Y = (p.X * sin + p.Y * cos) + pivot.Y,
			};
		}
	}
}
