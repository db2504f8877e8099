namespace Vellalia
{
	// suits; each value is its face frame in the card strips
	public enum CardType
	{
		Herz = 2,
		Karo = 3,
		Pik = 4,
		Kreuz = 5
	}
}
