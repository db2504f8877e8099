/*
 * Services a manager offers its widgets: the focused widget and a way to move the focus, removal,
 * named content managers, shared timers and sound, the screen size, the graphics device, the game
 * and loading flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Vellalia.Core.Sound;

namespace Vellalia.Core.Interfaces
{
	public interface IWidgetManager
	{
		IWidget FocusedWidget { get; }
		void FocusWidget(IWidget widget);
		void RemoveWidget(IWidget widget);

		void CreateContent(string name, string rootDirectory);
		ContentManager ContentByName(string name);

		ITimerController Timer { get; }
		SoundManager SoundManager { get; }

		Rectangle ScreenRect { get; }
		GraphicsDevice GraphicsDevice { get; }
		Game Game { get; }

		bool InGameLoading { get; set; }
		bool IsLowMemoryDevice { get; }
	}
}
