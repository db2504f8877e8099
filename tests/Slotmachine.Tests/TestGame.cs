using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Net;

namespace Slotmachine.Tests
{
	/// <summary>
	/// The program's own game, run under Xvfb (ALSOFT_DRIVERS=null) on one thread for all tests, since
	/// MonoGame's device and its queue of work for the UI thread belong to one thread. Each frame is 16 ms
	/// of game time; a script runs a step per frame, once the condition it yielded holds.
	/// </summary>
	public class TestGame : SlotmachineGame
	{
		/// <summary>
		/// Every game runs on the single thread that drains this queue.
		/// </summary>
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		static readonly string address;
		internal static readonly CasinoServer.Server Server;
		static readonly List<TestGame> games = new List<TestGame>();

		static TestGame()
		{
			// the stand-in casino server the games log in to
			int port = WithServer.FreePort();
			// The server keeps its accounts in a temporary file.
			Server = new CasinoServer.Server(port, Path.GetTempFileName());
			Server.Start();
			address = "http://127.0.0.1:" + port + "/";

			Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
			thread.IsBackground = true;
			thread.Start();
		}

		IEnumerator<Func<bool>> steps;
		Func<bool> waitFor;
		TimeSpan time;
		int frames;

		TestGame()
		{
			// With a variable step, Update runs once per loop, and the 16 ms frames come from
			// Update itself, not from the clock.
			IsFixedTimeStep = false;
		}

		public static void Play(Func<TestGame, IEnumerable<Func<bool>>> script, string server = null)
		{
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				work.Add(() =>
				{
					try
					{
						// Both addresses point to the one server, so no request leaves the
						// machine.
						CasinoClient.ServerAddress = CasinoClient.RandomAddress = server ?? address;
						// not disposed: that would end OpenAL for the games after it
						TestGame game = new TestGame();
						games.Add(game);
						game.steps = script(game).GetEnumerator();
						// Run returns only after Exit, when the script has run out or has thrown.
						game.Run();
					}
					catch (Exception e)
					{
						error = e;
					}
					done.Set();
				});
				// The calling thread blocks until the game on the work thread has ended.
				done.Wait();
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Runs the test in a started game, once it is logged in and idle.
		/// </summary>
		public static void Play(Action<TestGame> test)
		{
			Play(game => Once(game, test));
		}

		static IEnumerable<Func<bool>> Once(TestGame game, Action<TestGame> test)
		{
			yield return () => game.GameScreen.Idle;
			test(game);
		}

		protected override void Update(GameTime gameTime)
		{
			time += TimeSpan.FromMilliseconds(16);
			base.Update(Frame(16, time));
			// 30000 frames are 480 s of game time.
			if (++frames > 30000)
				throw new TimeoutException("the script waits for ever");
			// software rendering is slow: every thirtieth frame is drawn
			if (frames % 30 != 0)
				SuppressDraw();

			// A null step waits exactly one frame.
			if (waitFor == null || waitFor())
			{
				if (steps.MoveNext())
					waitFor = steps.Current;
				else
					Exit();
			}
		}

		public static GameTime Frame(double milliseconds, TimeSpan total = default(TimeSpan))
		{
			return new GameTime(total, TimeSpan.FromMilliseconds(milliseconds));
		}

		/// <summary>
		/// A tap at the point, as the manager makes it of a click, handed to the widget or to the manager.
		/// </summary>
		public static void Tap(IWidget widget, int x, int y)
		{
			Tap(widget.HandleInput, x, y);
		}

		public void Tap(int x, int y)
		{
			Tap(Manager.HandleInput, x, y);
		}

		/// <summary>
		/// A finger lifted at the point, together with the tap gesture the manager would derive
		/// from it.
		/// </summary>
		static void Tap(Action<TouchCollection, List<GestureSample>> handleInput, int x, int y)
		{
			Vector2 p = new Vector2(x, y);
			handleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, p) }),
				new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, p, Vector2.Zero, Vector2.Zero, Vector2.Zero) });
		}
	}
}
