/*
 * Runs a batch of falling confetti pieces as a widget: each Start call creates one
 * ParticleConfetti with the loaded texture and adds it to a list, and both StartRandom overloads
 * call Start ninety times at random spots above the top edge. Update advances every live piece,
 * removes those that have finished and clears the enabled flag once the list is empty, while Draw
 * renders the remaining pieces in one sprite batch. LoadContent must run before Start, since each
 * piece keeps the texture held at the moment it is created.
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
using Vellalia.Core.RNG;

namespace Vellalia.Core.Particles
{
	public class ConfettiEffects : Widget
	{
		/// <summary>
		/// Set by Start and cleared by Update once no pieces remain, or by Stop; while it is false,
		/// Update and Draw skip the list entirely.
		/// </summary>
		private bool enabled = false;
		private List<ParticleConfetti> items = new List<ParticleConfetti>();
		private Texture2D texture = null;

		public string TextureParticleName = "Textures/particleConfetti";
		

		public ConfettiEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		public void Start(Vector2 position, int delay, float scale, Color color)
		{
			ParticleConfetti confetti = new ParticleConfetti();
			confetti.Texture = texture;
			confetti.Color = color;
			confetti.Scale = scale;
			confetti.Position = position;
			confetti.LifeTime = TimeSpan.FromSeconds(7);
			confetti.Start();
			this.items.Add(confetti);
			
			this.enabled = true;
		}
		
		public void StartRandom()
		{
			Color[] colors ={ Color.Blue,Color.Yellow,Color.Red,Color.Fuchsia,Color.White,Color.Lime };
			for (int i = 0; i < 90; i++)
			{
				// Y is the negated random value, so each piece starts above the top edge and falls
				// into view.
				Vector2 position = new Vector2(0,-CasinoRNG.GetNumberRange(30,400));
				position.X = CasinoRNG.GetNumberRange(0, 800);
				this.Start(position, CasinoRNG.GetNumberRange(0,100), 1.0f, colors[CasinoRNG.GetNumberRange(0, colors.Length)]);
			}
		}
		public void StartRandom(Color color)
		{
			for (int i = 0; i < 90; i++)
			{
				Vector2 position = new Vector2(0,-CasinoRNG.GetNumberRange(30,400));
				position.X = CasinoRNG.GetNumberRange(0, 800);
				this.Start(position, CasinoRNG.GetNumberRange(0,100), 1.0f, color);
			}
		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>(TextureParticleName);
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				List<ParticleConfetti> itemsToRemove = new List<ParticleConfetti>();
				for (int i = 0; i < this.items.Count; i++)
				{
					if (this.items[i].Enabled)
					{
						this.items[i].Update(gameTime);
						if (!this.items[i].Enabled)
							itemsToRemove.Add(this.items[i]);
					}
				}
				// Removal waits until after the update loop so the list is not shrunk while it is
				// being indexed.
				for (int i = 0; i < itemsToRemove.Count; i++)
				{
					this.items.Remove(itemsToRemove[i]);
				}

				this.enabled = this.items.Count > 0;
			}
			
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			this.Draw(spriteBatch, 0);
		}
		
		public void Stop()
		{
			enabled = false;
			items.Clear();
			// Hides the widget through Visible; Start does not set Visible back.
			Visible = false;
		}
		
		protected void Draw(SpriteBatch batch, int layer)
		{
			if (this.enabled)
			{
				batch.Begin();
				try
				{
					for (int i = 0; i < this.items.Count; i++)
					{
						if (this.items[i].Enabled)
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
