using System;

using Vellalia.Core.Net;

namespace Vellalia
{
	public static class Program
	{
		/// <summary>
		/// Starts the game. The casino server and the random number service are taken from
		/// --server and --random, else from MOON_SERVER and MOON_RANDOM.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			CasinoClient.ServerAddress = Setting(args, "--server", "MOON_SERVER", CasinoClient.ServerAddress);
			CasinoClient.RandomAddress = Setting(args, "--random", "MOON_RANDOM", CasinoClient.RandomAddress);

			using (SlotmachineGame game = new SlotmachineGame())
			{
				game.Run();
			}
		}

		private static string Setting(string[] args, string option, string variable, string def)
		{
			int index = Array.IndexOf(args, option);
			if (index >= 0 && index + 1 < args.Length)
				return args[index + 1];
			return Environment.GetEnvironmentVariable(variable) ?? def;
		}
	}
}
