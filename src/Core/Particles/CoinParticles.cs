/*
 * Starts 90 coin particles at once, each at a random x across the screen width and 30 to 399
 * pixels above the top edge, then shows the effect.
 */
using Microsoft.Xna.Framework;

using Vellalia.Core.Interfaces;
using Vellalia.Core.RNG;

namespace Vellalia.Core.Particles
{
	/// <summary>
	/// Coins raining over the screen on a big win.
	/// </summary>
	public class CoinParticles : ConfettiEffects
	{
		public CoinParticles(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			TextureParticleName = "Moon/Textures/Win/coin";
		}

		public void Start()
		{
			for (int i = 0; i < 90; i++)
			{
				Start(new Vector2(CasinoRNG.GetNumberRange(0, manager.ScreenRect.Width), -CasinoRNG.GetNumberRange(30, 400)), 0, 1.0f, Color.White);
			}
			Visible = true;
		}
	}
}
