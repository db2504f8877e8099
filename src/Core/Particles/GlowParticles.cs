/*
 * Places 40 gold glows at random points over the reels, each with a random start delay under one
 * second, then starts them and shows them.
 */
using System;
using Microsoft.Xna.Framework;

using Vellalia.Core.Interfaces;
using Vellalia.Core.RNG;

namespace Vellalia.Core.Particles
{
	/// <summary>
	/// Glows twinkling over the reels on a big win.
	/// </summary>
	public class GlowParticles : GlitterEffects
	{
		public GlowParticles(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		/// <summary>
		/// These methods hide the base methods rather than override them, so the changes to Visible
		/// happen only when called through a GlowParticles reference.
		/// </summary>
		public new void Start()
		{
			for (int i = 0; i < 40; i++)
			{
				AddStillLoop(new Vector2(CasinoRNG.GetNumberRange(76, 1170), CasinoRNG.GetNumberRange(41, 573)),
					TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(0, 1000)), Color.Gold);
			}
			base.Start();
			Visible = true;
		}

		public new void Stop()
		{
			base.Stop();
			Visible = false;
		}
	}
}
