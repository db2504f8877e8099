namespace Vellalia.Logic
{
	/// <summary>
	/// The symbols of the reels in texture order; Diamond is the scatter
	/// </summary>
	public enum SlotSymbol
	{
		Nine,
		Ten,
		Jack,
		Queen,
		King,
		Ace,
		Star,
		Comet,
		Rocket,
		Moon,
		Diamond
	}
}
