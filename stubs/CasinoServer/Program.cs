using System;
using System.Threading;

namespace CasinoServer
{
	/// <summary>
	/// Starts the stand-in casino server: CasinoServer [port, default 8090] [accounts file, default accounts.txt].
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
			new Server(port, args.Length > 1 ? args[1] : "accounts.txt").Start();
			Console.WriteLine("Casino server stand-in on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
