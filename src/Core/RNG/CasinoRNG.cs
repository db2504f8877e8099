using System;
using System.Security.Cryptography;

namespace Vellalia.Core.RNG
{
	public static class CasinoRNG
	{
		/// <summary>
		/// A number for the game's outcome from a cryptographic source, min inclusive, max exclusive.
		/// </summary>
		public static int GetNumber(int min, int max)
		{
			return RandomNumberGenerator.GetInt32(min, max);
		}

		/// <summary>
		/// A number for effects, min inclusive, max exclusive.
		/// </summary>
		public static int GetNumberRange(int min, int max)
		{
			return Random.Shared.Next(min, max);
		}
	}
}
