/*
 * Named countdown that adds up elapsed game time while its owner calls Update, and clears Enabled
 * once that time reaches the duration. Update never sets Finished: SetState sets it, while Start
 * and ResetState clear it, so the owner decides when a run counts as finished.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Timer
{
	class Timer
	{
		internal TimeSpan duration;

		private string name;
		private bool enabled;
		private bool neverStarted = true;
		private TimeSpan timePast;


		public bool Enabled
		{
			get { return enabled; }
		}
		internal bool Finished { get; set; }

		public TimeSpan TimeLeft
		{
			get { return duration - timePast; }
		}

		public string Name
		{
			get { return name; }
		}

		public bool NeverStarted
		{
			get { return neverStarted; }
		}

		internal void Update(GameTime gameTime)
		{
			// There is no enabled check here, so time keeps adding up unless the caller skips
			// stopped timers; once it passes duration, TimeLeft becomes negative.
			timePast += gameTime.ElapsedGameTime;

			if (timePast.CompareTo(duration) >= 0)
			{
				enabled = false;
			}
		}


		public Timer(string name, TimeSpan duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public void Start()
		{
			enabled = true;
			this.Finished = false;
			timePast = TimeSpan.Zero;
			neverStarted = false;
		}

		public void Stop()
		{
			enabled = false;
		}

		// just resets all states
		public void ResetState()
		{
			// timePast is left unchanged, so TimeLeft keeps the previous run's value until Start
			// resets it.
			enabled = false;
			neverStarted = true;
			this.Finished = false;
		}

		// set timer to finished without running it
		public void SetState()
		{
			enabled = false;
			neverStarted = false;
			Finished = true;
		}
	}
}
