/*
 * Builds a deck from four card types and shuffles it on construction; GetCards hands out a new
 * list in the current order, so callers reordering that list leave the deck untouched.
 */
using System.Collections.Generic;

using Vellalia.Core.RNG;

namespace Vellalia.Objects
{
    public class CardFactory
    {
        private List<Card> items;

        public CardFactory()
        {
            items = new List<Card>();
            GenerateDeck();
            Shuffle();
        }

        public void Shuffle()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Swaps position i with one drawn by CasinoRNG.GetNumber(i, 52); the fixed 52
                // matches GenerateDeck's four types of 13 cards each.
                int j = CasinoRNG.GetNumber(i, 52);

                Card c = items[i];
                Card c2 = items[j];

                items[i] = c2;
                items[j] = c;
            }
        }

        protected void GenerateDeck()
        {
            items.Clear();
            for (int i = 2; i <= 5; i++)
            {
                for (int j = 1; j <= 13; j++)
                {
                    Card c = new Card((CardType)i);
                    items.Add(c);
                }
            }            
        }

        public List<Card> GetCards()
        {
            List<Card> list = new List<Card>();
            foreach (Card c in items)
            {
                list.Add(c);
            }

            return list;
        }
    }
}
