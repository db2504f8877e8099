/*
 * Owns the top-level widgets and drives each frame. Update advances the shared timers and sound,
 * turns the mouse into touch input and a tap gesture, passes that input to active widgets and then
 * updates the widgets that need it. Draw and PostRender walk the visible widgets in the order they
 * were added. It also tracks which widget holds the focus and keeps named content managers,
 * created with the game's content root unless made otherwise.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Sound;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;

namespace Vellalia.Core
{
	public class WidgetManager : IWidgetManager
	{
		private Game game;
		private List<IWidget> widgets = new List<IWidget>();
		/// <summary>
		/// A copy of the widget list used while iterating, so a widget may add or remove widgets
		/// during its update or input handling without breaking the loop. HandleInput and Update
		/// both use it, one after the other.
		/// </summary>
		private List<IWidget> updateList = new List<IWidget>();
		private IWidget focusedWidget;
		private TimerController timer = new TimerController();
		private SoundManager soundManager = new SoundManager();
		private Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();
		/// <summary>
		/// Volatile, so a value written on one thread is seen by reads on another.
		/// </summary>
		private volatile bool inGameLoading;
		/// <summary>
		/// Mouse state from the previous frame, compared against the current one to find presses
		/// and releases.
		/// </summary>
		private MouseState oldMouseState;

		public WidgetManager(Game game)
		{
			this.game = game;
			CreateContent("default", game.Content.RootDirectory);
		}

		#region Widgets
		public void AddWidget(IWidget widget)
		{
			// Adding a widget that is already present does nothing, so AddedToManager runs only
			// once.
			if (!widgets.Contains(widget))
			{
				widgets.Add(widget);
				widget.AddedToManager();
			}
		}

		public void RemoveWidget(IWidget widget)
		{
			if (widgets.Remove(widget))
				widget.RemovedFromManager();
			// A removed widget that held the focus loses it without a KillFocus call.
			if (focusedWidget == widget)
				focusedWidget = null;
		}

		public IWidget FocusedWidget
		{
			get { return focusedWidget; }
		}

		public void FocusWidget(IWidget widget)
		{
			// Focusing the current widget again does nothing. Passing null calls KillFocus on the
			// old widget and leaves no widget focused.
			if (focusedWidget != widget)
			{
				if (focusedWidget != null)
					focusedWidget.KillFocus();
				focusedWidget = widget;
				if (focusedWidget != null)
					focusedWidget.SetFocus();
			}
		}
		#endregion

		#region Content
		public void CreateContent(string name, string rootDirectory)
		{
			lock (contents)
			{
				// An existing name keeps its first content manager and root; a new root for it is
				// ignored.
				if (!contents.ContainsKey(name))
					contents.Add(name, new ContentManager(game.Services, rootDirectory));
			}
		}

		/// <summary>
		/// The content manager of that name; one rooted at the game's content is made where none is.
		/// </summary>
		public ContentManager ContentByName(string name)
		{
			// The lock is re-entrant, so the nested lock in CreateContent does not block.
			lock (contents)
			{
				CreateContent(name, game.Content.RootDirectory);
				return contents[name];
			}
		}
		#endregion

		#region Properties
		public ITimerController Timer
		{
			get { return timer; }
		}

		public SoundManager SoundManager
		{
			get { return soundManager; }
		}

		public Rectangle ScreenRect
		{
			// The virtual screen size rather than the window's: 1280 by 768 with the default
			// settings.
			get { return new Rectangle(0, 0, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight); }
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return game.GraphicsDevice; }
		}

		public Game Game
		{
			get { return game; }
		}

		public bool InGameLoading
		{
			get { return inGameLoading; }
			set { inGameLoading = value; }
		}

		/// <summary>
		/// Win animations are loaded for each win and released after it, as the slot machine
		/// unloads their content when a win is over.
		/// </summary>
		public bool IsLowMemoryDevice
		{
			get { return true; }
		}
		#endregion

		#region Frame
		public void Update(GameTime gameTime)
		{
			timer.Update(gameTime);
			soundManager.Update(gameTime);

			List<GestureSample> gestures = new List<GestureSample>();
			// Input is read and dispatched before the widgets update, so each update already sees
			// this frame's taps.
			HandleInput(ReadMouse(gameTime, gestures), gestures);

			updateList.Clear();
			updateList.AddRange(widgets);
			foreach (IWidget widget in updateList)
			{
				if (widget.NeedUpdate)
					widget.Update(gameTime);
			}
		}

		public void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			updateList.Clear();
			updateList.AddRange(widgets);
			foreach (IWidget widget in updateList)
			{
				if (widget.IsActive)
					widget.HandleInput(touchState, gestures);
			}
		}

		public void PostRender(SpriteBatch spriteBatch)
		{
			foreach (IWidget widget in widgets)
			{
				if (widget.Visible)
					widget.PostRender(spriteBatch);
			}
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			foreach (IWidget widget in widgets)
			{
				if (widget.Visible)
					widget.Draw(spriteBatch);
			}
		}

		/// <summary>
		/// The desktop has no touch panel: the left mouse button is the finger,
		/// and a click is a tap.
		/// </summary>
		protected TouchCollection ReadMouse(GameTime gameTime, List<GestureSample> gestures)
		{
			MouseState mouseState = Mouse.GetState();
			Vector2 position = new Vector2(mouseState.X, mouseState.Y);
			bool down = mouseState.LeftButton == ButtonState.Pressed;
			bool wasDown = oldMouseState.LeftButton == ButtonState.Pressed;
			// Stored before the returns, so every frame compares with the frame before it.
			oldMouseState = mouseState;

			// A held button reports Pressed on its first frame and Moved after that, always with
			// touch id 1.
			if (down)
				return new TouchCollection(new TouchLocation[] { new TouchLocation(1, wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed, position) });

			// A release gives a tap at the release point, even after dragging, together with a
			// Released touch.
			if (wasDown)
			{
				gestures.Add(new GestureSample(GestureType.Tap, gameTime.TotalGameTime, position, Vector2.Zero, Vector2.Zero, Vector2.Zero));
				return new TouchCollection(new TouchLocation[] { new TouchLocation(1, TouchLocationState.Released, position) });
			}

			return new TouchCollection(new TouchLocation[0]);
		}
		#endregion
	}
}
