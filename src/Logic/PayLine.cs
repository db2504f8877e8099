using System;
using System.Linq;

namespace Vellalia.Logic
{
	/// <summary>
	/// One pay line, or the scatter line (Line 11) that pays scatters anywhere
	/// </summary>
	public class PayLine
	{
		private int[] rows;
		private SlotSymbol[] symbols;

		public int Line { get; private set; }
		public bool Scatter { get { return rows == null; } }
		public bool LineWon { get { return Win > 0; } }

		/// <summary>
		/// Symbols in a row from the left, or scatters anywhere
		/// </summary>
		public int Count { get; private set; }

		/// <summary>
		/// Win in cents
		/// </summary>
		public int Win { get; private set; }

		/// <param name="rows">Row on each reel; null for the scatter line</param>
		public PayLine(int line, int[] rows)
		{
			Line = line;
			this.rows = rows;
		}

		/// <summary>
		/// Symbol along the line; on the scatter line of the whole stop, reel by reel
		/// </summary>
		public SlotSymbol Symbol(int index)
		{
			return symbols[index];
		}

		internal void CalculateWinning(SlotMatrix m, int stake)
		{
			if (Scatter)
			{
				symbols = new SlotSymbol[15];
				for (int i = 0; i < 15; i++)
					symbols[i] = m.GetValues(i / 3, i % 3);
				Count = symbols.Count(SlotInfo.IsScatter);
			}
			else
			{
				symbols = new SlotSymbol[5];
				for (int i = 0; i < 5; i++)
					symbols[i] = m.GetValues(i, rows[i]);
				Count = 0;
				while (Count < 5 && symbols[Count] == symbols[0] && !SlotInfo.IsScatter(symbols[0]))
					Count++;
			}

			SlotSymbol symbol = Scatter ? SlotSymbol.Diamond : symbols[0];
			Win = Count >= 3 ? m.PARSheet.PayTable[(int)symbol, Count - 3] * stake : 0;
		}

		/// <summary>
		/// Map [reel, row]: 1 for the winning symbols, -2 for the rest of the line, 0 off the line
		/// </summary>
		public void ToSlotMap(ref int[,] map, bool clear, bool feature)
		{
			ToMap(map, clear, -2);
		}

		/// <summary>
		/// Map [reel, row]: 1 for the winning symbols, 0 elsewhere
		/// </summary>
		public void ToAnimationMap(ref int[,] map, bool clear, bool feature)
		{
			ToMap(map, clear, 0);
		}

		protected void ToMap(int[,] map, bool clear, int rest)
		{
			if (clear) Array.Clear(map, 0, map.Length);
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					int value;
					if (Scatter)
						value = SlotInfo.IsScatter(symbols[i * 3 + j]) ? 1 : 0;
					else
						value = rows[i] != j ? 0 : (i < Count ? 1 : rest);
					if (map[i, j] <= 0 && value != 0) map[i, j] = value;
				}
			}
		}
	}
}
