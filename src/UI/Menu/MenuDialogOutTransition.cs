/*
 * Runs a dialog's closing animation from the base class's TransitionPosition and writes the
 * resulting scale into Widget.Scale on each update.
 */
using Microsoft.Xna.Framework;

namespace Vellalia.UI.Menu
{
    public class MenuDialogOutTransition : Core.Widgets.Widget2Transition
    {
        float transitionScale;
        float transitionFade;

        public Core.Widgets.Widget2 Widget;

        public float TransitionScale
        {
            get
            {
                return transitionScale;
            }
        }

        public float Scale = 1.0f;

        public override Color Color
        {
            get
            {
                return Color.White * transitionFade;
            }
        }


        protected override void DoInitTransition()
        {
            transitionScale = 1.0f; transitionFade = 1;
            base.DoInitTransition();
        }

        protected override void DoTransitionEnd()
        {
            transitionScale = 0.8f; transitionFade = 0;
            base.DoTransitionEnd();
        }

        protected override void DoUpdateTransition(GameTime gameTime)
        {
            // Scale and fade are linear in TransitionPosition. At 1 the widget is full size and
            // opaque; at 0 it is 0.8 and transparent, the same values DoTransitionEnd sets. At
            // 0.5, scale is 0.9 and fade is 0.5.
            transitionScale = MathHelper.Lerp(0.8f, 1.0f, TransitionPosition);
            transitionFade = MathHelper.Lerp(0, 1, TransitionPosition);
            if (Widget != null)
            {
                Widget.Scale = transitionScale;
            }
        }
    }
}
