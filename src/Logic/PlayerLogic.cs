using Vellalia.Core.Logic;

namespace Vellalia.Logic
{
	/// <summary>
	/// Stake, credits, win and free spins of the player, all in cents
	/// </summary>
	public class PlayerLogic
	{
		private static int[] stakes = { 10, 20, 50, 100, 200, 500, 1000 };
		private int stake;

		/// <summary>
		/// Credits of the account
		/// </summary>
		public int PunkteKonto
		{
			get { return PlayerAccount.Instance.Credits; }
			set { PlayerAccount.Instance.Credits = value; }
		}

		public int PunkteGewinn { get; private set; }
		public int Freispiele { get; private set; }
		public int Einsatz { get { return stakes[stake]; } }
		public int GambleLimit { get { return 100000; } }

		public bool CanPlay { get { return Freispiele > 0 || PunkteKonto >= Einsatz; } }
		public bool CanMaxBet { get { return PunkteKonto >= stakes[stakes.Length - 1]; } }

		/// <summary>
		/// Next stake step the credits cover
		/// </summary>
		public void IncBet()
		{
			if (stake < stakes.Length - 1 && stakes[stake + 1] <= PunkteKonto) stake++;
		}

		public void DecBet()
		{
			if (stake > 0) stake--;
		}

		/// <summary>
		/// Lowers the stake to what the credits cover; true if it changed
		/// </summary>
		public bool UpdateEinsatz()
		{
			int old = stake;
			while (stake > 0 && Einsatz > PunkteKonto) stake--;
			return stake != old;
		}

		/// <summary>
		/// collect: moves the win into the credits; else charges the stake, except in the feature
		/// </summary>
		public void UpdatePunkteKonto(bool collect, bool feature)
		{
			if (collect)
			{
				PunkteKonto += PunkteGewinn;
				PunkteGewinn = 0;
			}
			else if (!feature)
			{
				PunkteKonto -= Einsatz;
			}
		}

		public void UpdatePunkteGewinn(int value)
		{
			PunkteGewinn = value;
		}

		public void UpdateFreispiele(int delta)
		{
			Freispiele += delta;
		}

		public void ResetFreispiele()
		{
			Freispiele = 0;
		}

		public void Refill()
		{
			PunkteKonto += PlayerAccount.RefillValue;
		}
	}
}
