// Stand-in for the company's casino server (gamingapi.php, as CasinoClient calls it) and for
// random.org's integer service, so the game runs and is tested on this machine (127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace CasinoServer
{
	public class Server
	{
		public static int StartCredits = 50000;

		public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

		private HttpListener listener = new HttpListener();
		private string fileName;

		public Server(int port, string fileName)
		{
			this.fileName = fileName;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			if (File.Exists(fileName))
			{
				foreach (string line in File.ReadAllLines(fileName))
				{
					Account a = Account.Parse(line);
					Accounts[a.ID] = a;
				}
			}
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Serve);
		}

		public void Stop()
		{
			listener.Close();
		}

		private async Task Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch
				{
					return;
				}
				byte[] answer = Encoding.UTF8.GetBytes(Answer(context.Request));
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}

		/// <summary>
		/// Error codes: 0 ok, 1 bad command, 2 unknown user, 3 unknown function.
		/// </summary>
		private string Answer(HttpListenerRequest request)
		{
			try
			{
				NameValueCollection q = request.QueryString;
				if (request.Url.AbsolutePath.EndsWith("/integers/"))
				{
					// plain numbers one a line, max inclusive
					int min = int.Parse(q["min"]), max = int.Parse(q["max"]);
					// Ignores every parameter but num, min and max, always writes one number per
					// line and never range-checks them. random.org limits these values and answers
					// a request out of range with an error message. Here a bad value falls through
					// to the catch and gives "1".
					return string.Concat(Enumerable.Range(0, int.Parse(q["num"])).Select(i => Random.Shared.Next(min, max + 1) + "\n"));
				}

				string function = q["function"];
				string cmd = function == "apiLogPurchase2" ? new StreamReader(request.InputStream).ReadToEnd() : q["cmd"];
				string[] v = Encoding.UTF8.GetString(Convert.FromBase64String(cmd)).Split(';', 4);
				Account a;
				Accounts.TryGetValue(v[0], out a);

				if (function == "apiLogin")
				{
					if (v[0] == "" || v.Length < 3)
						return "1";
					if (a == null)
						Accounts[v[0]] = a = new Account { ID = v[0], Credits = StartCredits, PlayerNo = Accounts.Count + 1, Created = DateTime.Today };
					a.Name = v[1];
					Save();
					int waitTime = a.WaitFlag == 0 ? 0 : (int)(DateTime.Now - a.WaitStart).TotalSeconds;
					return string.Join("|", a.Name, a.Credits, a.Unlocked, a.WaitFlag, waitTime, a.WaitFlag, a.PlayerNo, a.Created.ToString("yyyy-MM-dd"));
				}
				if (a == null)
					return "2";
				switch (function)
				{
					case "apiUpdateCredits":
						a.Credits = int.Parse(v[1]);
						break;
					case "apiUpdateUnlocked":
						a.Unlocked = v[1];
						break;
					case "apiUpdateWait":
						a.WaitFlag = int.Parse(v[1]);
						a.WaitStart = DateTime.Now;
						break;
					case "apiLogPurchase":
					case "apiLogPurchase2":
						a.Purchases += v[1] + ",";
						Console.WriteLine("purchase: " + string.Join(";", v));
						break;
					default:
						return "3";
				}
				Save();
				return "0";
			}
			catch
			{
				return "1";
			}
		}

		private void Save()
		{
			File.WriteAllLines(fileName, Accounts.Values.Select(a => a.ToString()));
		}
	}
}
