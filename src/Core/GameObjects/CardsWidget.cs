/*
 * Lays out six CardWidgets in a row and lets callers assign cards, toggle visibility and draw them
 * together. The cards are created as children of this widget's Parent, which CardWidget requires
 * to be a CardGame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Core.GameObjects
{
	public class CardsWidget : Widget2
	{
		CardWidget[] cards = new CardWidget[6];
				
		public bool ShowFirstCard {
			get { return this.cards[0].Front; }
			set { this.cards[0].Front = value; }
		}
				
		public CardsWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			this.InitCards();
		}
		
		public void UpdateCards(List<Card> cardList)
		{
			for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++) {
				// cardList needs at least six entries, and the first six fill the slots in order.
				this.cards[i].Card = cardList[i];
			}
		}
		
		public void ShowCards(bool show)
		{
			for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++) {
				this.cards[i].Visible = show;
			}
		}
		
		public void DrawCards(SpriteBatch batch)
		{
			// Draws every slot regardless of Visible; a card with no Card assigned draws nothing.
			for (int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++) {
				this.cards[i].Draw(batch);
			}
		}
		
		protected void InitCards()
		{
			int left = 397;
			int top = 164;
			
			for(int i = this.cards.GetLowerBound(0); i <= this.cards.GetUpperBound(0); i++) {
				// Runs from the constructor, after the base constructor has set manager and
				// Parent.
				this.cards[i] = new CardWidget(this.manager, this.Parent);
				this.cards[i].TopLeft = new Vector2(left, top);
				this.cards[i].Visible = false;
				// Slot 0 starts face down and the rest start face up.
				this.cards[i].Front = (i > 0);
				
				// The slots land at x 397, 485, 573, 661, 749 and 837.
				left += 88;
			}
		}
	}
}
