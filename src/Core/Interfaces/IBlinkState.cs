/*
 * Contract for an on/off blink that is advanced by Update calls.
 */
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Interfaces
{
	public interface IBlinkState
	{
		bool State { get; }
		bool Enabled { get; set; }
		float StatePosition { get; }
		void Update(GameTime gameTime);
	}
}
