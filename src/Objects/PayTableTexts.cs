/*
 * Two pay-table number labels built on ScoreText, differing only in font, value offset and the
 * size of their highlight mark. Setting Highlighted flips the text between white and black. Draw
 * paints the mark first, and the base class then draws the numbers over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Vellalia.Core.Interfaces;
using Vellalia.Core.UI;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Objects
{
	public class PayTableTextLarge : ScoreText
	{
		protected Texture2D textureHighlight;

		private bool highlighted = false;

		public bool Highlighted
		{
			get { return highlighted; }
			set
			{
				// Only acts on a real change, so setting the same value again leaves TextColor
				// alone.
				if (value != highlighted)
				{
					highlighted = value;

					if (highlighted)
					{
						TextColor = Color.Black;
					}
					else
					{
						TextColor = Color.White;
					}
				}
			}
		}

		public PayTableTextLarge(IWidgetManager manager, IWidget parent)
			: base(manager, parent, "FontPt")
		{
			valuesOffset = 2;
			charOffsetL = 1;
			charOffsetS = 1;
			charCountL = 10;
            ContentName = "default";
		}

		public override void LoadContent(ContentManager content)
		{
			// The mark loads from the same content manager that the base class uses for its font.
			textureHighlight = content.Load<Texture2D>("Textures/WinMarkLarge"); base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureHighlight = null; base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (Highlighted)
			{
				spriteBatch.Begin();

				try
				{
					// Places the mark so its bottom-right corner sits at (X + 7, Y + 1). For
					// example, a 100 by 30 mark with X 200 and Y 50 lands at (107, 21). Its alpha
					// follows transitionPosition.
					spriteBatch.Draw(textureHighlight, new Vector2(X - textureHighlight.Width + 7, Y - textureHighlight.Height + 1), Color.White * transitionPosition);
				}
				finally
				{
					spriteBatch.End();
				}
			}
			// Drawn after the mark so the numbers sit on top of it.
			base.Draw(spriteBatch);
		}
	}

	/// <summary>
	/// Same as PayTableTextLarge, but with FontPt2, valuesOffset 1 and the small mark.
	/// </summary>
	public class PayTableTextSmall : ScoreText
	{
		protected Texture2D textureHighlight;

		private bool highlighted = false;

		public bool Highlighted
		{
			get { return highlighted; }
			set
			{
				if (value != highlighted)
				{
					highlighted = value;

					if (highlighted)
					{
						TextColor = Color.Black;
					}
					else
					{
						TextColor = Color.White;
					}
				}
			}
		}

		public PayTableTextSmall(IWidgetManager manager, IWidget parent)
			: base(manager, parent, "FontPt2")
		{
			valuesOffset = 1;
			charOffsetL = 1;
			charOffsetS = 1;
			charCountL = 10;
            ContentName = "default";
		}

		public override void LoadContent(ContentManager content)
		{
			textureHighlight = content.Load<Texture2D>("Textures/WinMarkSmall"); base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureHighlight = null; base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (Highlighted)
			{
				spriteBatch.Begin();

				try
				{
					spriteBatch.Draw(textureHighlight, new Vector2(X - textureHighlight.Width + 7, Y - textureHighlight.Height + 1), Color.White * transitionPosition);
				}
				finally
				{
					spriteBatch.End();
				}
			}
			base.Draw(spriteBatch);
		}
	}
}
