/*
 * A touch button drawn from a sprite-strip texture, with an optional caption centred on it.
 * DoLoadContent splits the texture width into 3 or 4 equal frames, and SrcRect picks one from the
 * Enabled, pressed, Down and Highlighted states. DoHandleInput sets the pressed look from touch
 * states and raises OnClick for a tap inside Bounds. isKeyDown blocks a second click until a frame
 * passes without a tap. The caption position is worked out in UpdateTextPosition: at once when the
 * position changes and the font is loaded, otherwise on the next DoUpdate through textNeedUpdate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI2
{
    public class TextButton : Widget2
    {
        #region Properties

        /// <summary>
        /// Position is truncated to whole pixels, so hit tests and drawing use the same integer
        /// rectangle.
        /// </summary>
        public Rectangle Bounds { get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); } }

		private bool isPressed = false;
		private bool isKeyDown = false;
		private Texture2D texture;
		private int textureCount;
		/// <summary>
		/// Frame order in the strip: 0 normal, 1 disabled, 2 pressed or down, 3 highlighted.
		/// </summary>
		private Rectangle[] srcRects = new Rectangle[4];
		private SpriteFont font;
		private string caption = "";
		/// <summary>
		/// Set when the caption changes or when the caption can't be laid out yet because no font
		/// is loaded. DoUpdate clears it after recomputing positions.
		/// </summary>
		private bool textNeedUpdate = false;
		private Vector2 textPosition = Vector2.Zero;
		private Vector2 shadowPosition = Vector2.Zero;

		public string SpriteFontName = "Fonts/DefaultFontS";
		public Color TextColor = Color.Black;
		public Color TextShadowColor = Color.White;
		public float TextShadowAlpha = 1f;
		public bool TextShadow = false;
		public float TextScale = 0.9f;
		public int TextSpacing = 0;
		public Vector2 TextMargin = Vector2.Zero;

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Disabling clears the pressed look, so a button disabled while held is not
                    // drawn pressed.
                    if (!enabled)
                        isPressed = false;
                }
            }
        }

		public bool AllowDown { get; set; }

		public bool Down { get; set; }

		public bool Highlighted { get; set; }

		private string textureName;

		public string Caption
		{
			get { return caption; }
			set 
			{
				if (caption != value)
				{
					// The comparison uses the stored caption, which is already localized.
					// Assigning the same key again re-localizes it and marks the layout dirty
					// whenever its translation differs from the key.
					caption = MultiLanguageSupport.GetLocalizedString(value); 
					textNeedUpdate = true;
				}
			}
		}

		#endregion

		public TextButton(IWidgetManager manager, IWidget parent, String textureName, bool supportsHighlight)
			: base(manager, parent)
		{
			this.textureName = textureName;
			// textureCount is the number of frames in the strip. For example, a 300 px wide
			// texture gives 75 px frames with highlight support and 100 px frames without it.
			if (supportsHighlight)
				textureCount = 4;
			else
				textureCount = 3;
		}

		public event EventHandler OnClick;

		protected void DoClick()
		{
			// Down is toggled before OnClick is raised, so handlers see the new value. Down only
			// changes the drawn frame when AllowDown is set.
			Down = !Down;

			if (OnClick != null)
				OnClick(this, EventArgs.Empty); 
		}

		protected bool IntersectWith(Vector2 position)
		{
			// The hit test uses a 2x2 box around the point, so a touch within about a pixel of the
			// edge still counts.
			var r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
			return Bounds.Intersects(r);
		}

		protected void InitRects()
		{
			var x = 0;
			for (var i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
			{
				// Frame i starts at i * Width. With Width 75 the frames begin at x = 0, 75, 150
				// and 225.
				srcRects[i] = new Rectangle(x, 0, Width, Height);	 
				x += Width;
			}
		}

		protected Rectangle SrcRect
		{
			get 
			{
				if (Enabled)
				{
					// Precedence is disabled, then pressed, then Down when AllowDown is set, then
					// Highlighted, then normal.
					if (isPressed)
						return srcRects[2];
					else
						if ((AllowDown) && (Down))
							return srcRects[2];
						else
							if (Highlighted)
								return srcRects[3];
							else
								return srcRects[0];
				}
				else
					return srcRects[1];
			}
		}

		protected override void DoLoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>(textureName);
			// The integer division drops any remainder. For example, 302 / 4 gives 75 px frames.
			Width = texture.Width / textureCount;
			Height = texture.Height;

			// An empty SpriteFontName skips font loading, which leaves font null.
			if (SpriteFontName != "")
				font = content.Load<SpriteFont>(SpriteFontName);

			// InitRects must run after Width and Height are set, because it slices frames by those
			// sizes.
			InitRects();
		}

		public override void UnLoadContent()
		{
			texture = null;
			font = null;
			base.UnLoadContent();
		}

		protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// Input is ignored until content is loaded.
			if ((this.Enabled) && (texture != null))
			{
				var clicked = false;
				Vector2 pos = Vector2.Zero;

				// Only the first touch in the Pressed or Released state decides isPressed; touches
				// in other states are skipped. A press outside the button clears the pressed look.
				foreach (var touch in touchState)
				{
					if (touch.State == TouchLocationState.Pressed)
					{
						if (IntersectWith(SpriteBatchExt.SpriteBatchExtension.Transform(touch.Position)))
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
					else if (touch.State == TouchLocationState.Released)
					{
						isPressed = false;
						break;
					}
				}

				// Only the first gesture of the frame is examined.
				if (gestures.Count > 0)
				{
					var gesture = gestures[0];
					if (gesture.GestureType == GestureType.Tap)
					{
						clicked = true;
						pos = SpriteBatchExt.SpriteBatchExtension.Transform(gestures[0].Position);
					}
				}

				if (clicked)
				{
					// After a click, isKeyDown stays set until a frame with no tap. A tap that
					// misses the button keeps the latch as it is.
					if ((!isKeyDown) && (IntersectWith(pos)))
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
			// End is in finally, so the batch is closed even if a draw call throws.
			SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// Spacing is written on every draw, so changes to TextSpacing show on the next
				// frame.
				if (font != null)
					font.Spacing = TextSpacing;

				spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), SrcRect, color);

				if (Caption != "")
				{
					// Text opacity follows the tint's alpha and is halved when disabled. For
					// example, A = 255 gives 1.0, or 0.5 when the button is disabled.
					var alpha = color.A / 255f;
					if (!Enabled)
						alpha = alpha * 0.5f;

					// The shadow is drawn first so the caption lies over it. It turns yellow while
					// the button is pressed.
					if ((TextShadow) && (Enabled))
					{
						var shadowColor = TextShadowColor;
						if (isPressed)
							shadowColor = Color.Yellow;
						TextHelper.DrawTextEx(spriteBatch, font, Caption, shadowPosition, TextAlignment.taCenter, TextScale, shadowColor * alpha * TextShadowAlpha);
					}

					TextHelper.DrawTextEx(spriteBatch, font, Caption, textPosition, TextAlignment.taCenter, TextScale, TextColor * alpha);
				}
			}
			finally
			{
				spriteBatch.End();
			}
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			if (textNeedUpdate)
			{
				textNeedUpdate = false;
				UpdateTextPosition();
			}
			base.DoUpdate(gameTime);
		}

		protected override void PositionChanged()
		{
			// Without a loaded font the caption can't be measured, so layout waits for the next
			// DoUpdate.
			if (Caption != "")
			{
				if (font != null)
					UpdateTextPosition();
				else
					textNeedUpdate = true;
			}
			base.PositionChanged();
		}

		protected void UpdateTextPosition()
		{
			// X is the button's centre plus the margin; DrawTextEx with taCenter centres the
			// caption on it. For Y, a 60 px texture with a caption measured 30 px high at scale
			// 0.9 gives (int)(30 - 13.5) = 16 px below the top, before the margin.
			textPosition.X = Position.X + (Width / 2) + TextMargin.X;
			var y = (int)((texture.Height / 2) - ((((font.MeasureString(Caption)).Y * TextScale) / 2)));
			textPosition.Y = Position.Y + TextMargin.Y + y;

			shadowPosition.X = textPosition.X;
			// The shadow sits 1 px below the text.
			shadowPosition.Y = textPosition.Y + 1;
		}
    }
}
