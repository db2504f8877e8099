using System.Collections.Generic;

namespace Vellalia.Logic
{
	/// <summary>
	/// The PAR sheet: reel strips of the base game and the feature, and the pay table
	/// </summary>
	public class PARS
	{
		// copies of each symbol on a strip, in enum order; 31 (a prime) in all
		private static int[] baseWeights    = { 5, 5, 4, 4, 3, 3, 2, 2, 1, 1, 1 };
		private static int[] featureWeights = { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 1 };

		public SlotSymbol[][] Reels;
		public SlotSymbol[][] FeatureReels;

		/// <summary>
		/// Pays for 3, 4 and 5 of a symbol: times the line stake, the scatter times the total stake
		/// </summary>
		public int[,] PayTable;

		public void Initialize(int reels, int rows)
		{
			Reels = new SlotSymbol[reels][];
			FeatureReels = new SlotSymbol[reels][];
			for (int i = 0; i < reels; i++)
			{
				Reels[i] = Strip(baseWeights, 7 + 2 * i);
				FeatureReels[i] = Strip(featureWeights, 7 + 2 * i);
			}

			PayTable = new int[,]
			{
				{ 25, 100, 500 },
				{ 25, 100, 500 },
				{ 30, 125, 600 },
				{ 30, 125, 600 },
				{ 40, 150, 750 },
				{ 40, 150, 750 },
				{ 60, 250, 1000 },
				{ 60, 250, 1000 },
				{ 100, 500, 2500 },
				{ 100, 500, 2500 },
				{ 2, 20, 100 }
			};
		}

		/// <summary>
		/// Spreads the copies of each symbol over the strip, step apart
		/// </summary>
		protected static SlotSymbol[] Strip(int[] weights, int step)
		{
			List<SlotSymbol> list = new List<SlotSymbol>();
			for (int s = 0; s < weights.Length; s++)
			{
				for (int k = 0; k < weights[s]; k++)
					list.Add((SlotSymbol)s);
			}

			SlotSymbol[] strip = new SlotSymbol[list.Count];
			for (int i = 0; i < list.Count; i++)
				strip[i * step % list.Count] = list[i];
			return strip;
		}
	}
}
