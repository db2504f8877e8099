using System;
using Vellalia.Core.RNG;

namespace Vellalia.Logic
{
	/// <summary>
	/// One stop of the 5 reels x 3 rows
	/// </summary>
	public class SlotMatrix
	{
		private SlotSymbol[,] values = new SlotSymbol[5, 3];

		/// <summary>
		/// The PAR sheet the stop was generated from; its pay table rates the stop
		/// </summary>
		public PARS PARSheet;

		public int FirstScatterIndex
		{
			get
			{
				for (int i = 0; i < 5; i++)
				{
					if (ScatterCountToReel(i) > 0) return i;
				}
				return -1;
			}
		}

		/// <summary>
		/// A random stop on each strip of the base game or the feature
		/// </summary>
		public void Generate(PARS pars, bool feature)
		{
			SlotSymbol[][] reels = feature ? pars.FeatureReels : pars.Reels;
			for (int i = 0; i < 5; i++)
			{
				int stop = CasinoRNG.GetNumber(0, reels[i].Length);
				for (int j = 0; j < 3; j++)
					values[i, j] = reels[i][(stop + j) % reels[i].Length];
			}
			PARSheet = pars;
		}

		public SlotSymbol GetValues(int reel, int row)
		{
			return values[reel, row];
		}

		public void CopyTo(SlotMatrix dest)
		{
			Array.Copy(values, dest.values, values.Length);
			dest.PARSheet = PARSheet;
		}

		/// <summary>
		/// Scatters on the reels up to and including this one
		/// </summary>
		public int ScatterCountToReel(int reel)
		{
			return ScatterCountToLine(reel + 1);
		}

		/// <summary>
		/// Scatters on the reels before this one
		/// </summary>
		public int ScatterCountToLine(int reel)
		{
			int count = 0;
			for (int i = 0; i < reel; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (SlotInfo.IsScatter(values[i, j])) count++;
				}
			}
			return count;
		}
	}
}
