/*
 * Draws a textured button whose look is picked from a horizontal strip of frames, and turns touch
 * input into click events. DoLoadContent sizes the widget from the strip and builds the frame
 * rectangles. DoHandleInput tracks the pressed look from raw touches and fires OnClick on a tap
 * gesture. DoDraw renders the current frame and an optional caption texture, using the same frame
 * rectangle for both.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI2
{
    /// <summary>
    /// Кнопка с текстурой
    /// </summary>
    public class Button : Widget2
    {
        private bool enabled = true;
        private bool isPressed;
        private bool isKeyDown;
        /// <summary>
        /// Frames are laid out left to right: 0 normal, 1 disabled, 2 pressed or down, 3
        /// highlighted.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[4];
        private Texture2D texture;
        /// <summary>
        /// The number of frames the strip is divided into: 4 when highlight is supported, otherwise
        /// 3.
        /// </summary>
        private int textureCount;
        private Texture2D textureCaption;

        /// <summary>
        /// Флаг плоской кнопки (если кнопка плоская - значит рисоваться будет только текст текстуры captions)
        /// </summary>
        public bool Flat;

        /// <summary>
        /// Для кнопок-переключателей
        /// </summary>
        public bool AllowDown { get; set; }
        public bool Down { get; set; }

        public bool Highlighted { get; set; }

        private string textureName;
        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, this.Width, this.Height);
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Clearing isPressed stops the pressed frame from sticking once the button is
                    // enabled again.
                    if (!enabled) isPressed = false;
                }
            }
        }


        /// <summary>
        /// Имя текстурки, где будет изображен текст для кнопки
        /// </summary>
        public string CaptionTextureName = "";



        /// <summary>
        /// Конструктор для 2-ойного виджета
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="parent"></param>
        public Button(IWidgetManager manager, IWidget parent, string textureName, bool supportsHighlight)
            : base(manager, parent)
        {
            this.textureName = textureName;

            if (supportsHighlight)
                textureCount = 4;
            else
                textureCount = 3;
        }


        public event EventHandler OnClick;
        protected void DoClick()
        {
            // Down flips on every click, but SrcRect shows it only when AllowDown is set, which
            // makes the button act as a toggle.
            Down = !Down;
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // A 2x2 box starting at (x-1, y-1) is tested in place of the touch point; for example,
            // a touch at (10, 10) tests the box from (9, 9) to (11, 11) against Bounds.
            Rectangle mouse = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(mouse);
        }

        protected void InitRects()
        {
            // Each frame is Width wide and starts where the previous one ends; for example, Width
            // 100 gives x = 0, 100, 200, 300.
            int x = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(x, 0, this.Width, this.Height);
                x += this.Width;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                // The disabled frame takes priority over every other state, and pressed or held
                // down takes priority over highlighted.
                if (enabled)
                {
                    if (isPressed) return srcRects[2];
                    if (AllowDown && Down) return srcRects[2];
                    if (Highlighted) return srcRects[3];
                    return srcRects[0];
                }
                else return srcRects[1];
            }
        }

        protected override void DoLoadContent(ContentManager content)
        {
            if (this.textureName != "")
            {
                texture = content.Load<Texture2D>(this.textureName);
                // For example, a 300 pixel strip without highlight support gives textureCount 3
                // and frames 100 pixels wide.
                this.Width = texture.Width / this.textureCount;
                this.Height = texture.Height;
            }

            if (CaptionTextureName != "")
            {
                textureCaption = content.Load<Texture2D>(CaptionTextureName);
            }

            // When textureName is empty, the size is not taken from a texture, so the rectangles
            // use whatever Width and Height already hold.
            InitRects();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                bool clicked = false;
                Vector2 clickPosition = Vector2.Zero;
                // Only the first touch in Pressed or Released state decides isPressed; a press
                // outside the bounds clears it, and touches in other states are skipped.
                foreach (TouchLocation t in touchState)
                {
                    if (t.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(t.Position.Transform()))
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
                    if (t.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }
                // Only the first gesture is examined, and only a tap counts as a click.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        clicked = true;
                        clickPosition = gestures[0].Position.Transform();
                    }
                }
                // isKeyDown blocks further clicks until a frame arrives with no tap in the first
                // gesture, so a tap seen over several frames fires OnClick once.
                if (clicked)
                {
                    if (!isKeyDown && IntersectWith(clickPosition))
                    {
                        DoClick();
                        isPressed = false;
                        isKeyDown = true;
                        Highlighted = false;
                    }
                }
                else
                    isKeyDown = false;
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Without a button texture nothing is drawn, not even the caption.
            if (this.textureName == "") return;
            spriteBatch.Begin();
            // End is called in finally, so the batch is closed even if a draw throws.
            try
            {
                if (!Flat)
                    spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, this.Width, this.Height), SrcRect, color);


                // The caption uses the same SrcRect, so its texture must have the same frame
                // layout as the button strip.
                if (CaptionTextureName != "")
                {
                    Point p = new Point((int)Position.X, (int)Position.Y);


                    // A flat button shows a press by tinting the caption light yellow, keeping the
                    // incoming alpha, and shifting it down 2 pixels.
                    if (Flat)
                        if (isPressed)
                        {
                            color = new Color(255, 255, 152) * (color.A / 255f);
                            p.Y += 2;
                        }

                    spriteBatch.Draw(textureCaption, new Rectangle(p.X, p.Y, this.Width, this.Height), SrcRect, color);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }



    }
}
