/*
 * Implements a blinking touch button drawn from a texture with two frames stacked vertically: the
 * normal frame on top and a glow frame below. Update flips between the frames each time a 400 ms
 * TimeBasedAnimation run ends. HandleInput turns a Tap gesture inside the bounds into a click. The
 * transition hooks start blinking after fading in and reset the button after fading out. Draw
 * either opens its own sprite batch or draws into one the caller has begun, depending on
 * BatchDraw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI
{
    public class SimpleButton : Widget
    {
        #region Properties
        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, width, height); }
        }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        #endregion
        #region Fields
        /// <summary>
        /// A public field; when false, HandleInput returns at once, and the base widget gets no
        /// input either.
        /// </summary>
        public bool Enabled = true;

        private bool isPressed;
        /// <summary>
        /// Set by a click and cleared on the first HandleInput call without a tap. While it is set,
        /// Update stops blinking and further taps are ignored.
        /// </summary>
        private bool isKeyDown;

        /// <summary>
        /// Selects the bottom glow frame; it starts true and is reset to true after an out
        /// transition.
        /// </summary>
        private bool glow = true;
        private TimeBasedAnimation animation = new TimeBasedAnimation();

        private int width;
        private int height;
        private Texture2D texture;
        private string textureName;
        #endregion

        /// <summary>
        /// Transformed position of the last tap that produced a click; SimulateClick leaves it
        /// unchanged.
        /// </summary>
        public Vector2 LastTouch = Vector2.Zero;

        #region Methods
        public SimpleButton(IWidgetManager manager, IWidget parent, string textureName) : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;
        protected void DoClick()
        {
            if(OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(rect);
        }
        
        protected Rectangle SrcRect
        {
            get
            {
                // The glow frame sits one frame height down: for a 64x128 texture, height is 64
                // and the glow frame is (0, 64, 64, 64).
                if (glow)
                {
                    return new Rectangle(0, height, width, height);
                }
                else
                {
                    return new Rectangle(0, 0, width, height);
                }
            }
        }

        /// <summary>
        /// Raises OnClick without a bounds check or a touch. It also sets isKeyDown, so blinking
        /// pauses until HandleInput next runs without a tap.
        /// </summary>
        public void SimulateClick()
        {
            isPressed = true;
            isKeyDown = true;
            DoClick();
        }
        
        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            width = texture.Width;
            // Each frame gets half the texture height; the division truncates, so an odd height
            // drops its last row.
            height = texture.Height / 2;
            base.LoadContent(content);
        }
        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if(!Enabled)
            {
                return;
            }
            if (texture != null)
            {
                bool hasTouch = false;
                Vector2 touchPoint = Vector2.Zero;
                // Only the first touch in the Moved or Released state sets isPressed, and then the
                // loop stops.
                foreach (TouchLocation location in touchState)
                {
                    if (location.State == TouchLocationState.Moved)
                    {
                        if (IntersectWith(location.Position.Transform()))
                        {
                            isPressed = true;
                            break;
                        }
                        else
                        {
                            isPressed = false;
                            break;
                        }
                    }
                    else if (location.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }
                // Only the first gesture is examined, and only a Tap can click.
                if (gestures.Count > 0)
                {
                    GestureSample gesture = gestures[0];
                    if(gesture.GestureType == GestureType.Tap)
                    {
                        hasTouch = true;
                        touchPoint = gestures[0].Position.Transform();
                    }
                }
                if(hasTouch)
                {
                    if(!isKeyDown)
                    {
                        if(IntersectWith(touchPoint))
                        {
                            LastTouch = touchPoint;
                            // A click switches to the normal frame and returns early, so
                            // base.HandleInput is skipped for that call.
                            glow = false;
                            isKeyDown = true;
                            isPressed = true;
                            DoClick();
                            return;
                        }
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }
            base.HandleInput(touchState, gestures);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // With BatchDraw false, the caller must already have begun the batch and must end it;
            // End runs in finally only for a batch opened here.
            if(BatchDraw)
            {
                SpriteBatchExtension.Begin(spriteBatch);
            }
            try
            {
                spriteBatch.Draw(texture, new Rectangle(X, Y, Width, Height), SrcRect, FadeColor);
            }
            finally
            {
                if(BatchDraw)
                {
                    spriteBatch.End();
                }
            }
            base.Draw(spriteBatch);
        }
        public override void Update(GameTime gameTime)
        {
            animation.Update(gameTime);
            // When the animation has stopped and no click is held, the frame flips and a new 400
            // ms run starts, which gives a steady blink.
            if (!animation.Enabled && !isKeyDown)
            {
                glow = !glow;
                animation.Start(TimeSpan.FromMilliseconds(400), 1);
            }
            base.Update(gameTime);
        }
        protected override void DoAfterInTransition()
        {
            // Blinking restarts after each in transition.
            animation.Start(TimeSpan.FromMilliseconds(400), 1);
        }
        protected override void DoAfterOutTransition()
        {
            // Clears the input state and turns the glow frame back on, so the button takes taps
            // and starts from the glow frame when shown again.
            isPressed = false;
            isKeyDown = false;
            glow = true;
            base.DoAfterOutTransition();
        }
        
        /// <summary>
        /// Defaults to true, so the button opens and closes its own batch unless this is turned
        /// off.
        /// </summary>
        public bool BatchDraw = true;
        #endregion
    }
}
