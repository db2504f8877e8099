/*
 * For four seconds after StartWin, sets off a burst every 250 ms at a random screen point in one
 * of six colours. Update always drives the base effect, so the bursts fade out after emission
 * stops.
 */
using System;
using Microsoft.Xna.Framework;

using Vellalia.Core.Interfaces;
using Vellalia.Core.RNG;

namespace Vellalia.Core.Particles
{
	/// <summary>
	/// Bursts at random points over the screen for a few seconds after a big win.
	/// </summary>
	public class ParticleFireWorks : ParticleEffects
	{
		private static readonly Color[] colors = { Color.Gold, Color.Red, Color.Lime, Color.Cyan, Color.Fuchsia, Color.White };
		private TimeSpan remaining = TimeSpan.Zero;
		private TimeSpan next = TimeSpan.Zero;

		public ParticleFireWorks(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		public void StartWin()
		{
			remaining = TimeSpan.FromSeconds(4);
			next = TimeSpan.Zero;
			Visible = true;
		}

		public new void Stop()
		{
			// Zeroed before the base stop, so the next Update emits no new burst.
			remaining = TimeSpan.Zero;
			base.Stop();
		}

		public override void Update(GameTime gameTime)
		{
			if (remaining > TimeSpan.Zero)
			{
				remaining -= gameTime.ElapsedGameTime;
				next -= gameTime.ElapsedGameTime;
				if (next <= TimeSpan.Zero)
				{
					// At 60 frames a second this gives about 16 bursts over the four seconds.
					next = TimeSpan.FromMilliseconds(250);
					Start(new Vector2(CasinoRNG.GetNumberRange(100, manager.ScreenRect.Width - 100), CasinoRNG.GetNumberRange(60, 560)),
						24, 0, 1.0f, colors[CasinoRNG.GetNumberRange(0, colors.Length)]);
				}
			}
			base.Update(gameTime);
		}
	}
}
