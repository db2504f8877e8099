/*
 * Moves a Position value between 0 and 1 over a duration, forward or backward, with one Update
 * call per frame. Subclasses read Position in DoUpdateAnimation to compute their frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Animation
{
	public class TimeBasedAnimation
	{
		private float animationPosition = 0;
		private int animationDirection = 1;
		private bool enabled = false; 
		private TimeSpan duration = TimeSpan.Zero;
		private bool finished = false;
		
		public float Position {
			get { return animationPosition; }
		}
		
		public int Direction {
			get { return animationDirection; }
		}
		
		public bool Enabled {
			get { return enabled; }
		}
		
		public bool Finished {
			get { return finished; }
		}
		
		public event EventHandler OnFinished;
		
		/// <summary>
		/// Calls made while the animation is running are ignored. A positive dir starts at 0 and
		/// climbs; any other dir starts at 1 and falls.
		/// </summary>
		public void Start(TimeSpan duration, int dir = 1) {
			if (!this.enabled) {
				this.duration = duration;
				this.animationDirection = dir;
				if (dir > 0)
					this.animationPosition = 0;
				else
					this.animationPosition = 1.0f;
				this.finished = false;
				this.enabled = true;
			}
		}
		
		public void Stop() {
			if (enabled) {
				this.enabled = false;
			}
		}
		
		public void Update(GameTime gameTime) {
			if (this.enabled) {
				// Finishing takes two frames: the frame that reaches the end raises OnFinished,
				// and the following Update only clears Enabled.
				if (this.finished) {
					this.enabled = false;
					return;
				}
				bool success = this.UpdateAnimation(gameTime, duration, animationDirection);
				if (!success) {
					this.finished = true;
					if (OnFinished != null)
						OnFinished(this, EventArgs.Empty);
				}
				// Runs even on the finishing frame, so subclasses compute their result from the
				// clamped end value.
				DoUpdateAnimation(gameTime);
			}
		}
		
		/// <summary>
		/// Only moves Position; Enabled, Finished and Direction are left unchanged.
		/// </summary>
		public void Reset(int dir) {
			if (dir > 0) {
				animationPosition = 0.0f;
			} else {
				animationPosition = 1.0f;
			}
		}
		
		protected bool UpdateAnimation(GameTime gameTime, TimeSpan time, int dir) {
			float scale;
			if (time == TimeSpan.Zero) {
				scale = 1.0f;
			} else {
				// The step is the elapsed share of the duration, so 16 ms of a 500 ms animation
				// adds 0.032. A zero duration completes in one step.
				scale = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			}
			animationPosition += scale * dir;
			// check if animation is finished
			if ((dir < 0 && animationPosition <= 0) || (dir > 0 && animationPosition >= 1)) {
				if (dir > 0)
					animationPosition = 1.0f;
				else
					animationPosition = 0;
				// Returns false once the end is reached and Position has been clamped to it.
				return false;
			}
			return true;
		}
		
		protected virtual void DoUpdateAnimation(GameTime gameTime) {
		}		
	}
}
