using System;
using System.Collections.Generic;
using System.Linq;
using Vellalia.Objects;
using Vellalia.Reels;

namespace Vellalia.Logic
{
	/// <summary>
	/// The ten pay lines and the scatter line at index 10
	/// </summary>
	public class PayLines
	{
		private static int[][] lineRows = new int[][]
		{
			new int[] { 1, 1, 1, 1, 1 },
			new int[] { 0, 0, 0, 0, 0 },
			new int[] { 2, 2, 2, 2, 2 },
			new int[] { 0, 1, 2, 1, 0 },
			new int[] { 2, 1, 0, 1, 2 },
			new int[] { 0, 0, 1, 2, 2 },
			new int[] { 2, 2, 1, 0, 0 },
			new int[] { 1, 0, 0, 0, 1 },
			new int[] { 1, 2, 2, 2, 1 },
			new int[] { 0, 1, 1, 1, 0 }
		};

		// total win of a BigWin, SuperBigWin, MegaWin in stakes
		private static int[] winTypeFactors = { 15, 30, 60 };

		// free spins for 3, 4, 5 scatters
		private static int[] freeSpins = { 8, 12, 20 };

		private List<PayLine> lines = new List<PayLine>();

		public PayLines()
		{
			for (int i = 0; i < lineRows.Length; i++)
				lines.Add(new PayLine(i + 1, lineRows[i]));
			lines.Add(new PayLine(11, null));
			LineCount = 10;
		}

		public int Count { get { return lines.Count; } }
		public PayLine this[int index] { get { return lines[index]; } }

		/// <summary>
		/// Lines played; the lines above are not evaluated
		/// </summary>
		public int LineCount { get; set; }

		/// <summary>
		/// Total stake of the spin in cents
		/// </summary>
		public int Einsatz { get; set; }

		/// <summary>
		/// Reels from the left that each show a scatter
		/// </summary>
		public int TeaserCount { get; private set; }

		public int ScatterCount { get { return lines[10].Count; } }
		public int WinCount { get { return GetWinLines().Count; } }
		public int MaxWinCount { get { return lines.Max(l => l.LineWon ? l.Count : 0); } }
		public bool WinAlert { get { return WinType >= 0; } }

		/// <summary>
		/// Row of WinTextType for the total win, -1 below a big win
		/// </summary>
		public int WinType
		{
			get
			{
				int total = CalcTotalWin();
				int type = -1;
				while (type < winTypeFactors.Length - 1 && total > 0 && total >= winTypeFactors[type + 1] * Einsatz)
					type++;
				return type;
			}
		}

		/// <summary>
		/// Free spins the last stop awards
		/// </summary>
		public int FreeSpins { get { return ScatterCount < 3 ? 0 : freeSpins[ScatterCount - 3]; } }

		/// <summary>
		/// A line pays times Einsatz / LineCount, the scatter times Einsatz
		/// </summary>
		public void CalculateWinning(SlotMatrix m)
		{
			for (int i = 0; i < lines.Count; i++)
				lines[i].CalculateWinning(m, lines[i].Scatter ? Einsatz : (i < LineCount ? Einsatz / LineCount : 0));

			TeaserCount = 0;
			while (TeaserCount < 5 && m.ScatterCountToReel(TeaserCount) > TeaserCount)
				TeaserCount++;
		}

		public int CalcTotalWin()
		{
			return lines.Sum(l => l.Win);
		}

		/// <summary>
		/// The won lines in index order
		/// </summary>
		public List<PayLine> GetWinLines()
		{
			return lines.FindAll(l => l.LineWon);
		}

		public void ToSlotMap(ref int[,] map, bool feature)
		{
			Array.Clear(map, 0, map.Length);
			foreach (PayLine line in GetWinLines())
				line.ToSlotMap(ref map, false, feature);
		}

		public void ToAnimationMap(ref int[,] map, bool feature)
		{
			Array.Clear(map, 0, map.Length);
			foreach (PayLine line in GetWinLines())
				line.ToAnimationMap(ref map, false, feature);
		}

		/// <summary>
		/// Symbols of the animated cells
		/// </summary>
		public void ToAnimationList(List<SlotSymbol> list, Slotmachine sm)
		{
			int[,] map = new int[5, 3];
			ToAnimationMap(ref map, false);
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (map[i, j] != 0) list.Add(sm.StopValues.GetValues(i, j));
				}
			}
		}
	}
}
