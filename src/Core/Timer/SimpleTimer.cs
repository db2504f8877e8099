/*
 * One-shot frame-driven timer: Start arms it, and each Update adds the frame's elapsed time as a
 * fraction of the duration. When that fraction reaches 1, Finished is set and OnFinished fires
 * once. The next Update then clears Enabled.
 */
using System;

using Microsoft.Xna.Framework;

namespace Vellalia.Core.Timer
{
	public class SimpleTimer
	{
		private TimeSpan duration = TimeSpan.Zero;

		/// <summary>
		/// Progress fraction from 0 toward 1, capped at 1 when the timer finishes.
		/// </summary>
		private float delta = 0f;
		private bool enabled = false;
		private bool finished = false;

		public bool Enabled { get { return enabled; } }
		public bool Finished { get { return finished; } }

		public event EventHandler OnFinished;


		public void Start(TimeSpan duration)
		{
			// Ignored while running and unfinished, so a running timer cannot be restarted midway.
			if (!enabled || finished)
			{
				delta = 0;
				this.duration = duration;
				finished = false;
				enabled = true;
			}
		}

		public void Stop()
		{
			if (enabled)
			{
				enabled = false;
			}
		}


		public void Update(GameTime gameTime)
		{
			if (enabled)
			{
				if (finished)
				{
					enabled = false;
				}
				else
				{

					if (!UpdateTimer(gameTime, duration))
					{
						finished = true;
						if (OnFinished != null)
						{
							OnFinished(this, EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets progress only; the enabled and finished flags stay as they are.
		/// </summary>
		public void Reset()
		{
			delta = 0;
		}


		protected bool UpdateTimer(GameTime gameTime, TimeSpan time)
		{

			float tmpDelta = 0f;
			// A zero duration finishes on the first Update. Example: 16 ms frames with a 500 ms
			// duration add 0.032 each, reaching 1 at about the 32nd frame.
			if (time.Equals(TimeSpan.Zero))
			{
				tmpDelta = 1f;
			}
			else
			{
				tmpDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			}

			delta += tmpDelta;

			if (delta >= 1f)
			{
				delta = 1f;
				return false;
			}

			return true;
		}
	}
}
