/*
 * Emits a gold star burst every 80 ms at a random point of an 802 by 308 area, for the time given
 * to Start. Bursts already running keep being updated and drawn until each one disables itself and
 * is removed from the list.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Vellalia.Core.Interfaces;
using Vellalia.Core.RNG;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.Particles
{
	/// <summary>
	/// Star bursts over the feature dialog (802x308 from EmitterPosition), drawn inside the dialog's batch.
	/// </summary>
	public class DialogParticleEffects : Widget
	{
		private Texture2D texture = null;
		private List<ParticleStarSystem> items = new List<ParticleStarSystem>();
		/// <summary>
		/// Emission time left; bursts already made keep running after it reaches zero.
		/// </summary>
		private TimeSpan remaining = TimeSpan.Zero;
		/// <summary>
		/// Time until the next burst; zero makes the first burst come on the next Update.
		/// </summary>
		private TimeSpan next = TimeSpan.Zero;

		public Vector2 EmitterPosition;

		public DialogParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Textures/particle");
		}

		public override void UnLoadContent()
		{
			texture = null;
			items.Clear();
			remaining = TimeSpan.Zero;
		}

		public void Start(TimeSpan duration)
		{
			remaining = duration;
			next = TimeSpan.Zero;
		}

		public override void Update(GameTime gameTime)
		{
			if (remaining > TimeSpan.Zero)
			{
				remaining -= gameTime.ElapsedGameTime;
				next -= gameTime.ElapsedGameTime;
				// next restarts at 80 ms instead of carrying the overshoot. At 60 frames a second
				// a burst therefore comes every fifth frame, and a one-second Start gives about 12
				// bursts.
				if (next <= TimeSpan.Zero)
				{
					next = TimeSpan.FromMilliseconds(80);
					ParticleStarSystem system = new ParticleStarSystem();
					system.ParticleColor = Color.Gold;
					system.Start(EmitterPosition + new Vector2(CasinoRNG.GetNumberRange(0, 802), CasinoRNG.GetNumberRange(0, 308)), texture, 12, 0);
					items.Add(system);
				}
			}
			foreach (ParticleStarSystem system in items)
			{
				system.Update(gameTime);
			}
			items.RemoveAll(s => !s.Enabled);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			foreach (ParticleStarSystem system in items)
			{
				system.Draw(spriteBatch);
			}
		}
	}
}
