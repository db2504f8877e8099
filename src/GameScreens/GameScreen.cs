using Microsoft.Xna.Framework;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;

namespace Vellalia.GameScreens
{
	public class GameScreen : Widget
	{
		public GameScreen(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		public void StartParticlesTouch(Vector2 position)
		{
		}
	}
}
