using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.UI {
    /// <summary>
    /// This class provides simple methods to draw text at a specified location with different alignments and styles.
    /// </summary>
    public class TextHelper {

        /// <summary>
        /// Draws a single line of text with a specific alignment.
        /// </summary>
        /// <param name="batch">The <see cref="SpriteBatch"/> the method will use</param>
        /// <param name="font">The font to draw</param>
        /// <param name="text">The text to draw</param>
        /// <param name="position">The position in 2D space</param>
        /// <param name="alignment">The text alignment</param>
        /// <param name="scale">The scale size of the font</param>
        /// <param name="color">The color of the text</param>
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color) {
            var size = font.MeasureString(text);

            // The origin is in unscaled font space, so alignment holds at any scale; position
            // marks the vertical middle of the text.
            var origin = new Vector2(0, (int)(size.Y / 2));

            switch (alignment) {
                case TextAlignment.taLeft:
                    origin.X = 0;
                    break;
                case TextAlignment.taRight:
                    origin.X = (int)size.X;
                    break;
                case TextAlignment.taCenter:
                    // Truncated to whole pixels: a measured size of 101 x 30 centered gives origin
                    // 50, 15.
                    origin.X = (int)(size.X / 2);
                    break;
            }

            batch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a single line of text with a specific alignment and a line offset in pixels.
        /// </summary>
        /// <param name="batch">The <see cref="SpriteBatch"/> the method will use</param>
        /// <param name="font">The font to draw</param>
        /// <param name="text">The text to draw</param>
        /// <param name="position">The position in 2D space</param>
        /// <param name="alignment">The text alignment</param>
        /// <param name="scale">The scale size of the font</param>
        /// <param name="color">The color of the text</param>
        public static void DrawLine(SpriteBatch batch, SpriteFont font, string text, ref Vector2 position, TextAlignment alignment, float scale, Color color, int lineOffset) {
            var size = font.MeasureString(text);

            var origin = new Vector2(0, (int)(size.Y / 2));

            switch (alignment) {
                case TextAlignment.taLeft:
                    origin.X = 0;
                    break;
                case TextAlignment.taRight:
                    origin.X = (int)size.X;
                    break;
                case TextAlignment.taCenter:
                    origin.X = (int)(size.X / 2);
                    break;
            }

            batch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
            // The offset is added unscaled after drawing, so repeated calls stack lines down from
            // the same ref position.
            position.Y += lineOffset;
        }


        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color) {
            // Unlike DrawText, the scaled size moves the position instead of an origin, and
            // position is the top edge.
            var size = font.MeasureString(text) * scale;

            var pos = position;

            switch (alignment) {
                case TextAlignment.taRight:
                    pos.X = (int)(position.X - size.X);
                    break;
                case TextAlignment.taCenter:
                    // Width 80 at scale 1.5 is 120; right alignment at X 300 draws from 180,
                    // center from 240.
                    pos.X = (int)(position.X - size.X / 2);
                    break;
            }

            batch.DrawString(font, text, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws multiple lines of text at a specified position and an alignment
        /// </summary>
        /// <param name="batch">The <see cref="SpriteBatch"/> the method will use</param>
        /// <param name="font">The font to draw</param>
        /// <param name="text">The array of text lines</param>
        /// <param name="lineSpace">The line spacing in pixels</param>
        /// <param name="position">The position in 2D space</param>
        /// <param name="alignment">The text alignment</param>
        /// <param name="scale">The scale size of the font</param>
        /// <param name="color">The color of the text</param>
        public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] text, int lineSpace, Vector2 position, TextAlignment alignment, float scale, Color color) {
            var offset = 0;

            foreach (var str in text) {
                DrawTextEx(batch, font, str, new Vector2(position.X, position.Y + offset), alignment, scale, color);

                var size = font.MeasureString(str) * scale;
                // A non-positive spacing takes the scaled height of the first line and keeps it
                // for the rest; an empty array draws nothing.
                if (lineSpace <= 0)
                    lineSpace = (int)size.Y;
                offset += lineSpace;
            }
        }

        /// <summary>
        /// Calculates the width of multiple lines of text
        /// </summary>
        /// <param name="text">The array of text lines</param>
        /// <param name="lineSpace">The line spacing in pixels</param>
        /// <param name="font">The font to use to measure the text</param>
        /// <returns>The 2D dimensions of the text</returns>
        public static Vector2 MeasureString(string[] text, int lineSpace, SpriteFont font) {
            var max = Vector2.Zero;

            for (var i = 0; i <= text.GetUpperBound(0); i++) {
                var size = font.MeasureString(text[i]);

                if (size.X > max.X)
                    max.X = size.X;
                max.Y += size.Y;

                if (i != text.GetUpperBound(0))
                    max.Y += lineSpace;
            }

            return max;
        }

        /// <summary>
        /// Assumes fixed-width cells; each character adds cell plus offset, trailing one included:
        /// cell 16 x 24, offset 2, "123" gives 54 x 24, then times scale.
        /// </summary>
        public static Vector2 MeasureStringPart(string value, bool small, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, float scale) {
            return new Vector2(
                small ? (smallTextDimension.X + smallCharOffset) * value.Length : (largeTextDimension.X + largeCharOffset) * value.Length,
                small ? smallTextDimension.Y : largeTextDimension.Y) * scale;
        }

        public static Vector2 MeasureString(string textLarge, string textSmall, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, int valuesOffset, float scale) {
            var largeSize = MeasureStringPart(textLarge, false, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, scale);
            var smallSize = MeasureStringPart(textSmall, true, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, scale);

            // Height is that of the taller part, since small digits share a baseline with the
            // large ones.
            var result = new Vector2(largeSize.X + smallSize.X, Math.Max(largeSize.Y, smallSize.Y));

            if (textLarge != "")
                // add the 'break' offset if there is more than 1 value
                result.X += valuesOffset * scale;

            return result;
        }

        /// <summary>
        /// Extract 2 last characters from a string
        /// </summary>
        /// <param name="text">The string to test</param>
        /// <param name="textLarge">The returned larger string</param>
        /// <param name="textSmall">The returned small string</param>
        /// <returns>Return true when one of the values is non-empty</returns>
        public static bool ExtractValues(string text, out string textLarge, out string textSmall) {
            // Splits off the last two characters: "12345" gives "123" and "45", "7" gives "" and
            // "7", "" gives two empty strings and false. text must not be null.
            var startIndex = Math.Max(0, text.Length - 2);
            var count = Math.Min(2, text.Length);

            textSmall = text.Substring(startIndex, count);
            textLarge = text.Substring(0, Math.Min(startIndex, text.Length));

            return textSmall != "" || textLarge != "";
        }

        /// <summary>
        /// Draws each character from a cell of a digit strip, large part first, then small, pen
        /// starting at position.X with no alignment.
        /// </summary>
        public static void DrawScore(SpriteBatch batch, string large, string small, Texture2D fontL, Texture2D fontS, Vector2 fontDimL, Vector2 fontDimS, int largeCharOffset, int smallCharOffset, int valuesOffset, Vector2 position, Color color, float scale, bool verticalTexture) {
            if (small == "" && large == "")
                return;

            var pos = (int)position.X;
            var area = Rectangle.Empty;
            var i = 0;

            if (large != "") {
                for (i = 0; i < large.Length; i++) {
                    // A character with code 164 draws nothing and only advances the pen by one
                    // cell.
                    if (large[i] == 164) {
                        pos += (int)fontDimL.X + largeCharOffset;
                        continue;
                    }

                    // Every other character must parse as a single digit; Convert throws
                    // FormatException otherwise.
                    var val = Convert.ToInt32(large.Substring(i, 1));

                    if (verticalTexture) {
                        area = new Rectangle(0, (int)(val * fontDimL.Y), (int)fontDimL.X, (int)fontDimL.Y);
                    } else {
                        // The digit selects the cell along the strip: digit 7 with 16-pixel cells
                        // starts at X 112.
                        area = new Rectangle((int)(val * fontDimL.X), 0, (int)fontDimL.X, (int)fontDimL.Y);
                    }

                    // At scale 1 the source size is used directly; otherwise a destination
                    // rectangle stretches it and each advance is truncated to whole pixels.
                    if (scale == 1f) {
                        batch.Draw(fontL, new Vector2(pos, position.Y), area, color);
                        pos += (int)(fontDimL.X) + largeCharOffset;
                    } else {
                        var dest = new Rectangle(pos, (int)position.Y, (int)(fontDimL.X * scale), (int)(fontDimL.Y * scale));
                        batch.Draw(fontL, dest, area, color);
                        pos += (int)(fontDimL.X * scale + largeCharOffset * scale);
                    }
                }

                pos += valuesOffset;
            }

            if (small != "") {
                for (i = 0; i < small.Length; i++) {
                    if (small[i] == 164) {
                        pos += (int)fontDimS.X + smallCharOffset;
                        continue;
                    }

                    var val = Convert.ToInt32(small.Substring(i, 1));

                    if (verticalTexture) {
                        area = new Rectangle(0, (int)(val * fontDimS.Y), (int)fontDimS.X, (int)fontDimS.Y);
                    } else {
                        area = new Rectangle((int)(val * fontDimS.X), 0, (int)fontDimS.X, (int)fontDimS.Y);
                    }

                    if (scale == 1f) {
                        // Small digits are shifted down by the height difference so their bottoms
                        // line up: 32 against 20 moves them 12 pixels.
                        batch.Draw(fontS, new Vector2(pos, position.Y + (fontDimL.Y - fontDimS.Y)), area, color);
                        pos += (int)(fontDimS.X) + smallCharOffset;
                    } else {
                        var dest = new Rectangle(pos, (int)(position.Y + (fontDimL.Y - fontDimS.Y) * scale), (int)(fontDimS.X * scale), (int)(fontDimS.Y * scale));
                        batch.Draw(fontS, dest, area, color);
                        pos += (int)(fontDimS.X * scale + smallCharOffset * scale);
                    }
                }
            }
        }

        public static void DrawScore(SpriteBatch batch, string large, string small, SpriteFont fontL, SpriteFont fontS, int largeCharOffset, int smallCharOffset, int valuesOffset, Vector2 position, TextAlignment alignment, Color color) {
            if (small == "" && large == "")
                return;

            // Spacing stays set on both fonts after the call, for every other user of them.
            fontL.Spacing = largeCharOffset;
            fontS.Spacing = smallCharOffset;

            // The total width is needed first so alignment can move the start before anything is
            // drawn.
            var size = MeasureScore(large, small, fontL, fontS, largeCharOffset, smallCharOffset, valuesOffset);

            switch (alignment) {
                case TextAlignment.taCenter:
                    position.X -= size.X / 2;
                    break;
                case TextAlignment.taRight:
                    position.X -= size.X;
                    break;
            }

            var pos = (int)position.X;

            if (large != "") {
                var dim = fontL.MeasureString(large);
                batch.DrawString(fontL, large, position, color);

                pos += (int)(dim.X) + valuesOffset;
            }

            if (small != "") {
                // Small text goes right after the large part plus valuesOffset, a fixed 3 pixels
                // below position.
                batch.DrawString(fontS, small, new Vector2(pos, position.Y + 3), color);
            }
        }

        public static Vector2 MeasureScore(string textLarge, string textSmall, SpriteFont fontL, SpriteFont fontS, int largeCharOffset, int smallCharOffset, int valuesOffset) {
            fontL.Spacing = largeCharOffset;
            fontS.Spacing = smallCharOffset;

            var size = Vector2.Zero;

            // Height comes from the large font only.
            size.Y = fontL.MeasureString(textLarge).Y;

            if (textLarge != "")
                size.X += (int)(fontL.MeasureString(textLarge).X) + valuesOffset;

            if (textSmall != "")
                size.X += (int)(fontS.MeasureString(textSmall).X);

            return size;
        }

        public static void DrawScore(SpriteBatch batch, string value, Texture2D font, Vector2 fontDim, int charOffset, Vector2 position, Color color, TextAlignment alignment, bool verticalTexture) {
            // Includes the trailing offset: 4 characters, cell 20, offset 2 give 88; centered at X
            // 400 they start at 356.
            var size = (int)(value.Length * fontDim.X + value.Length * charOffset);

            switch (alignment) {
                case TextAlignment.taRight:
                    position.X = (int)(position.X - size);
                    break;
                case TextAlignment.taCenter:
                    position.X = (int)(position.X - size / 2);
                    break;
            }

            var pos = (int)position.X;
            var val = 0;
            var area = Rectangle.Empty;

            for (var i = 0; i < value.Length; i++) {
                if (value[i] == 164) {
                    pos += (int)fontDim.X + charOffset;
                    continue;
                }

                val = Convert.ToInt32(value.Substring(i, 1));

                if (verticalTexture) {
                    area = new Rectangle(0, (int)(val * fontDim.Y), (int)fontDim.X, (int)fontDim.Y);
                } else {
                    area = new Rectangle((int)(val * fontDim.X), 0, (int)fontDim.X, (int)fontDim.Y);
                }

                batch.Draw(font, new Vector2(pos, position.Y), area, color);
                pos += (int)(fontDim.X) + charOffset;
            }
        }

        /// <summary>
        /// Used to center text in the center of a bounds
        /// </summary>
        /// <param name="text">The array of text lines</param>
        /// <param name="font">The spritefont</param>
        /// <param name="lineSpace">The space in pixels between the lines</param>
        /// <param name="bounds">The rectangle to be centered in</param>
        public static Vector2 CenterText(string[] text, SpriteFont font, int lineSpace, Rectangle bounds) {
            var size = Vector2.Zero;
            var i = 0;
            Vector2 _size;

            foreach (var str in text) {
                _size = font.MeasureString(str);
                if (_size.X > size.X)
                    size.X = _size.X;

                size.Y += _size.Y;

                // Spacing is added for each line after the first, n-1 times in all.
                if (i > 0 && i < text.Length)
                    size.Y += lineSpace;
                ++i;
            }

            // X is the horizontal middle of bounds; Y is the top of the centered block moved down
            // by a fixed 25 pixels.
            return new Vector2(bounds.Left + bounds.Width / 2, bounds.Top + (bounds.Height / 2 - size.Y / 2 + 25));
        }

        /// <summary>
        /// Used to center text in the center of a bounds
        /// </summary>
        /// <param name="text">The text</param>
        /// <param name="font">The spritefont</param>
        /// <param name="bounds">The rectangle to be centered in</param>
        public static Vector2 CenterText(string text, SpriteFont font, Rectangle bounds) {
            var size = font.MeasureString(text);

            // Y is the top of the centered text: bounds height 100 and text height 30 give Top +
            // 35.
            return new Vector2(bounds.Left + (bounds.Width / 2 + size.X / 2), bounds.Top + (bounds.Height / 2 - size.Y / 2));
        }

        /// <summary>
        /// Used to center text in the center of a bounds Vertically
        /// </summary>
        /// <param name="text">The array of text lines</param>
        /// <param name="font">The spritefont</param>
        /// <param name="lineSpace">The space in pixels between the lines</param>
        /// <param name="bounds">The rectangle to be centered in</param>
        public static int CenterTextY(string[] text, SpriteFont font, int lineSpace, Rectangle bounds) {
            var size = Vector2.Zero;

            var i = 0;
            Vector2 _size;

            foreach (var str in text) {
                _size = font.MeasureString(str);
                size.Y += _size.Y;

                if (i > 0 && i < text.Length)
                    size.Y += lineSpace;
                ++i;
            }

            // Truncated to whole pixels after adding the same fixed 25 as CenterText.
            return (int)(bounds.Top + (bounds.Height / 2 - size.Y / 2 + 25));
        }

        /// <summary>
        /// Fades the color by values in range 0..1
        /// </summary>
        /// <param name="color">Color to fade</param>
        /// <param name="fade">Fading coefficient [0..1]</param>
        /// <returns>Returns a faded color RGBA</returns>
        public static Color FadeColor(Color color, float fade) {
            // fade is meant to be in 0..1; alpha comes from 255, not color.A, so input alpha is
            // ignored: (200, 100, 0) at 0.5 gives (100, 50, 0, 128).
            return new Color((byte)Math.Round(color.R * fade), (byte)Math.Round(color.G * fade), (byte)Math.Round(color.B * fade), (byte)Math.Round(255 * fade));
        }
    }
}
