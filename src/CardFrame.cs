namespace Vellalia
{
	// frame in the 6-frame card strips: 0 red back, 1 the other back, 2..5 the faces (CardType)
	public enum CardFrame
	{
		DeckRot = 0
	}
}
