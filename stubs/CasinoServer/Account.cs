using System;

namespace CasinoServer
{
	/// <summary>
	/// One user's account as the stand-in server keeps it: a tab-separated line of its file.
	/// </summary>
	public class Account
	{
		public string ID, Name, Unlocked = "", Purchases = "";
		public int Credits, WaitFlag, PlayerNo;
		public DateTime WaitStart, Created;

		public static Account Parse(string line)
		{
			string[] v = line.Split('\t');
			return new Account { ID = v[0], Name = v[1], Credits = int.Parse(v[2]), Unlocked = v[3], WaitFlag = int.Parse(v[4]),
				WaitStart = new DateTime(long.Parse(v[5])), PlayerNo = int.Parse(v[6]), Created = new DateTime(long.Parse(v[7])), Purchases = v[8] };
		}

		public override string ToString()
		{
			return string.Join("\t", ID, Name, Credits, Unlocked, WaitFlag, WaitStart.Ticks, PlayerNo, Created.Ticks, Purchases);
		}
	}
}
