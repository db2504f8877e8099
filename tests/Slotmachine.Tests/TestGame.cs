using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core;
using Vellalia.Core.Interfaces;

namespace Slotmachine.Tests
{
	/// <summary>
	/// One game, never run, with a graphics device and the real widget manager, for tests
	/// whose widgets load content (run under Xvfb with ALSOFT_DRIVERS=null).
	/// </summary>
	public class TestGame : Game
	{
		static TestGame instance;

		public static WidgetManager Manager
		{
			get
			{
				if (instance == null)
					instance = new TestGame();
				return instance.manager;
			}
		}

		WidgetManager manager;

		TestGame()
		{
			IGraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			graphics.CreateDevice();
			manager = new WidgetManager(this);
		}

		/// <summary>
		/// A frame of the given length.
		/// </summary>
		public static GameTime Frame(double milliseconds)
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
		}

		/// <summary>
		/// A click at the virtual point as the manager hands it: the tap, then a frame without one.
		/// </summary>
		public static void Tap(IWidget widget, int x, int y)
		{
			Vector2 p = new Vector2(x, y);
			widget.HandleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, p) }),
				new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, p, Vector2.Zero, Vector2.Zero, Vector2.Zero) });
			widget.HandleInput(new TouchCollection(new TouchLocation[0]), new List<GestureSample>());
		}
	}
}
