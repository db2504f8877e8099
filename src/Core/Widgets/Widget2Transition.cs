/*
 * Moves TransitionPosition between 0 and 1 over TransitionTime, in the direction given by
 * TransitionDirection, when Update is called each frame after StartTransition. Subclasses hook
 * DoInitTransition at the start, DoUpdateTransition on every step including the final clamped one,
 * and DoTransitionEnd once at the end, which raises OnTransitionEnd. The fade scales white by the
 * position, the slide moves two widgets by the gap between their corners, the scale sets a
 * widget's scale, and the vertical slides move one widget by its height or a page height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Core.Widgets {
    public class Widget2Transition {
        /// <summary>
        /// Positive runs the position from 0 to 1; negative runs it from 1 to 0.
        /// </summary>
        public int TransitionDirection = 1;
        /// <summary>
        /// Zero makes the transition finish on the first update.
        /// </summary>
        public TimeSpan TransitionTime = TimeSpan.Zero;

        private float transitionPosition;
        private bool active;

        public virtual Color Color { get { return Color.White; } }

        public float TransitionPosition { get { return transitionPosition; } }
        public bool Active { get { return active; } }

        public event EventHandler OnTransitionEnd;

        public void Update(GameTime gameTime) {
            if (active) {
                // After the last step ends it, later calls do nothing until StartTransition runs
                // again.
                active = UpdateTransition(gameTime);
                if (!active)
                    DoTransitionEnd();
            }
        }

        public void StartTransition() {
            if (active)
                return;
            transitionPosition = TransitionDirection > 0 ? 0 : 1;
            active = true;

            DoInitTransition();
        }

        protected bool UpdateTransition(GameTime gameTime) {
            float deltaT;

            if (TransitionTime == TimeSpan.Zero)
                deltaT = 1;
            else
                deltaT = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / TransitionTime.TotalMilliseconds);

            transitionPosition += deltaT * TransitionDirection;

            if ((TransitionDirection < 0 && transitionPosition <= 0) || (TransitionDirection > 0 && transitionPosition >= 1)) {
                // Clamped so the final DoUpdateTransition sees the exact endpoint.
                transitionPosition = TransitionDirection > 0 ? 1 : 0;
                DoUpdateTransition(gameTime);
                return false;
            }
            DoUpdateTransition(gameTime);

            return true;
        }

        protected virtual void DoInitTransition() {

        }

        protected virtual void DoTransitionEnd() {
            if (OnTransitionEnd != null)
                OnTransitionEnd(this, EventArgs.Empty);
        }

        protected virtual void DoUpdateTransition(GameTime gameTime) {

        }
    }

    public class Widget2FadeTransition : Widget2Transition {
        /// <summary>
        /// Multiplying scales all four channels, alpha included, so position 0.5 gives
        /// half-transparent white.
        /// </summary>
        public override Color Color { get { return base.Color * TransitionPosition; } }

        /// <summary>
        /// If a transition is running, StartTransition returns early, but direction and time are
        /// already changed, so it turns round from its current position.
        /// </summary>
        public void FadeIn(TimeSpan time) {
            TransitionDirection = 1;
            TransitionTime = time;
            StartTransition();
        }

        public void FadeOut(TimeSpan time) {
            TransitionTime = time;
            TransitionDirection = -1;
            StartTransition();
        }
    }

    public class Widget2SlideTransition : Widget2Transition {
        public Widget2 WidgetA;
        public Widget2 WidgetB;

        public Widget2SlideDirection Direction;

        private Vector2 widgetAOrigin;
        private Vector2 widgetBOrigin;
        private Vector2 distance;

        public override Color Color { get { return Color.White; } }

        /// <summary>
        /// WidgetA and WidgetB must be set before the transition starts.
        /// </summary>
        protected override void DoInitTransition() {
            widgetAOrigin = WidgetA.TopLeft;
            widgetBOrigin = WidgetB.TopLeft;

            if (TransitionDirection > 0)
                distance = widgetBOrigin - widgetAOrigin;
            else
                distance = widgetAOrigin - widgetBOrigin;

            WidgetA.Visible = true;
            WidgetB.Visible = true;
        }

        protected override void DoUpdateTransition(GameTime gameTime) {
            // Backward runs have the position falling from 1 to 0, so cur rises from 0 to 1 in
            // both directions.
            float cur = TransitionPosition;
            if (TransitionDirection < 0)
                cur = 1f - cur;

            if (Direction == Widget2SlideDirection.dirHorizontal) {
                // Forward with A at 0 and B at 800: distance 800 moves A to -800 and B to 0.
                // Backward with A at 0 and B at -800: distance 800 moves A to 800 and B to 0.
                // SmoothStep eases both ends; the other axis keeps its current value.
                WidgetA.TopLeft = new Vector2(MathHelper.SmoothStep(widgetAOrigin.X, widgetAOrigin.X - distance.X * TransitionDirection, cur), WidgetA.TopLeft.Y);
                WidgetB.TopLeft = new Vector2(MathHelper.SmoothStep(widgetBOrigin.X, widgetBOrigin.X - distance.X * TransitionDirection, cur), WidgetB.TopLeft.Y);
            } else {
                WidgetA.TopLeft = new Vector2(WidgetA.TopLeft.X, MathHelper.SmoothStep(widgetAOrigin.Y, widgetAOrigin.Y - distance.Y * TransitionDirection, cur));
                WidgetB.TopLeft = new Vector2(WidgetB.TopLeft.X, MathHelper.SmoothStep(widgetBOrigin.Y, widgetBOrigin.Y - distance.Y * TransitionDirection, cur));
            }
        }

        protected override void DoTransitionEnd() {
            // Forward hands off from A, which is finished and hidden; backward enters B.
            if (TransitionDirection > 0) {
                WidgetA.DoAfterOutTransition();
                WidgetA.DoDoneWidget();
                WidgetA.Visible = false;
            } else {
                WidgetB.DoEnterWidget();
                WidgetB.DoAfterInTransition();
            }

            // OnTransitionEnd is raised only after the widget hooks have run.
            base.DoTransitionEnd();
        }
    }

    public class Widget2ScaleTransition : Widget2Transition {
        public float Scale = 1.0f;

        public Widget2 Widget;

        private float transitionScale;

        public float TransitionScale { get { return transitionScale; } }

        public override Color Color { get { return Color.White; } }

        protected override void DoUpdateTransition(GameTime gameTime) {
            // Example: Scale 2 at position 0.25 gives 0.5.
            transitionScale = Scale * TransitionPosition;
            if (Widget != null) {
                Widget.Scale = transitionScale;
            }
        }
    }

    public class Widget2VerticalSlideTransition : Widget2Transition {
        /// <summary>
        /// The widget to slide vertically
        /// </summary>
        public Widget2 Widget;

        protected float distance;
        protected Vector2 widgetOrigin;

        protected override void DoInitTransition() {
            // With height 100, forward ends 100 below the start and backward ends 100 above it.
            distance = -Widget.Height;
            widgetOrigin = Widget.TopLeft;

            Widget.Visible = true;
        }

        protected override void DoUpdateTransition(GameTime gameTime) {
            float cur = TransitionPosition;
            if (TransitionDirection < 0)
                cur = 1f - cur;

            float coeff = distance * cur * TransitionDirection;

            float y = widgetOrigin.Y - coeff;
            Widget.TopLeft = new Vector2(widgetOrigin.X, y);
        }
    }

    public class Widget2VerticalScreenSlideTransition : Widget2VerticalSlideTransition {
        public int Dir = 1;
        public int PageHeight = 480;

        /// <summary>
        /// The widget is not made visible here; Dir's sign picks up or down, whatever
        /// TransitionDirection is.
        /// </summary>
        protected override void DoInitTransition() {
            distance = PageHeight * Dir;
            widgetOrigin = Widget.TopLeft;
        }

        protected override void DoUpdateTransition(GameTime gameTime) {
            float cur = TransitionPosition;
            if (TransitionDirection < 0)
                cur = 1f - cur;

            // Example: Dir -1 with the default PageHeight moves the widget 480 up.
            var y = widgetOrigin.Y + distance * cur;

            Widget.TopLeft = new Vector2(widgetOrigin.X, y);
        }
    }
}
