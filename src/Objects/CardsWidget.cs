/*
 * Holds a row of six small card widgets, fills them from a card list, and toggles or draws them
 * together; only the first card starts face down.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;

namespace Vellalia.Objects
{
    public class CardsWidget : Widget2
    {
        public bool ShowFirstCard
        {
            get
            {
                // The getter and setter only touch the first card, the one InitCards leaves face
                // down.
                return cards[0].Front;
            }
            set
            {
                cards[0].Front = value;
            }
        }
        private CardWidget[] cards = new CardWidget[6];

        public CardsWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            InitCards();
        }

        public void UpdateCards(List<Card> cardList)
        {
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); i++)
            {
                // cardList needs at least six entries; fewer make the indexer throw.
                cards[i].Card = cardList[i];
            }
        }

        public void ShowCards(bool show)
        {
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); i++)
            {
                cards[i].Visible = show;
            }
        }

        public void DrawCards(SpriteBatch batch)
        {
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); i++)
            {
                cards[i].Draw(batch);
            }
        }

        protected void InitCards()
        {
            int x = 323;
            int y = 446;
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); i++)
            {
                // Children get this widget's Parent, which CardWidget casts to CardGame.
                cards[i] = new CardWidget(manager, Parent);
                cards[i].TopLeft = new Vector2(x, y);
                cards[i].Visible = false;
                cards[i].Front = i > 0;
                // Cards are 92 pixels apart starting at x 323, so the six sit at 323, 415, 507,
                // 599, 691 and 783, all at y 446.
                x += 92;
            }
        }
    }
}
