/*
 * Builds a 52-card list at construction and shuffles it in place by swapping each position with a
 * random other index. GetCards hands out a new list holding the same Card objects.
 */
using System.Collections.Generic;

using Vellalia.Core.RNG;

namespace Vellalia.Core.GameObjects
{
	public class CardFactory
	{
		private List<Card> items = null;
		
		public CardFactory()
		{
			this.items = new List<Card>();
			this.GenerateDeck();
			this.Shuffle();
		}
		
		public void Shuffle() 
		{
			for(int i = 0; i < this.items.Count; i++)
			{
				int next = CasinoRNG.GetNumber(0, 52);
				while(next == i)
					next = CasinoRNG.GetNumber(0, 52);
				
				Card temp = this.items[i];
				Card temp2 = this.items[next];
				this.items[i] = temp2;
				this.items[next] = temp;
			}
		}
		
		protected void GenerateDeck()
		{
			this.items.Clear();
			
			// Card types 2 through 5 each get 13 cards.
			for(int type = 2; type <= 5; type++)
				for(int value = 1; value <= 13; value++)
				{
					Card card = new Card((CardType)type);
					this.items.Add(card);
				}
		}
		
		public List<Card> GetCards()
		{
			List<Card> result = new List<Card>();
			foreach(Card card in this.items)
				result.Add(card);
			return result;
		}
	}
}
