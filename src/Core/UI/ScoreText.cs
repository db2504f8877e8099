/*
 * Draws a numeric score from two glyph-strip textures, a large font and a small font, after
 * TextHelper.ExtractValues splits each string into a large part and a small part. Setting Text
 * keeps the previous parts and position, so Draw can fade out the old value's differing characters
 * while the new value appears. Update lowers that fade and steps any count started by
 * AnimateValue, which writes each intermediate number back through Text. Layout needs the glyph
 * sizes, so positions are computed only after LoadContent; text set earlier is placed when loading
 * finishes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI
{
    public class ScoreText : Widget
    {
        /// <summary>
        /// Empty text means Draw and DrawTo draw nothing.
        /// </summary>
        private string text = "";
        private string oldText = "";

        public int Width;
        public int Height;
        public TextAlignment Alignment;

        /// <summary>
        /// When set, a value of exactly "0" reached by the count animation is shown as empty text.
        /// </summary>
        public bool AllowNull;

        protected override Color FadeColor
        {
            get
            {
                return TextHelper.FadeColor(TextColor, transitionPosition);
            }
        }

        private Vector2 position;
        private Vector2 textPosition;
        /// <summary>
        /// Position of the previous text, kept so the fading old characters are drawn where they
        /// were rather than where the new text lands.
        /// </summary>
        private Vector2 oldTextPosition;

        private bool animation;

        private TimeSpan animationTime;
        /// <summary>
        /// Progress of the count animation from 0 to 1; animationValue is the amount added to
        /// startValue over that span.
        /// </summary>
        private float animationPosition;
        private int animationValue;
        private int startValue;

        internal bool isLoaded = false;
        private bool needUpdate = false;
        private bool textFade = false;
        /// <summary>
        /// Opacity of the old text during a fade; it starts at 1 and is lowered in Update.
        /// </summary>
        private float textFadePosition = 0f;
        /// <summary>
        /// True when either font strip is taller than it is wide, meaning its glyphs are stacked
        /// vertically; it is passed to TextHelper.DrawScore.
        /// </summary>
        private bool vertTexture = false;

        /// <summary>
        /// Only a real change recomputes the text position, while the X and Y setters below
        /// recompute on every set.
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set 
            {
                if (position != value)
                {
                    position = value;
                    UpdateTextPosition();
                }
            }
        }
        public float X
        {
            get { return position.X; }
            set { position.X = value; UpdateTextPosition(); }
        }
        public float Y
        {
            get { return position.Y; }
            set { position.Y = value; UpdateTextPosition(); }
        }
        
        private Color textColor = new Color(255, 255, 0);

        public Rectangle Bounds
        {
            get { return new Rectangle((int)X, (int)Y, Width, Height); }
        }

        private Texture2D fontL;
        private Texture2D fontS;
        private Vector2 fontDimL;
        private Vector2 fontDimS;

        protected int charOffsetS = 1;
        protected int charOffsetL = 1;
        protected int valuesOffset = 2;

        /// <summary>
        /// Glyph counts per strip, used to divide each texture into cells: 11 for the large font
        /// and 10 for the small one.
        /// </summary>
        protected int charCountL = 11;
        protected int charCountS = 10;

        private string textL = "";
        private string textS = "";
        private string oldTextL = "";
        private string oldTextS = "";

        private string fontName = "FontWhite";

        public float Scale = 1f;

        public bool InAnimation
        {
            get
            {
                return animation;
            }
        }

        public ScoreText(IWidgetManager manager, IWidget parent, string fontName) : base(manager, parent)
        {
            this.fontName = fontName;
            Spacing = 0f;
        }

        public override void LoadContent(ContentManager content)
        {
            // Both textures are loaded from fontName with an "S" or "L" suffix.
            fontS = content.Load<Texture2D>(fontName + "S");
            fontL = content.Load<Texture2D>(fontName + "L");

            // A strip wider than it is tall is split horizontally, otherwise vertically. A 330x40
            // large strip gives 30x40 cells, and a 40x440 one gives 40x40 cells.
            if (fontL.Width > fontL.Height)
            {
                fontDimL = new Vector2(fontL.Width / charCountL, fontL.Height);
            }
            else
            {
                fontDimL = new Vector2(fontL.Width, fontL.Height / charCountL);
            }

            if (fontS.Width > fontS.Height)
            {
                fontDimS = new Vector2(fontS.Width / charCountS, fontS.Height);
            }
            else
            {
                fontDimS = new Vector2(fontS.Width, fontS.Height / charCountS);
            }

            vertTexture = (fontL.Height > fontL.Width) || (fontS.Height > fontS.Width);

            base.LoadContent(content);

            // isLoaded is set before UpdateTextPosition because that method does nothing until the
            // fonts are loaded.
            isLoaded = true;

            UpdateTextPosition();
        }
        public override void UnLoadContent()
        {
            fontS = null;
            fontL = null;
            isLoaded = false;
            base.UnLoadContent();
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (!text.Equals(""))
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // The old characters are drawn first, at the old position with the fading
                    // opacity. The new text is then drawn on top with the transition opacity.
                    if (UseFade && textFade)
                    {
                        TextHelper.DrawScore(spriteBatch, oldTextL, oldTextS , fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset,
                            oldTextPosition, TextColor * textFadePosition, Scale, vertTexture);
                    }
                    TextHelper.DrawScore(spriteBatch, textL, textS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset,
                        textPosition, TextColor * transitionPosition, Scale, vertTexture);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
            base.Draw(spriteBatch);
        }
        /// <summary>
        /// Draws the same way as Draw, but inside a batch the caller has already begun and will
        /// end, and without calling base.Draw.
        /// </summary>
        public void DrawTo(SpriteBatch spriteBatch)
        {
            if (!text.Equals(""))
            {
                if (UseFade && textFade)
                {
                    TextHelper.DrawScore(spriteBatch, oldTextL, oldTextS , fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset,
                        oldTextPosition, TextColor * textFadePosition, Scale, vertTexture);
                }
                TextHelper.DrawScore(spriteBatch, textL, textS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset,
                    textPosition, TextColor * transitionPosition, Scale, vertTexture);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The count animation pauses while a fade runs. Each animation step sets Text, so with
            // UseFade on, the count advances only between fades.
            if(animation && !textFade)
            {
                UpdateAnimation(gameTime, animationTime);
            }

            if(textFade)
            {
                // Opacity drops by 0.3333 per update: 1, 0.6667, 0.3334, 0.0001, then it is
                // clamped to 0. A fade therefore lasts four updates.
                textFadePosition = MathHelper.Clamp(textFadePosition - 0.3333f, 0f, 1f);
                textFade = textFadePosition > 0f;
            }

            CheckNeedUpdate();

            base.Update(gameTime);
        }
        public override void FadeInTransition(TimeSpan time)
        {
            CheckNeedUpdate();
            base.FadeInTransition(time);
        }

        protected void CheckNeedUpdate()
        {
            if (needUpdate)
            {
                needUpdate = false;
            }
        }

        protected void CalculateTextPosition(string textLarge, string textSmall, ref Vector2 position)
        {
            // dim is the measured size of the text at the current Scale; only its X is used for
            // alignment.
            Vector2 dim = TextHelper.MeasureString(textLarge, textSmall, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, Scale);
            
            // The anchor is (X, Y). Every alignment raises the text by one large-glyph height, so
            // Y marks the bottom of the large digits.
            position = new Vector2(X, Y);

            switch (Alignment)
            {
                case TextAlignment.taLeft:
                    {
                        position = new Vector2(position.X, position.Y - fontDimL.Y * Scale);
                        break;
                    }
                case TextAlignment.taRight:
                    {
                        // With X = 100 and a measured width of 30, the text starts at 70 and ends
                        // at X.
                        position = new Vector2(position.X - dim.X, position.Y - fontDimL.Y * Scale);
                        break;
                    }
                case TextAlignment.taCenter:
                    {
                        // Centering truncates to a whole pixel: X = 100 with a width of 25 gives
                        // 87.5, which is drawn at 87.
                        int tempX = (int)(position.X - dim.X / 2f);
                        position = new Vector2(tempX, position.Y - fontDimL.Y * Scale);
                        break;
                    }
            }
        }

        public void AnimateValue(int Value, TimeSpan time)
        {
            // A new animation is ignored while one is running. The start value is parsed from the
            // current Text; if it does not parse, as with empty text, TryParse leaves startValue
            // at 0.
            if(!animation)
            {
                animation = true;
                animationValue = Value;
                animationTime = time;
                Int32.TryParse(Text, out startValue);
                animationPosition = 0;
            }
        }
        public void AbortAnimation()
        {
            // Jumps straight to the final value, start plus delta. Unlike a normal finish, "0" is
            // not blanked here even with AllowNull set.
            if (animation)
            {
                animation = false;
                Text = (startValue + animationValue).ToString();
            }
        }

        protected void UpdateAnimation(GameTime gameTime, TimeSpan time)
        {
            // Progress per update is elapsed time divided by total time, so a 16 ms frame in a 400
            // ms animation adds 0.04.
            float inStep = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            animationPosition += inStep;

            // Once progress passes 1, the animation ends on the exact final value, so no rounding
            // from the last step remains.
            if (animationPosition > 1)
            {
                animation = false;
                Text = (startValue + animationValue).ToString();
                if(AllowNull && Text.Equals("0"))
                {
                    Text = "";
                }
            }
            else
            {
                animationPosition = MathHelper.Clamp(animationPosition, 0f, 1f);
                
                // Math.Round rounds halves to even. Start 100 with delta -95 at progress 0.5 gives
                // 52.5, which is shown as 52.
                int currentValue = (int)System.Math.Round(startValue + animationValue * animationPosition);
                
                // When the current value has fewer digits than the start, it is left-padded with
                // '¤' to the start's length, so 52 from a start of 100 becomes "¤52".
                if (startValue.ToString().Length > currentValue.ToString().Length)
                {
                    Text = currentValue.ToString().PadLeft(startValue.ToString().Length, '¤');
                }
                else
                {
                    Text = currentValue.ToString();
                }
                if(AllowNull && Text.Equals("0"))
                {
                    Text = "";
                }
            }
        }

        public string Text
        {
            get { return text; }
            set 
            {
                // Setting equal text does nothing, so repeating a value starts no fade and keeps
                // the old parts.
                if (!text.Equals(value))
                {
                    oldText = text;
                    text = value;

                    oldTextL = textL;
                    oldTextS = textS;

                    TextHelper.ExtractValues(text, out textL, out textS);
                    // When the old and new large parts have the same length, the old part becomes
                    // a mask that keeps only the old characters that differ and puts '¤'
                    // everywhere else. For example, old "120" and new "125" give "¤¤0".
                    if(oldTextL.Length == textL.Length)
                    {
                        string toSet = "";
                        for(int i = 0; i < textL.Length; i++)
                        {
                            if(textL[i] == oldTextL[i])
                            {
                                toSet += '¤';
                            }
                            else
                            {
                                toSet += oldTextL[i];
                            }
                        }
                        oldTextL = toSet;
                    }
                    // The small part is masked the same way; a part whose length changed keeps the
                    // whole old string.
                    if(oldTextS.Length == textS.Length)
                    {
                        string toSet = "";
                        for(int i = 0; i < textS.Length; i++)
                        {
                            if(textS[i] == oldTextS[i])
                            {
                                toSet += '¤';
                            }
                            else
                            {
                                toSet += oldTextS[i];
                            }
                        }
                        oldTextS = toSet;
                    }
                    if(UseFade)
                    {
                        // A fade starts only when both the old and the new text are non-empty, so
                        // text appearing or being cleared is not faded.
                        textFade = !(oldText == "" || text == "");
                    }
                    // Opacity is reset to 1 only while Visible. A hidden widget keeps whatever
                    // opacity is left, which is 0 once an earlier fade has finished, so its fade
                    // ends on the next update.
                    if(textFade && Visible)
                    {
                        textFadePosition = 1f;
                    }
                    needUpdate = !isLoaded;
                    UpdateTextPosition();
                }
            }
        }
        public float Spacing { get; set; }
        public bool UseFade { get; set; }
        public Color TextColor 
        {
            get
            {
                return textColor;                                        
            }
            set
            {
                if(!textColor.Equals(value))
                {
                    textColor = value;
                    needUpdate = true;
                }
            }
        }
        protected void UpdateTextPosition()
        {
            if (isLoaded)
            {
                // The previous position is saved before recomputing, so a fade started by the same
                // Text change draws the old characters where they were.
                oldTextPosition = textPosition;
                CalculateTextPosition(textL, textS, ref textPosition);
            }
        }
    }
}
