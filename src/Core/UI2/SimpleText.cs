/*
 * Loads its SpriteFont by FontName, so FontName must be set before content loads, and draws either
 * Text or Lines in a batch of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;

namespace Vellalia.Core.UI2
{
	/// <summary>
	/// A text in a SpriteFont, anchored at its TopLeft by its alignment; one line or several.
	/// </summary>
	public class SimpleText : Widget2
	{
		private SpriteFont font;

		public string FontName = "";
		public string Text = "";
		public string[] Lines = new string[0];
		public bool Multiline;
		public Color TextColor = Color.White;
		public float Spacing;
		public TextAlignment Alignment = TextAlignment.taLeft;

		public SpriteFont Font
		{
			get { return font; }
		}

		public SimpleText(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		protected override void DoLoadContent(ContentManager content)
		{
			font = content.Load<SpriteFont>(FontName);
		}

		public override void UnLoadContent()
		{
			font = null;
			base.UnLoadContent();
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			// Opens its own batch, so it must not be drawn while another Begin on the same
			// SpriteBatch is still open.
			spriteBatch.Begin();
			try
			{
				// ContentManager hands out a cached font, so Spacing is set on every draw because
				// other texts may share that font.
				font.Spacing = Spacing;
				// The caller's alpha fades the text; for example, A = 128 gives about half of
				// TextColor.
				Color textColor = TextColor * (color.A / 255f);
				// In multiline mode, Text is ignored.
				if (Multiline)
					TextHelper.DrawTextMultiline(spriteBatch, font, Lines, 0, Position, Alignment, Scale, textColor);
				else
					TextHelper.DrawTextEx(spriteBatch, font, Text, Position, Alignment, Scale, textColor);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
