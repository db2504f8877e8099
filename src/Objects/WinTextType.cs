namespace Vellalia.Objects
{
	/// <summary>
	/// Rows of Moon/Textures/Win/wintext
	/// </summary>
	public enum WinTextType
	{
		BigWin,
		SuperBigWin,
		MegaWin
	}
}
