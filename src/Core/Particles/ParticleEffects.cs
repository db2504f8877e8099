/*
 * Plays burst effects as a widget: each Start call builds a ParticleStarSystem, a
 * ParticleGlowEffect or both at one point and adds them to two lists this class owns. Update
 * advances every live system and glow, drops those that have finished and keeps running while
 * either list has entries. Draw makes two sprite batch passes, normal alpha blending first and
 * additive blending second, and in each pass draws only the effects whose layer matches and whose
 * blend flag fits that pass, glows before stars. LoadContent must run first because Start hands
 * the current textures to the new effects.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Animation;
using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Core.Particles
{
	public class ParticleEffects : Widget
	{
		private bool enabled = false;
		private Texture2D textureParticle = null;
		private Texture2D textureParticleGlow = null;
		private List<ParticleStarSystem> items = new List<ParticleStarSystem>();
		private List<ParticleGlowEffect> glows = new List<ParticleGlowEffect>();
		
		public string ParticleTextureName		= "Textures/particle";

		public ParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		/// <summary>
		/// Starts a star burst and a glow in the same colour and scale, both waiting the same
		/// delay.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, float scale, Color color)
		{
			ParticleStarSystem system = new ParticleStarSystem();
			system.ParticleColor = color;
			system.Scale = scale;
			system.Start(new Vector2(position.X, position.Y), textureParticle, count, delay);
			this.items.Add(system);

			ParticleGlowEffect effect = new ParticleGlowEffect();
			effect.Color = color;
			effect.Scale = scale;
			effect.Start(position, textureParticleGlow, delay);
			this.glows.Add(effect);
			
			this.enabled = true;
		}
		
		/// <summary>
		/// Passes a custom life time and speed to the star system only; the glow keeps its own
		/// fixed timing.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, float scale, Color color,TimeSpan lifeTime,float speed)
		{
			ParticleStarSystem system = new ParticleStarSystem();
			system.ParticleColor = color;
			system.Scale = scale;
			system.Start(new Vector2(position.X, position.Y), textureParticle, count, delay,lifeTime,speed);
			this.items.Add(system);

			ParticleGlowEffect effect = new ParticleGlowEffect();
			effect.Color = color;
			effect.Scale = scale;
			effect.Start(position, textureParticleGlow, delay);
			this.glows.Add(effect);
			
			this.enabled = true;
		}

		/// <summary>
		/// Effects created here keep the default white colour, normal blending and layer 0.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, bool useParticle, bool useGlow, float scale)
		{
			if (useParticle)
			{
				ParticleStarSystem system = new ParticleStarSystem();
				system.Scale = scale;
				system.Start(position, textureParticle, count, delay);
				this.items.Add(system);
			}

			if (useGlow)
			{
				ParticleGlowEffect effect = new ParticleGlowEffect();
				effect.Scale = scale;
				effect.Start(position, textureParticleGlow, delay);
				this.glows.Add(effect);
			}

			// The flag is replaced rather than combined, so a call with both flags false stops
			// Update and Draw for effects already in the lists until another Start sets it again.
			this.enabled = useParticle || useGlow;
		}
		
		public void Start(Vector2 position, int count, int delay, bool useParticle, Color particleColor, bool particleBlendAdditive, bool useGlow, Color glowColor, bool glowBlendAddtive, int layer, float scale)
		{
			if (useParticle)
			{
				ParticleStarSystem system = new ParticleStarSystem();
				system.Scale = scale;
				system.ParticleColor = particleColor;
				system.ParticleBlendAdditive = particleBlendAdditive;
				system.ParticleLayer = layer;
				system.Start(position, textureParticle, count, delay);
				this.items.Add(system);
			}

			if (useGlow)
			{
				ParticleGlowEffect effect = new ParticleGlowEffect();
				effect.Scale = scale;
				effect.Color = glowColor;
				effect.BlendAdditive = glowBlendAddtive;
				effect.Layer = layer;
				// Only this overload shifts the glow 40 pixels up and left of the given position.
				effect.Start(new Vector2(position.X-40f,position.Y-40f), textureParticleGlow, delay);
				this.glows.Add(effect);
			}

			this.enabled = useParticle || useGlow;
		}

		public override void LoadContent(ContentManager content)
		{
			this.textureParticle = content.Load<Texture2D>(ParticleTextureName);
			// The glow texture name is fixed, whereas ParticleTextureName can be changed before
			// LoadContent runs.
			this.textureParticleGlow = content.Load<Texture2D>("Textures/particleglow");
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				List<ParticleStarSystem> itemsToRemove = new List<ParticleStarSystem>();
				for (int i = 0; i < this.items.Count; i++)
				{
					if (this.items[i].Enabled)
					{
						this.items[i].Update(gameTime);
						if (!this.items[i].Enabled)
							itemsToRemove.Add(this.items[i]);
					}
				}
				for (int i = 0; i < itemsToRemove.Count; i++)
				{
					this.items.Remove(itemsToRemove[i]);
				}

				List<ParticleGlowEffect> glowsToRemove = new List<ParticleGlowEffect>();
				for (int i = 0; i < this.glows.Count; i++)
				{
					if (this.glows[i].Enabled)
					{
						this.glows[i].Update(gameTime);
						if (!this.glows[i].Enabled)
							glowsToRemove.Add(this.glows[i]);
					}
				}
				for (int i = 0; i < glowsToRemove.Count; i++)
				{
					this.glows.Remove(glowsToRemove[i]);
				}

				// Stays on while either list still holds an effect.
				this.enabled = this.items.Count > 0 || this.glows.Count > 0;
			}
			
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// This override always draws layer 0; effects started on other layers are drawn only
			// through the protected overload.
			this.Draw(spriteBatch, 0);
		}
		
		public void Stop()
		{
			enabled = false;
			items.Clear();
			glows.Clear();
			// Hides the widget through Visible; later Start calls do not set Visible back.
			Visible = false;
		}
		
		protected void Draw(SpriteBatch batch, int layer)
		{
			if (this.enabled)
			{
				batch.Begin();
				try
				{
					for (int i = 0; i < this.glows.Count; i++)
					{
						if (this.glows[i].Enabled && !this.glows[i].BlendAdditive && this.glows[i].Layer == layer)
							this.glows[i].Draw(batch);
					}

					for (int i = 0; i < this.items.Count; i++)
					{
						if (this.items[i].Enabled && !this.items[i].ParticleBlendAdditive && this.items[i].ParticleLayer == layer)
							this.items[i].Draw(batch);
					}
				}
				finally
				{
					batch.End();
				}
				// Second pass for effects flagged additive, so their colours add to what is
				// already drawn.
				batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				try
				{
					for (int i = 0; i < this.glows.Count; i++)
					{
						if (this.glows[i].BlendAdditive && this.glows[i].Layer == layer)
							this.glows[i].Draw(batch);
					}

					for (int i = 0; i < this.items.Count; i++)
					{
						if (this.items[i].Enabled && this.items[i].ParticleBlendAdditive && this.items[i].ParticleLayer == layer)
							this.items[i].Draw(batch);
					}
				}
				finally
				{
					batch.End();
				}
			}
		}
		
	}
}
