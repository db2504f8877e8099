/*
 * Implements a two-state radio button whose texture holds the unchecked image above the checked
 * image. After DoLoadContent sizes the widget and builds both source rectangles, DoHandleInput
 * looks at the first gesture of each frame. A tap inside Bounds calls DoClick, which plays a click
 * sound. Only when the button is not yet checked does DoClick check it and raise OnClick. This
 * class never sets IsChecked back to false; callers do that through the public field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Sound;
using Vellalia.Core.UI;
using Vellalia.Core.Widgets;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.UI.Menu
{
    public class MenuRadioButton : Widget2
    {
        /// <summary>
        /// After a click, isKeyDown blocks further clicks until a frame with no tap has been
        /// handled.
        /// </summary>
        private bool isKeyDown;

        Texture2D texture;

        public bool IsChecked;
        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                }
            }
        }

        private string textureName;
        private Rectangle[] srcRects = new Rectangle[2];

        public string Caption = "";

        public MenuRadioButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;
        /// <summary>
        /// The click sound plays on every tap, even when the button is already checked. OnClick
        /// fires only on the change from unchecked to checked.
        /// </summary>
        protected void DoClick()
        {
            this.manager.SoundManager.PlaySoundNew("click");
            if (IsChecked == false)
            {
                IsChecked = true;
                if (OnClick != null)
                    OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            // The tap point is widened to a 2x2 rectangle before the overlap test. Because of
            // this, a tap up to one pixel past the right or bottom edge of Bounds still counts.
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(rect);
        }

        protected void InitRects()
        {
            int curTop = 0;

            // Builds one rectangle per state, stacked vertically. With Height 40, index 0 covers y
            // 0 to 39 (unchecked) and index 1 covers y 40 to 79 (checked).
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(0, curTop, Width, Height);
                curTop += Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                if (IsChecked)
                    return srcRects[1];
                else
                    return srcRects[0];
            }
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            Width = texture.Width;
            // The height is half the texture because the sheet holds two stacked states. InitRects
            // relies on Width and Height being set first.
            Height = texture.Height / 2;

            InitRects();
        }

        public override void UnLoadContent()
        {
            this.texture = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, System.Collections.Generic.List<GestureSample> gestures)
        {
            // Input is ignored while the button is disabled or before content is loaded. In those
            // frames isKeyDown is not reset either.
            if (enabled && texture != null)
            {
                bool tapFound = false;
                Vector2 position = Vector2.Zero;

                // Only the first gesture of the frame is examined, and any others are ignored.
                if (gestures.Count > 0)
                {
                    GestureSample gesture = gestures[0];

                    if (gesture.GestureType == GestureType.Tap)
                    {
                        tapFound = true;
                        position = gestures[0].Position.Transform();
                    }
                }

                if (tapFound)
                {
                    if (!this.isKeyDown && IntersectWith(position))
                    {
						DoClick();
                        isKeyDown = true;
                        return;
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
			spriteBatch.Begin ();
			try {
                // A disabled button is drawn at half of the incoming color.
                spriteBatch.Draw(texture, Position, SrcRect, this.enabled == false ? color * 0.5f : color, 0f, Vector2.Zero, this.Scale, SpriteEffects.None, 0.0f);
			}
			finally {
				spriteBatch.End();
			}
        }
    }
}
