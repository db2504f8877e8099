using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Timer;

namespace Vellalia.Objects
{
	/// <summary>
	/// A symbol's win animation: a loop of frames, then the symbol is left out for a moment
	/// </summary>
	public abstract class SlotAnimation
	{
		private TimeSpan loopTime;
		private TimeSpan elapsed;
		private bool enabled;
		protected SimpleTimer loopwait = new SimpleTimer();
		public bool isLoaded;

		public bool IsLoaded { get { return isLoaded; } }

		public virtual bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				elapsed = TimeSpan.Zero;
				loopwait.Stop();
			}
		}

		/// <param name="frames">Frames of a loop at 25 frames a second</param>
		public SlotAnimation(int frames)
		{
			loopTime = TimeSpan.FromMilliseconds(frames * 40);
		}

		public virtual void Update(GameTime gameTime)
		{
			loopwait.Update(gameTime);
			if (loopwait.Enabled) return;

			elapsed += gameTime.ElapsedGameTime;
			if (elapsed >= loopTime)
			{
				elapsed = TimeSpan.Zero;
				loopwait.Start(TimeSpan.FromMilliseconds(200));
			}
		}

		public virtual void LoadContent(ContentManager content)
		{
			isLoaded = true;
		}

		public virtual void ReleaseContent()
		{
			isLoaded = false;
		}

		public abstract void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch);
	}
}
