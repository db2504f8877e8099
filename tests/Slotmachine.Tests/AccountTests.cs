/*
 * Runs the casino client and the player account against a local casino server, started for each
 * test on a free port with a temporary accounts file. WithServer points the client's static
 * addresses at that server, and afterwards it stops the server and deletes the file. Its WaitFor
 * and Call helpers poll for answers that arrive asynchronously. The tests cover every client call,
 * the server's error codes, a server that cannot be reached, the account's credits, unlocks and
 * refill wait, and trial expiry by the server's creation date.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CasinoServer;
using Vellalia.Core.Info;
using Vellalia.Core.Logic;
using Vellalia.Core.Net;
using Xunit;

namespace Slotmachine.Tests
{
	/// <summary>
	/// Starts a stand-in casino server for each test and points the client at it.
	/// </summary>
	public abstract class WithServer : IDisposable
	{
		internal Server server;
		/// <summary>
		/// Field initialisers run before the constructor body, so the file and the port exist when
		/// the server is built.
		/// </summary>
		internal string file = Path.GetTempFileName();
		internal int port = FreePort();

		protected WithServer()
		{
			server = new Server(port, file);
			server.Start();
			// Both addresses are static, so every client in the process talks to this test's
			// server until another test sets them.
			CasinoClient.ServerAddress = CasinoClient.RandomAddress = "http://127.0.0.1:" + port + "/";
		}

		/// <summary>
		/// xUnit creates the class anew for each test and calls Dispose after it, so each test gets
		/// its own server and file and removes them.
		/// </summary>
		public void Dispose()
		{
			server.Stop();
			File.Delete(file);
		}

		internal static int FreePort()
		{
			// Port 0 lets the system pick a free port; the listener is stopped at once so the
			// server can bind that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		internal static void WaitFor(Func<bool> done)
		{
			// Polls up to 200 times with 25 ms pauses, about five seconds, then fails unless the
			// condition holds.
			for (int i = 0; i < 200 && !done(); i++)
				Thread.Sleep(25);
			Assert.True(done());
		}

		internal static CasinoClientResponse Call(Func<Action<CasinoClientResponse>, bool> call)
		{
			CasinoClientResponse result = null;
			// The call must report that it was sent; its answer comes later through the callback,
			// which WaitFor polls for.
			Assert.True(call(r => result = r));
			WaitFor(() => result != null);
			return result;
		}
	}

	public class AccountTests : WithServer
	{
		[Fact]
		public void EveryCallWorksAgainstServerAndAccountsSurviveRestart()
		{
			ICasinoClient c = CasinoClient.Client;
			CasinoClientResponse r = Call(cb => c.ApiLogin("u1", "Ann", "en", cb));
			Assert.Equal(0, r.ErrorCode);
			Assert.Equal(Server.StartCredits, r.AsInteger("Credits"));
			Assert.Equal(DateTime.Today, r.AsDateTime("CreationDate"));
			Assert.Equal(0, Call(cb => c.ApiUpdateCredits("u1", 1234, cb)).ErrorCode);
			Assert.Equal(0, Call(cb => c.ApiUpdateUnlocked("u1", "a,b", cb)).ErrorCode);
			Assert.Equal(0, Call(cb => c.ApiUpdateWait("u1", 1, cb)).ErrorCode);
			Assert.Equal(0, Call(cb => c.ApiLogPurchase("u1", "p1", "moon", "r", cb)).ErrorCode);
			Assert.Equal(0, Call(cb => c.ApiLogPurchase2("u1", "p2", "moon", "r;x", cb)).ErrorCode);
			Assert.Equal("p1,p2,", server.Accounts["u1"].Purchases);

			r = Call(cb => c.QueryRandom(1, 2, 5, 7, cb));
			Assert.Equal(5, r.AsInteger("count"));
			for (int i = 0; i < 5; i++)
				Assert.InRange(r.AsInteger("index" + i), 1, 2);

			// A new server on the same file must read the account back: the name, 1234 credits,
			// the unlocks and the wait flag set above.
			server.Stop();
			server = new Server(port, file);
			server.Start();
			r = Call(cb => c.ApiLogin("u1", "Ann", "en", cb));
			Assert.Equal("Ann|1234|a,b|1|1", string.Join("|", r["Username"], r["Credits"], r["Unlocked"], r["NeedWait"], r["PlayerNo"]));
		}

		[Fact]
		public void ServerErrorCodeAndNoServerReachCaller()
		{
			ICasinoClient c = CasinoClient.Client;
			Assert.Equal(1, Call(cb => c.ApiLogin("", "Ann", "en", cb)).ErrorCode);
			Assert.Equal(2, Call(cb => c.ApiUpdateCredits("nobody", 5, cb)).ErrorCode);
			Assert.Equal(2, Call(cb => c.ApiLogPurchase2("nobody", "p", "moon", "r", cb)).ErrorCode);

			server.Stop();
			// With no server, the answer still comes through the callback, with error code -1.
			Assert.Equal(-1, Call(cb => c.ApiLogin("u1", "Ann", "en", cb)).ErrorCode);
			Assert.Equal(-1, Call(cb => c.ApiUpdateWait("u1", 0, cb)).ErrorCode);
			Assert.Equal(-1, Call(cb => c.QueryRandom(1, 6, 2, 0, cb)).ErrorCode);
		}

		[Fact]
		public void AccountLogsInKeepsCreditsOnServerAndLocally()
		{
			PlayerAccount a = new PlayerAccount();
			a.Login();
			WaitFor(() => a.LoginDone);
			Assert.True(a.LoggedIn);
			Assert.Equal(Server.StartCredits, a.Credits);

			a.Credits = 4321;
			a.Net_UpdateCredits();
			a.Unlock("lines");
			a.StartWait();
			Account s = server.Accounts[DeviceInfo.ANID];
			// The updates reach the server asynchronously, so the test polls the server's record.
			WaitFor(() => s.Credits == 4321 && s.Unlocked == "lines" && s.WaitFlag == 1);

			PlayerAccount b = new PlayerAccount();
			// A fresh account that only loads, without logging in, must already see the new
			// values.
			b.Load();
			Assert.Equal(4321, b.Credits);
			Assert.True(b.IsUnlocked("lines") && b.Waiting);

			// the server resumes the wait with the time it has run
			s.WaitStart = DateTime.Now.AddSeconds(-10);
			b = new PlayerAccount();
			b.Login();
			WaitFor(() => b.LoginDone);
			Assert.True(b.Waiting);
			// The remaining wait is expected to count from the server's start time, set ten
			// seconds back, and not from this login.
			Assert.InRange((b.WaitEnd - DateTime.Now).TotalSeconds, 15, 21);
			b.EndWait();
			WaitFor(() => s.WaitFlag == 0);
		}

		[Fact]
		public void TrialExpiresByServerDateAndNeedsServer()
		{
			PlayerAccount a = new PlayerAccount();
			Assert.True(a.Trial);
			Assert.False(a.TrialExpired);

			a.Login();
			WaitFor(() => a.LoginDone);
			server.Accounts[DeviceInfo.ANID].Created = DateTime.Today.AddDays(-15);
			a.Login();
			WaitFor(() => a.LoginDone);
			// A creation date 15 days back on the server expires the trial at the next login;
			// setting Trial to false clears the expiry.
			Assert.True(a.TrialExpired);
			Assert.False(a.InternetIsNeeded);
			a.Trial = false;
			Assert.False(a.TrialExpired);

			server.Stop();
			a = new PlayerAccount();
			a.Credits = 777;
			a.Login();
			WaitFor(() => a.LoginDone);
			// Without a server, a trial account needs the internet but keeps its local 777
			// credits.
			Assert.True(a.InternetIsNeeded);
			Assert.Equal(777, a.Credits);
			a.Trial = false;
			Assert.False(a.InternetIsNeeded);
		}
	}
}
