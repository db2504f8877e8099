/*
 * Builds a ring of ParticleStar objects around one centre and runs them as a group. Start spreads
 * count stars evenly over 360 degrees, each copying the system's colour, blend, layer and scale;
 * Update waits out a delay counted in frames, then advances the stars and drops finished ones, and
 * the system disables itself once none are left. Draw stays silent through the delay and for one
 * frame after it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Animation;

namespace Vellalia.Core.Particles
{
	public class ParticleStarSystem
	{
		private bool enabled = false;
		private List<ParticleStar> particles = new List<ParticleStar>();
		private int delay = 0;
		
		public Color ParticleColor = Color.White;
		public bool ParticleBlendAdditive = false;
		public int ParticleLayer = 0;
		public float Scale = 1.0f;
		
		public bool Enabled
		{
			get { return enabled; }
		}
		
		public void Start(Vector2 center, Texture2D texture, int count, int delay)
		{
			// count 8 gives part 45, so the stars get angles 45, 90, ..., 360; count 0 creates no
			// stars and the system turns off at its first update after the delay.
			float part = 360.0f / count;
			float angle = part;
			
			this.delay = delay;
			
			for (int i = 0; i < count; i++)
			{
				// This overload uses fixed values: a 560 ms life time and a start speed of 4.0,
				// which each star eases down to 2.3.
				this.AddParticle(texture, center, angle, TimeSpan.FromMilliseconds(560), 4.0f);
				angle += part;
			}
			
			this.enabled = true;
			
		}
		
		// To customize patricles behavior
		public void Start(Vector2 center, Texture2D texture, int count, int delay, TimeSpan lifeTime, float speed)
		{
			float part = 360.0f / count;
			float angle = part;
			
			this.delay = delay;
			
			for (int i = 0; i < count; i++)
			{
				this.AddParticle(texture, center, angle, lifeTime, speed);
				angle += part;
			}
			
			this.enabled = true;
			
		}
		
		public void Update(GameTime gameTime)
		{
			if (this.enabled)
			{
				if (this.delay > 0)
				{
					this.delay--;
					return;
					
				}
				List<ParticleStar> particlesToRemove = new List<ParticleStar>();
				
				for (int i = 0; i < particles.Count; i++)
				{
					if (this.particles[i].Enabled)
					{
						this.particles[i].Update(gameTime);
						if (!particles[i].Enabled)
							particlesToRemove.Add(particles[i]);
					}
				}
				for (int i = 0; i < particlesToRemove.Count; i++)
				{
					this.particles.Remove(particlesToRemove[i]);
				}
				
				this.enabled = particles.Count > 0;
			}
		}
		
		public void Draw(SpriteBatch batch)
		{
			if (this.enabled)
			{
				if (this.delay > 0)
					return;
				// When Update runs before Draw each frame, skipping the frame where delay hits 0
				// means stars are drawn only after their Update has set drawPosition.
				if (this.delay == 0)
				{
					this.delay = -1;
					return;
				}
				for (int i = 0; i < particles.Count; i++)
				{
					if (this.particles[i].Enabled)
						this.particles[i].Draw(batch);
				}
			}
		}
		
		protected void AddParticle(Texture2D texture, Vector2 center, float angle, TimeSpan lifeTime, float speed)
		{
			ParticleStar item = new ParticleStar();
			item.Texture	= texture;
			item.Center	 	= center;
			item.Angle 		= angle;
			item.LifeTime 	= lifeTime;
			item.Color		= this.ParticleColor;
			item.BlendAdditive = this.ParticleBlendAdditive;
			// These values are copied when each star is created, so changing them after Start
			// leaves existing stars unchanged.
			item.Layer		= this.ParticleLayer;
			item.Scale		= this.Scale;
			item.Speed      = speed;
			item.Start();
			
			this.particles.Add(item);
		}
	}
}
