using System;

namespace Vellalia.Logic
{
	public static class WinLineHelper
	{
		/// <summary>
		/// Duration of the win presentation in ms: a step per won line, 200 ms per stake won, at most 10 s
		/// </summary>
		public static float WinAnimationDuration(PayLines lines)
		{
			return Math.Max(950f * lines.WinCount, Math.Min(200f * lines.CalcTotalWin() / lines.Einsatz, 10000f));
		}
	}
}
