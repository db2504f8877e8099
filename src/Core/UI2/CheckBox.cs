/*
 * Draws a two-state check box from a vertically stacked texture, with an optional caption drawn in
 * a sprite font to its right. Setting Caption localizes the text and flags the text position for
 * recalculation. Update performs that recalculation once a font is loaded, and PositionChanged
 * recalculates at once when it can. DoHandleInput toggles Checked on a tap inside Bounds, which
 * includes the caption width. DoDraw fades the box when disabled and tints the caption yellow
 * while pressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI2
{
    public class CheckBox : Widget2
    {
        private bool enabled = true;
        private bool isPressed;
        private bool isKeyDown;
        /// <summary>
        /// Frame 0 is unchecked and frame 1 is checked, stacked top to bottom.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[2];
        private Texture2D texture;
        private string caption = "";
        private Vector2 textPosition = Vector2.Zero;
        private string textureName;
        private SpriteFont font;

        public bool Checked;

        public Color TextColor = Color.White;

        public string FontTextureName = "";

        public float FontScale = 0.9f;

        private bool textNeedUpdate;

        public Rectangle Bounds
        {
            get
            {
                // The scaled caption width is added so that tapping the text also toggles the box;
                // without a font or a caption, only the box itself counts.
                if (Caption != "" && font != null)
                {
                    Vector2 sizeCaption = font.MeasureString(Caption) * FontScale;
                    return new Rectangle((int)Position.X, (int)Position.Y, this.Width + (int)sizeCaption.X, this.Height);
                }
                else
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
                }
            }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                // The raw value is compared with the stored localized text, so when localization
                // changes a value, setting the same value again still localizes it again and flags
                // an update.
                if (caption != value)
                {
                    caption = MultiLanguageSupport.GetLocalizedString(value);
                    textNeedUpdate = true;
                }
            }
        }

        public int ControlWidth
        {
            get
            {
                // Unlike Bounds, this measures the caption width without applying FontScale.
                return Width + (font != null ? (int)font.MeasureString(this.caption).X : 0);
            }
        }



        /// <summary>
        /// Конструктор для 2-ойного виджета
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="parent"></param>
        public CheckBox(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
            // A default font is set here, so a caption is drawn unless FontTextureName is cleared
            // before content is loaded.
            this.FontTextureName = "Fonts/DefaultFont";
        }

        public event EventHandler OnClick;
        protected void DoClick()
        {
            Checked = !Checked;
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            Rectangle mouse = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(mouse);
        }

        protected void InitRects()
        {
            int y = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                // Each frame is Height tall and sits below the previous one; for example, a 64
                // pixel texture gives frames at y = 0 and y = 32.
                srcRects[i] = new Rectangle(0, y, this.Width, this.Height);
                y += this.Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                if (!Checked)
                    return srcRects[0];
                else
                    return srcRects[1];
            }
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(this.textureName);

            this.Width = texture.Width;
            this.Height = texture.Height / 2;

            if (FontTextureName != "")
            {
                font = content.Load<SpriteFont>(FontTextureName);
            }


            InitRects();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input is ignored until DoLoadContent has run, because texture is null before then.
            if (Enabled && texture != null)
            {
                bool clicked = false;
                Vector2 clickPosition = Vector2.Zero;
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
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        clicked = true;
                        clickPosition = gestures[0].Position.Transform();
                    }
                }
                // isKeyDown stops repeated toggles until a frame arrives with no tap in the first
                // gesture.
                if (clicked)
                {
                    if (!isKeyDown && IntersectWith(clickPosition))
                    {
                        DoClick();
                        isPressed = false;
                        isKeyDown = true;
                    }
                }
                else
                    isKeyDown = false;
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            spriteBatch.Begin();

            try
            {

                float alpha = 1.0f;
                if (!enabled)
                {
                    // A disabled box is drawn at 60 percent opacity; the caption does not use this
                    // value and is scaled only by the incoming alpha.
                    alpha = 0.6f;
                }



                spriteBatch.Draw(texture,
                    new Rectangle((int)Position.X, (int)Position.Y, this.Width, this.Height),
                    SrcRect, color * alpha);

                if (font != null && Caption != "")
                {
                    Color c = TextColor;
                    if (isPressed) c = Color.Yellow;
                    TextHelper.DrawTextEx(spriteBatch, font, Caption, textPosition, TextAlignment.taLeft, FontScale, c * (color.A / 255f));
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The position is recalculated here, not in the Caption setter, because the font may
            // not be loaded yet when the caption is set.
            if (textNeedUpdate && font != null)
            {
                CalculateTextPosition();
                textNeedUpdate = false;
            }

            base.Update(gameTime);
        }

        protected override void PositionChanged()
        {
            if (Caption != "" && font != null)
                CalculateTextPosition();

            base.PositionChanged();
        }

        protected void CalculateTextPosition()
        {
            // The text starts at the right edge of the box.
            textPosition.X = Position.X + Width;

            // texture.Height / 4 is the middle of one frame; for example, a 64 pixel texture gives
            // 16, and a caption 30 pixels tall at scale 0.9 gives 16 - 13.5 = 2.5, truncated to 2,
            // so with the 8 pixel offset the text sits 10 pixels below Position.Y.
            int srcTop = (int)((texture.Height / 4) - font.MeasureString(Caption).Y * FontScale / 2);
            textPosition.Y = Position.Y + srcTop + 8;
        }
    }
}
