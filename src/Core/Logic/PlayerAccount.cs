/*
 * Keeps the player's credits, unlocked products and refill wait in one lazily created instance
 * that loads itself from a local file. Login asks the casino server for the account, and on
 * success the server's values overwrite the local ones. Each later change is sent to the server
 * with its reply ignored and is then saved locally. LoginDone and LoggedIn together tell callers
 * whether the login has finished and whether it reached the server.
 */
using System;
using System.Collections.Generic;

using Vellalia.Core.Info;
using Vellalia.Core.Localization;
using Vellalia.Core.Net;
using Vellalia.Core.Serialization;

namespace Vellalia.Core.Logic
{
	/// <summary>
	/// The player's account: kept on the casino server, saved locally between runs.
	/// </summary>
	public class PlayerAccount
	{
		private const string FileName = "account.dat";

		private static PlayerAccount instance;

		public static string AppID = "moon";
		public static int RefillValue = 50000;
		public static int StartCredits = 50000;
		public static TimeSpan TrialTime = TimeSpan.FromDays(14);
		public static TimeSpan RefillWaitTime = TimeSpan.FromSeconds(30);

		private List<string> unlocked = new List<string>();

		public DateTime CreationDate;
		public int PlayerNo;

		public bool Trial { get; set; }
		public int Credits { get; set; }
		public bool LoggedIn { get; private set; }
		public bool LoginDone { get; private set; }
		public bool Waiting { get; private set; }
		public DateTime WaitEnd { get; private set; }

		public static PlayerAccount Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayerAccount();
					// Load runs on first access; when no saved file exists, the constructor's
					// trial defaults remain.
					instance.Load();
				}
				return instance;
			}
		}

		internal PlayerAccount()
		{
			Trial = true;
			Credits = StartCredits;
			CreationDate = DateTime.Now;
		}

		public bool TrialExpired
		{
			// Example: with the default 14 days, a trial created 15 days ago has expired.
			get { return Trial && DateTime.Now - CreationDate > TrialTime; }
		}

		public bool InternetIsNeeded
		{
			// True when a trial's login has finished without reaching the server.
			get { return Trial && LoginDone && !LoggedIn; }
		}

		public void Login()
		{
			LoggedIn = false;
			LoginDone = false;
			// When ApiLogin returns false, the login counts as done at once with LoggedIn still
			// false, so callers waiting on LoginDone can go on.
			if (!CasinoClient.Client.ApiLogin(DeviceInfo.ANID, Environment.UserName, MultiLanguageSupport.CurrentCultureName, LoginResponse))
				LoginDone = true;
		}

		private void LoginResponse(CasinoClientResponse response)
		{
			if (response.Succeeded)
			{
				Credits = response.AsInteger("Credits");
				unlocked = new List<string>(response.AsString("Unlocked").Split(',', StringSplitOptions.RemoveEmptyEntries));
				// the server tells how many seconds the wait has run
				Waiting = response.AsInteger("NeedWait") != 0;
				// Example: with a 30-second RefillWaitTime and a reported WaitTime of 10, the wait
				// ends 20 seconds from now.
				WaitEnd = DateTime.Now + RefillWaitTime - TimeSpan.FromSeconds(response.AsInteger("WaitTime"));
				PlayerNo = response.AsInteger("PlayerNo");
				CreationDate = response.AsDateTime("CreationDate");
				LoggedIn = true;
				Save();
			}
			// This is set on failure too, so waiting callers go on with the local values.
			LoginDone = true;
		}

		private static void NoResponse(CasinoClientResponse response)
		{
		}

		public void Net_UpdateCredits()
		{
			CasinoClient.Client.ApiUpdateCredits(DeviceInfo.ANID, Credits, NoResponse);
			Save();
		}

		public bool IsUnlocked(string productID)
		{
			return unlocked.Contains(productID);
		}

		public void Unlock(string productID)
		{
			if (!unlocked.Contains(productID))
				unlocked.Add(productID);
			// The whole list goes to the server joined by commas, so a product ID must not contain
			// a comma.
			CasinoClient.Client.ApiUpdateUnlocked(DeviceInfo.ANID, string.Join(",", unlocked), NoResponse);
			Save();
		}

		public void StartWait()
		{
			Waiting = true;
			WaitEnd = DateTime.Now + RefillWaitTime;
			CasinoClient.Client.ApiUpdateWait(DeviceInfo.ANID, 1, NoResponse);
			Save();
		}

		public void EndWait()
		{
			Waiting = false;
			CasinoClient.Client.ApiUpdateWait(DeviceInfo.ANID, 0, NoResponse);
			Save();
		}

		public void Save()
		{
			PersistentContainer pc = new PersistentContainer();
			pc.AsInteger("Credits", Credits);
			pc.AsString("Unlocked", string.Join(",", unlocked));
			pc.AsInteger("PlayerNo", PlayerNo);
			pc.AsDateTime("CreationDate", CreationDate);
			pc.AsBoolean("Waiting", Waiting);
			pc.AsDateTime("WaitEnd", WaitEnd);
			// The lock stops two saves through this instance from writing the file at the same
			// time.
			lock (this)
			{
				pc.SaveToFile(FileName);
			}
		}

		public void Load()
		{
			PersistentContainer pc = new PersistentContainer();
			// Nothing changes when no file can be loaded.
			if (pc.LoadFromFile(FileName))
			{
				Credits = pc.AsInteger("Credits");
				// Empty entries are dropped, so an empty stored string gives an empty list.
				unlocked = new List<string>(pc.AsString("Unlocked").Split(',', StringSplitOptions.RemoveEmptyEntries));
				PlayerNo = pc.AsInteger("PlayerNo");
				CreationDate = pc.AsDateTime("CreationDate");
				Waiting = pc.AsBoolean("Waiting");
				WaitEnd = pc.AsDateTime("WaitEnd");
			}
		}
	}
}
