/*
 * Drives a blinking on/off flag from a timed animation that is restarted every 300 ms. Setting
 * Enabled resets State to false and starts or stops the animation. Each Update call, while
 * enabled, advances the animation. Whenever the animation reports it is no longer enabled, Update
 * restarts it with the opposite direction and flips State. StatePosition exposes the animation's
 * progress, or 0 while blinking is off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;

namespace Vellalia.Core.UI
{
    public class BlinkState : IBlinkState
    {
        private IWidgetManager manager;
        private bool enabled = false;

		private TimeBasedAnimation aniState =  new TimeBasedAnimation();
        private bool state = false;

        public bool State
        {
            get { return state; }
        }

        public BlinkState(IWidgetManager manager)
        {
			this.manager = manager;
        }

        public bool Enabled
        {
            get {return enabled;}
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Every enable or disable starts from State false, so re-enabled blinking
                    // always begins in the same phase.
                    state = false;

                    if (enabled)
                        aniState.Start(TimeSpan.FromMilliseconds(300), 1);
                    else
                        aniState.Stop();
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                aniState.Update(gameTime);
                if (!aniState.Enabled)
                {
                    // Negating Direction makes successive runs alternate direction, starting from
                    // the 1 passed in Enabled. State flips once per finished run, about every 300
                    // ms.
                    aniState.Start(TimeSpan.FromMilliseconds(300), aniState.Direction * -1);
                    state = !state;
                }
            }
        }

		public float StatePosition
		{
			get 
			{
				if (enabled)
					return aniState.Position;
				else
					return 0;
			}
		}
    }
}
