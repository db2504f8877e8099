/*
 * Declares the server operations the game reaches through CasinoClient.Client. Each one takes its
 * arguments plus a callback for the CasinoClientResponse, and returns true once the request has
 * been started; on false no callback follows.
 */
using System;
using Vellalia.Core.Serialization;

namespace Vellalia.Core.Net
{
	public interface ICasinoClient
	{
		bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response);
		bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
		bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
		bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
		bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
		bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
		bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response);
	}
}
