/*
 * Draws one card from a six-frame texture strip owned by the parent CardGame. Depending on Front,
 * it shows either the back frame or the frame matching the card's type. Nothing is drawn until a
 * Card is assigned.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Core.GameObjects
{
	public class CardWidget : Widget2
	{
		private CardGame cardGame = null;
		private Texture2D texture = null;
		private Card card = null;
		private bool front = false;
		
		public Card Card {
			get { return this.card; }
			set { this.card = value; }
		}
		
		public bool Front {
			get { return this.front; }
			set { this.front = value; }
		}
		
		public CardWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			// The parent must be a CardGame; otherwise this cast throws InvalidCastException.
			this.cardGame = (CardGame)parent;
		}
		
		protected override void DoLoadContent(ContentManager content)
		{
			// the texture contain all 6 cards, only one is visible at a time
			texture = cardGame.textureCardTiny;
			// The widget is sized to a single frame, one sixth of the strip's width.
			Width = texture.Width / 6;
			Height= texture.Height;
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			if (this.card != null) {
				SpriteBatchExtension.Begin(spriteBatch);
				// End sits in finally so the batch is closed even if a Draw call throws.
				try {
					if (!this.front) {
						spriteBatch.Draw(this.texture, this.Position, this.CardSrcRect(CardFrame.DeckRot), color);
					}
					else {
						spriteBatch.Draw(this.texture, this.Position, this.CardSrcRect((CardFrame)this.card.Type), color);						
					}
				}
				finally {
					spriteBatch.End();
				}
			}
		}
		
		protected Rectangle CardSrcRect(CardFrame frame)
		{
			int index = (int)frame;
			// Frame n starts n widths into the strip, so with Width 80, frame 3 is taken from x
			// 240.
			return new Rectangle(index * this.Width, 0, this.Width, this.Height); 
		}
	}
}
