/*
 * Draws a text field made of a background strip and a line of text. The strip is cut from a
 * vertical texture sheet, and the text is aligned left, right or centre. The whole field is dimmed
 * to half opacity when it is disabled. DoLoadContent must run before drawing, because it loads the
 * font and the sheet and computes the strip's source rectangle from textureIndex and textureCount.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.UI;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;
using TextAlignment = Vellalia.Core.UI2.TextAlignment;
using TextHelper = Vellalia.Core.UI2.TextHelper;

namespace Vellalia.UI.Menu
{
    class MenuEdit : Widget2
    {
        private string fontName = "";
        private Texture2D texture;
        private Rectangle sourceRect = Rectangle.Empty;
        private SpriteFont font;

        private int textureIndex;
        private int textureCount;
        private int height;

        public Color TextColor = Color.White;
        public SpriteFont Font { get {return font;} }
        public int XOffset = 10;
        public int YOffset = 9;
        public int TextSpacing;
        public string Text = "";
        public bool Enabled = true;
        public TextAlignment Alignment;

        public MenuEdit(IWidgetManager manager, IWidget parent, string fontName, int textureIndex, int textureCount)
            : base(manager, parent)
        {
            this.fontName = fontName;
            this.textureIndex = textureIndex;
            this.textureCount = textureCount;
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            font = defaultContent.Load<SpriteFont>(fontName);
			texture = defaultContent.Load<Texture2D> ("Menu/MenuEditFields");

            // The sheet is split into textureCount equal horizontal strips. For example, a 120 px
            // sheet with textureCount 3 gives 40 px strips, and textureIndex 2 selects the strip
            // that starts at y 80. A count of zero or less uses the whole texture and avoids
            // dividing by zero.
            if (textureCount > 0)
                height = texture.Height / textureCount;
            else
                height = texture.Height;

            sourceRect = new Rectangle(0, textureIndex * height, texture.Width, height);
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Spacing is set on every draw because ContentManager returns the same SpriteFont
            // instance to every widget that loads this font name.
            font.Spacing = TextSpacing;

            spriteBatch.Begin ();
            try {
                float alpha = 1f;
                if (!Enabled)
                    alpha = 0.5f;

                // The parent's alpha is multiplied in, so a disabled field inside a half-faded
                // parent draws at 0.25 opacity.
                alpha *= color.A / 255f;

                spriteBatch.Draw(texture, Position, sourceRect, Color.White*alpha, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0.0f);

                if (Text != "")
                {
                    Vector2 position = Position;

                    // The X anchor depends on the alignment. Right-aligned text ends XOffset
                    // pixels before the right edge, and centred text is centred XOffset pixels
                    // right of the middle. Offsets are in unscaled texture pixels and are
                    // multiplied by Scale.
                    if (Alignment == TextAlignment.taLeft)
                        position.X += XOffset * Scale;
                    else if (Alignment == TextAlignment.taRight)
						position.X += ((texture.Width - XOffset)) * Scale;
					else if (Alignment == TextAlignment.taCenter)
						position.X += ((texture.Width / 2 + XOffset)) * Scale;
						
                    position.Y += YOffset * Scale;

                    TextHelper.DrawTextEx(spriteBatch, font, Text, position, Alignment, Scale, TextColor * alpha);
                }
            }
            finally {
                spriteBatch.End();
            }
        }

        public override void UnLoadContent()
        {
            this.font = null;
            this.texture = null;

            base.UnLoadContent();
        }

    }
}
