/*
 * A card carries only its suit, which is fixed when the card is made.
 */
namespace Vellalia
{
	public class Card
	{
		public CardType Type { get; private set; }

		public Card(CardType type)
		{
			Type = type;
		}
	}
}
