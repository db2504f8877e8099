/*
 * Implements a touch check box drawn from a horizontal strip of six equal frames: three for the
 * checked state and three for the unchecked one. LoadContent slices the strip. HandleInput shows a
 * pressed look while a touch moves over the box and toggles Checked on a Tap gesture inside the
 * bounds. Draw renders the frame that SrcRect picks, shifted and tinted while pressed. Input is
 * ignored until the texture has been loaded.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI
{
    public class CheckButton : Widget
    {
        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, width, height); }
        }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        /// <summary>
        /// Disabling clears isPressed, so the pressed tint and offset do not linger after the box
        /// is enabled again.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set {
                if(enabled != value)
                {
                    enabled = value;
                    if(!enabled)
                    {
                        isPressed = false;
                    }
                }
            }
        }
        public bool Checked { get; set; }

        private bool isPressed;
        /// <summary>
        /// Stops taps in consecutive HandleInput calls from toggling twice; the first call without
        /// a tap clears it.
        /// </summary>
        private bool isKeyDown;

        private bool enabled = true;

        private int width;
        private int height;
        private Texture2D texture;
        private string textureName;
        /// <summary>
        /// Frames 0 to 2 are checked normal, disabled and pressed; frames 3 to 5 are the same three
        /// for unchecked.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[6];

        public CheckButton(IWidgetManager manager, IWidget parent, string textureName) : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;
        protected void DoClick()
        {
            // Checked flips before OnClick is raised, so handlers read the new state.
            Checked = !Checked;
            if(OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            // A 2x2 box around the point is tested, so a tap within a pixel of the edge still
            // hits.
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(rect);
        }

        protected void InitRects()
        {
            int x = 0;
            for(int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(x, 0, width, height);
                x += width;
            }
        }
        
        protected Rectangle SrcRect
        {
            get
            {
                // For example, unchecked and pressed gives offset 3 plus 2, which is frame 5;
                // checked and disabled gives frame 1.
                int offset = Checked ? 0 : 3;
                if(enabled)
                {
                    if (isPressed)
                    {
                        return srcRects[offset + 2];
                    }
                    else
                    {
                        return srcRects[offset];
                    }
                }
                else
                {
                    return srcRects[offset + 1];
                }
            }
        }
        
        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            // The strip is always split into six frames, so a 300x50 texture gives 50x50 frames.
            // InitRects must follow because it reads these sizes.
            width = texture.Width / 6;
            height = texture.Height;
            InitRects();
            base.LoadContent(content);
        }
        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                if (texture != null)
                {
                    bool hasTouch = false;
                    Vector2 touchPoint = Vector2.Zero;
                    // Only the first touch in the Moved or Released state decides the pressed
                    // state, and then the loop stops.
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
                    // Only the first gesture is checked, and only a Tap toggles the box.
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
                                // After toggling, isPressed is cleared and isKeyDown blocks
                                // another toggle until a call arrives with no tap.
                                DoClick();
                                isPressed = false;
                                isKeyDown = true;
                            }
                        }
                    }
                    else
                    {
                        isKeyDown = false;
                    }
                }
            }
            base.HandleInput(touchState, gestures);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                Vector2 pos = new Vector2(X, Y);
                Color fade = Color.White;
                // While pressed, the box is drawn 2 pixels lower with a yellowish tint scaled by
                // transitionPosition; otherwise it is drawn white at its position.
                if(isPressed)
                {
                    fade = new Color(255, 255, 152) * transitionPosition;
                    pos.Y += 2;
                }
                spriteBatch.Draw(texture, new Rectangle((int)pos.X, (int)pos.Y, Width, Height), SrcRect, fade);
            }
            finally
            {
                // End is in finally, so the batch is closed even if drawing throws.
                spriteBatch.End();
            }
            base.Draw(spriteBatch);
        }
    }
}
