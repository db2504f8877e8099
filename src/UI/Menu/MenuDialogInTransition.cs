/*
 * Runs a dialog's appear animation as a small state machine stepped by DoUpdateTransition, and
 * writes the computed scale into Widget.Scale on every update. The scale grows to 1.5, shrinks
 * back to 1.0 while fading in, rises to 1.02 and settles at 1.0. Each step starts the next
 * TimeBasedAnimation once the current one reports it is no longer enabled. DoInitTransition
 * restarts at state 0 with zero fade, and DoTransitionEnd forces full fade.
 */
using System;
using Microsoft.Xna.Framework;
using Vellalia.Core;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Animation;
using Vellalia.Core.Widgets;

namespace Vellalia.UI.Menu
{
    class MenuDialogInTransition : Widget2Transition
    {
        /// <summary>
        /// -1 is idle, 0 to 3 are animation steps and 4 is the final state. No case handles 4 or
        /// -1, so the scale stays where state 3 left it.
        /// </summary>
        int aniState = -1;
        TimeBasedAnimation animation = new TimeBasedAnimation();
        float transitionScale;
        float transitionFade;

        public Widget2 Widget;

        public float TransitionScale
        {
            get
            {
                return transitionScale;
            }
        }

        public float Scale = 1.0f;

        /// <summary>
        /// Stays transparent white until state 1 starts raising transitionFade. The fade changes
        /// only during state 1 and at transition end.
        /// </summary>
        public override Color Color
        {
            get
            {
                return Color.White * transitionFade;
            }
        }

        protected override void DoInitTransition()
        {
            aniState = 0; transitionFade = 0;
        }

        protected override void DoTransitionEnd()
        {
            aniState = -1; transitionFade = 1;
            base.DoTransitionEnd();
        }


        protected override void DoUpdateTransition(GameTime gameTime)
        {
            switch (aniState)
            {
                case 0:
                    {
                        // State 0 starts no animation of its own. It uses whatever the animation
                        // is doing when the transition begins and moves on as soon as the
                        // animation is not enabled.
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            transitionScale = 1.5f;
                            aniState = 1;
                            animation.Start(TimeSpan.FromMilliseconds(150), 1);
                        }
                        else
                        {
                            transitionScale = MathHelper.Lerp(1.0f, 1.5f, animation.Position);
                        }
                        break;
                    }
                case 1:
                    {
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            transitionScale = 1.0f;
                            aniState = 2;
                            animation.Start(TimeSpan.FromMilliseconds(100), 1);
                        }
                        else
                        {
                            transitionScale = MathHelper.Lerp(1.5f, 1.0f, animation.Position);
                            // The fade rises with the animation position only in this step, so the
                            // dialog becomes visible while shrinking from 1.5 to 1.0.
                            transitionFade = animation.Position;
                        }
                        break;
                    }
                case 2:
                    {
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            transitionScale = 1.02f;
                            aniState = 3;
                            animation.Start(TimeSpan.FromMilliseconds(100), 1);
                        }
                        else
                        {
                            transitionScale = MathHelper.Lerp(1.0f, 1.02f, animation.Position);
                        }
                        break;
                    }
                case 3:
                    {
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            transitionScale = 1.0f;
                            aniState = 4;
                            animation.Start(TimeSpan.FromSeconds(1), 1);
                        }
                        else
                        {
                            transitionScale = MathHelper.Lerp(1.02f, 1.0f, animation.Position);
                        }
                        break;
                    }
            }
            if (Widget != null)
            {
                Widget.Scale = transitionScale;
            }
        }
    }
}
