namespace Vellalia.Logic
{
	public static class SlotInfo
	{
		/// <summary>
		/// Texture name of the symbol under Moon/Symbols/Low/
		/// </summary>
		public static string SlotSymbolName(SlotSymbol symbol)
		{
			return symbol.ToString().ToLowerInvariant();
		}

		public static bool IsScatter(SlotSymbol symbol)
		{
			return symbol == SlotSymbol.Diamond;
		}
	}
}
