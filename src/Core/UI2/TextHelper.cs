/*
 * Static helpers for drawing text with a SpriteFont and numbers from a digit texture. DrawText and
 * DrawLine align through the draw origin, using unscaled sizes, and centre the text vertically on
 * the position. DrawTextEx shifts the position by scaled sizes instead and draws from the top; the
 * multiline methods stack DrawTextEx calls. ExtractValues splits a number string into a large part
 * and a two-character small part. MeasureString sizes those parts in fixed-width cells, and
 * DrawScore draws or measures them. textWrap breaks text at spaces, and the CenterText methods
 * compute anchor points for text blocks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Vellalia.Core.UI2
{
	public class TextHelper
	{
		public static void DrawText(SpriteBatch batch, SpriteFont font, String text, Vector2 position, TextAlignment alignment, float scale, Color color)
		{
			Vector2 textDimension = font.MeasureString(text);
			// Origin Y is half the text height, so position marks the vertical middle of the line.
			// SpriteBatch applies the origin before scaling.
			Vector2 off = new Vector2(0, (int)(textDimension.Y / 2.0f));

			switch (alignment)
			{
				case TextAlignment.taLeft:
					off.X = 0;
					break;

				case TextAlignment.taRight:
					// With the origin at the full width, position marks the right edge of the
					// text.
					off.X = (int)textDimension.X;
					break;
				case TextAlignment.taCenter:
					off.X = (int)(textDimension.X / 2.0f);
					break;
			}

			batch.DrawString(font, text, position, color, 0.0f, off, scale, SpriteEffects.None, 0.0f);
		}

		public static void DrawLine(SpriteBatch batch, SpriteFont font, String text, ref Vector2 position,
					TextAlignment alignment, float scale, Color color, int lineOffset)
		{
			var textDimension = font.MeasureString(text);
			var off = new Vector2(0, (int)(textDimension.Y / 2.0f));

			switch (alignment)
			{
				case TextAlignment.taLeft:
					off.X = 0;
					break;

				case TextAlignment.taRight:
					off.X = (int)textDimension.X;
					break;
				case TextAlignment.taCenter:
					off.X = (int)(textDimension.X / 2.0f);
					break;
			}

			batch.DrawString(font, text, position, color, 0.0f, off, scale, SpriteEffects.None, 0.0f);
			// position is passed by ref, so repeated calls stack lines lineOffset pixels apart.
			position.Y = position.Y + lineOffset;
		}

		public static void DrawTextEx(SpriteBatch batch, SpriteFont font, String text, Vector2 position, TextAlignment alignment, float scale, Color color)
		{
			// Offsets use the scaled size because the origin is zero and position is the top-left
			// corner. For example, text 100 px wide at scale 0.5 with taCenter is drawn from X −
			// 25. taLeft leaves the position unchanged.
			Vector2 textDimension = font.MeasureString(text) * scale;
			Vector2 pos = position;
			switch (alignment)
			{
				case TextAlignment.taRight:
					pos.X = (int)(position.X - textDimension.X);
					break;
				case TextAlignment.taCenter:
					pos.X = (int)(position.X - (textDimension.X / 2.0f));
					break;
			}

			batch.DrawString(font, text, pos, color, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
		}

		public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] text, int lineSpace, Vector2 position, TextAlignment alignment, float scale, Color color)
		{
			int offset = 0;

			foreach (var line in text)
			{
				DrawTextEx(batch, font, line, new Vector2(position.X, position.Y + offset), alignment, scale, color);
				var lineDimension = font.MeasureString(line);
				// A lineSpace of 0 or less is replaced by the first line's unscaled height and
				// then kept for every later line. Each step is scaled afterwards.
				if (lineSpace <= 0)
					lineSpace = (int)lineDimension.Y;

				offset = offset + (int)(lineSpace * scale);
			}
		}

		public static void DrawTextMultilineEx(SpriteBatch batch, SpriteFont font, string[] text, int lineSpace, Vector2 position, TextAlignment alignment, float scale, Color color)
		{
			// offset is an absolute Y coordinate taken from CenterTextY. It is computed from
			// unscaled heights and the lineSpace as passed in.
			int offset = CenterTextY(text, font, lineSpace, position);

			foreach (var line in text)
			{
				DrawTextEx(batch, font, line, new Vector2(position.X, offset), alignment, scale, color);
				var lineDimension = font.MeasureString(line) * scale;
				// Here a derived lineSpace is already scaled, while a positive lineSpace that was
				// passed in is used without scaling.
				if (lineSpace <= 0)
					lineSpace = (int)lineDimension.Y;

				offset = offset + lineSpace;
			}
		}

		public static Vector2 MeasureStringPart(string value, bool small, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, float scale)
		{
			// Characters occupy fixed-width cells. For example, a cell of 20 px with an offset of
			// 2 makes "123" 66 px wide.
			return new Vector2(
				small ? (smallTextDimension.X + smallCharOffset) * value.Length : (largeTextDimension.X + largeCharOffset) * value.Length,
				small ? smallTextDimension.Y : largeTextDimension.Y) * scale;
		}

		public static Vector2 MeasureString(string textLarge, string textSmall, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, int valuesOffset, float scale)
		{
			var largeSize = MeasureStringPart(textLarge, false, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, 1.0f);
			var smallSize = MeasureStringPart(textSmall, true, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, 1.0f);
			var result = new Vector2(largeSize.X + smallSize.X, Math.Max(largeSize.Y, smallSize.Y));

			// The gap between the parts is added only when a large part exists, as DrawScore does.
			if (textLarge != "")
				result.X = result.X + valuesOffset;
			return result * scale;
		}

		public static bool ExtractValues(String text, out string textLarge, out string textSmall, bool currency)
		{
			// The last two characters form the small part. "12345" gives "123" and "45"; "5" gives
			// "" and "5", which currency mode turns into "0" and "05". The method returns false
			// only for empty text outside currency mode.
			int startIndex = Math.Max(0, text.Length - 2);
			int count = Math.Min(2, text.Length);
			textSmall = text.Substring(startIndex, count);
			textLarge = text.Substring(0, Math.Min(startIndex, text.Length));

			if (currency)
			{
				if (textSmall.Length < 2)
					textSmall = textSmall.PadLeft(2, Convert.ToChar("0"));

				if (textLarge.Length == 0)
					textLarge = "0";
			}

			return (textSmall != "") || (textLarge != "");
		}

		public static Vector2 DrawScore(SpriteBatch batch, string large, string small, Texture2D fontL, Texture2D fontS,
							Vector2 fontDimL, Vector2 fontDimS, int largeCharOffset, int smallCharOffset, int valuesOffset, Vector2 position, Color color, float scale, 
							bool verticalTexture, bool curreny, bool measureString)
		{
			// Returns zero size when there is nothing to draw.
			if ((small == "") && (large == ""))
				return Vector2.Zero;

			var x = (int)position.X;
			var result = 0;
			var bounds = Rectangle.Empty;
			var index = 0;

			if (large != "")
			{
				result = (int)fontDimL.Y;

				for (var i = 0; i < large.Length; i++)
				{
					// '¤' advances one scaled cell without drawing. Every other character must be
					// one decimal digit, or Convert.ToInt32 throws.
					if (large[i] == '¤')
						x += (int)((fontDimL.X + largeCharOffset) * scale);
					else
					{
						index = Convert.ToInt32(large.Substring(i, 1));
						// The digit picks its cell in the strip: a column when the strip runs
						// horizontally, a row when verticalTexture is set.
						if (verticalTexture)
							bounds = new Rectangle(0, (int)(index * fontDimL.Y), (int)fontDimL.X, (int)fontDimL.Y);
						else
							bounds = new Rectangle((int)(index * fontDimL.X), 0, (int)fontDimL.X, (int)fontDimL.Y);

						if (scale == 1)
						{
							if (!measureString)
								batch.Draw(fontL, new Vector2(x, position.Y), bounds, color);
							x += (int)fontDimL.X + largeCharOffset;
						}
						else
						{
							if (!measureString)
							{
								var rect = new Rectangle(x, (int)position.Y, (int)(fontDimL.X * scale), (int)(fontDimL.Y * scale));
								batch.Draw(fontL, rect, bounds, color);
							}
							x += (int)((fontDimL.X + largeCharOffset) * scale);
						}
					}
				}
				// Digits use cells 0–9, so the currency glyph is the eleventh cell. It is drawn 8
				// px (scaled) left of the current x, and x does not advance.
				if (curreny)
				{
					if (verticalTexture)
						bounds = new Rectangle(0, (int)(10 * fontDimL.Y), (int)fontDimL.X, (int)fontDimL.Y);
					else
						bounds = new Rectangle((int)(10 * fontDimL.X), 0, (int)fontDimL.X, (int)fontDimL.Y);
					if (!measureString)
					{
						if (scale == 1)
							batch.Draw(fontL, new Vector2(x - 8, position.Y), bounds, color);
						else
						{
							var rect = new Rectangle((int)(x - (8 * scale)), (int)position.Y, (int)(fontDimL.X * scale), (int)(fontDimL.Y * scale));
							batch.Draw(fontL, rect, bounds, color);
						}
					}
				}
				
				x += (int)(valuesOffset * scale);
			}

			if (small != "")
			{
				// The reported height is the large font's height, or the small font's when there
				// is no large part.
				if (result == 0)
					result = (int)fontDimS.Y;

				for (int i = 0; i < small.Length; i++)
				{
					if (small[i] == '¤')
						x += (int)((fontDimS.X + smallCharOffset) * scale);
					else
					{
						index = Convert.ToInt32(small.Substring(i, 1));
						if (verticalTexture)
							bounds = new Rectangle(0, (int)(index * fontDimS.Y), (int)fontDimS.X, (int)fontDimS.Y);
						else
							bounds = new Rectangle((int)(index * fontDimS.X), 0, (int)fontDimS.X, (int)fontDimS.Y);

						if (scale == 1)
						{
							if (!measureString)
								batch.Draw(fontS, new Vector2(x, position.Y + (fontDimL.Y - fontDimS.Y)), bounds, color);
							x += (int)fontDimS.X + smallCharOffset;
						}
						else
						{
							if (!measureString)
							{
								var rect = new Rectangle(x, (int)(position.Y + ((fontDimL.Y - fontDimS.Y) * scale)), (int)(fontDimS.X * scale), (int)(fontDimS.Y * scale));
								batch.Draw(fontS, rect, bounds, color);
							}
							x += (int)((fontDimS.X + smallCharOffset) * scale);
						}
					}
				}
			}

			// X is the absolute end coordinate, not a width; subtract position.X to get the width.
			// Y is unscaled. With measureString set, nothing is drawn but x still advances, so the
			// call only measures.
			return new Vector2(x, result);
		}

		public static void DrawScore(SpriteBatch batch, string value, Texture2D font, Vector2 fontDim, int charOffset, Vector2 position, Color color,
				TextAlignment alignment, bool verticalTexture)
		{
			// For example, 3 characters with a 20 px cell and an offset of 2 give 66 px. Centring
			// then moves the start 33 px left.
			var width = (int)((value.Length * fontDim.X) + (value.Length * charOffset));

			switch (alignment)
			{
				case TextAlignment.taRight:
					position.X = (int)(position.X - width);
					break;
				case TextAlignment.taCenter:
					position.X = (int)(position.X - (width / 2));
					break;
			}

			var x = (int)position.X;
			var index = 0;

			for (var i = 0; i < value.Length; i++)
			{
				if (value[i] == '¤')
					x += (int)fontDim.X + charOffset;
				else
				{
					index = Convert.ToInt32(value.Substring(i, 1));
					var bounds = Rectangle.Empty;
					if (verticalTexture)
						bounds = new Rectangle(0, (int)(index * fontDim.Y), (int)fontDim.X, (int)fontDim.Y);
					else
						bounds = new Rectangle((int)(index * fontDim.X), 0, (int)fontDim.X, (int)fontDim.Y);

					batch.Draw(font, new Vector2(x, position.Y), bounds, color);
					x += (int)fontDim.X + charOffset;
				}
			}
		}
		
		public static Color FadeColor(Color color, float fade)
		{
			// RGB is kept and alpha is replaced by fade × 255, rounded. A fade of 0.5 gives 128.
			return new Color(color.R, color.G, color.B, (byte)(Math.Round((255.0f * fade))));
		}

		public static String[] textWrap(String sText, int maxLen)
		{
			// The added space ends the last word, so it can end a line as well.
			sText += " ";
			var strModifiedString = "";
			var b = 0;
			var boolForce = false;

			while(true)
			{
				// The window grows past maxLen until it ends with a space, so a long word
				// stretches its line beyond maxLen. Lines keep their trailing space. For example,
				// "aaa bbb ccc" with maxLen 4 gives "aaa ", "bbb ", "ccc " and a final "", because
				// the text fills the last line exactly.
				if ((sText.Length < maxLen + b) || (sText.Substring(0, maxLen + b).EndsWith(" ")))
				{
					// No space remains within reach, so the rest is appended as the last line.
					if (sText.Length < maxLen + b) 
					{
						break;
					}
					else 
					{
						strModifiedString += sText.Substring(0, maxLen + b) + "\n";
						sText = sText.Remove(0, maxLen + b);
						boolForce = true;
					}
				}
				else 
					b += 1;
	
				if (boolForce) 
				{
					boolForce = false;
					b = 0;
					// A remainder shorter than maxLen becomes the last line without further
					// splitting.
					if (sText.Length < maxLen)
						break;
				}
			}

			strModifiedString += sText;
			return strModifiedString.Split(new String[]{"\n"}, StringSplitOptions.None);
		}

		public static Vector2 CenterText(string[] text, SpriteFont font, int lineSpace, Rectangle bounds)
		{
			var size = Vector2.Zero;
			var i = 0;

			Vector2 tmp;
			foreach (string s in text) 
			{
				tmp = font.MeasureString(s);

				if (tmp.X > size.X) 
					size.X = tmp.X;

				// Heights are summed, with lineSpace added once for each line after the first.
				size.Y += tmp.Y;

				if ((i > 0) && (i < text.Length))
					size.Y += lineSpace;

				i++;
			}

			// Returns the horizontal centre of bounds and the top of the vertically centred block,
			// moved down a fixed 25 px.
			return new Vector2(bounds.Left + bounds.Width / 2, bounds.Top + (bounds.Height / 2 - size.Y / 2 + 25f));
		}

		public static Vector2 CenterText(string text, SpriteFont font, Rectangle bounds)
		{
			var size = font.MeasureString(text);
			// Returns the top-left corner that centres one unscaled string in bounds.
			return new Vector2(bounds.Left + (bounds.Width / 2 - (size.X / 2)), bounds.Top + (bounds.Height / 2 - (size.Y / 2)));
		}

		public static int CenterTextY(string[] text, SpriteFont font, int lineSpace, Vector2 position)
		{
			var size = Vector2.Zero;
			var i = 0;

			Vector2 tmp;
			foreach (string s in text)
			{
				tmp = font.MeasureString(s);

				size.Y += tmp.Y;

				if ((i >= 0) && (i < text.Length - 1))
					size.Y += lineSpace;

				i++;
			}

			return (int)(position.Y - (size.Y / 2)) + 15;
		}
	}
}
