/*
 * Holds a player's PlayerLogic and mirrors its balance, win and stake onto a SlotGameBar. Each
 * Action method changes the logic and then either calls LogicChanged to copy the values straight
 * across or asks the bar to animate the change. LogicChanged tolerates a missing bar, but the
 * methods that use PlayerUI directly need it set first.
 */
using System;

using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;
using Vellalia.Logic;
using Vellalia.UI;
using Vellalia.Core.Logic;

namespace Vellalia.Objects
{
	public class Player : Widget
	{
		private PlayerLogic logic;

		public PlayerLogic Logic
		{
			get { return logic; }
		}

		public bool CanPlay
		{
			get { return logic.CanPlay; }
		}

		public bool CanBetMax
		{
			get { return logic.CanMaxBet; }
		}

		public bool CanGamble
		{
			get
			{
                // Gambling is offered only for a positive win below GambleLimit. A win of 0, or
                // one at the limit, disables it.
                return logic.PunkteGewinn > 0 && logic.PunkteGewinn < logic.GambleLimit;
			}
		}

		private SlotGameBar playerUI;

		public SlotGameBar PlayerUI
		{
			get { return playerUI; }
			// Assigning a bar fills it at once with the current logic values.
			set { playerUI = value; LogicChanged(); }
		}

		/// <summary>
		/// Stored by ActionUpdateFeature and passed to the logic when a win is banked.
		/// </summary>
		private bool freeGame = false;

		public Player(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			logic = new PlayerLogic();
		}

		//
		// Actions
		//

		public void ActionBetUpdate(bool increase)
		{
			if (increase)
				logic.IncBet();
			else
				logic.DecBet();

			LogicChanged();
		}

		public void ActionUpdateFeature(bool value)
		{
			freeGame = value;
			if (value)
			{
				LogicChanged();
			}
			else
			{
				// Turning the feature off resets the free spins without refreshing the bar.
				logic.ResetFreispiele();
			}
		}

		public void ActionUpdateFreispiele()
		{
			// Counts down one free game per call and never goes below zero here.
			if (logic.Freispiele > 0)
			{
				logic.UpdateFreispiele(-1);
				LogicChanged();
			}
		}

		public void ActionStartGame(bool feature)
		{
			if (!feature)
			{
				// Only normal games go through the account update and the credit sync. Feature
				// games just refresh the bar.
				logic.UpdatePunkteKonto(false, feature);
				PlayerAccount.Instance.Net_UpdateCredits();
				LogicChanged();
			}
			else
			{
				LogicChanged();
			}
		}

		public void ActionPunkteGewinn(int gewinn, bool add)
		{
			// With add, the new value is the sum: a current win of 20 plus 30 stores 50. Without
			// add, 30 replaces it.
			if (add)
				gewinn += logic.PunkteGewinn;

			logic.UpdatePunkteGewinn(gewinn); LogicChanged();
		}

		public void ActionPunkteGewinn(int gewinn, double duration)
		{
			// Wins of 0 or less are ignored. The bar animates only the added amount, not the new
			// total.
			if (gewinn > 0)
			{
				logic.UpdatePunkteGewinn(gewinn + logic.PunkteGewinn);
				playerUI.AddPunktegewinn(gewinn, TimeSpan.FromMilliseconds(duration));
			}
		}

		public void ActionUpdatePunkteGewinn(int value, TimeSpan duration)
		{
			logic.UpdatePunkteGewinn(value); playerUI.AddPunktegewinn(value, duration);
		}

		public void ActionUpdatePunkteKonto(bool delayed)
		{
			// Banks the win. Over 550 ms the bar counts the balance up and the win down by the
			// same amount, then the logic moves the win to the account.
			if (logic.PunkteGewinn > 0)
			{
				float time = 550.0f;
				PlayerUI.AddPunktespeicher(logic.PunkteGewinn, TimeSpan.FromMilliseconds(time));
				PlayerUI.AddPunktegewinn(-logic.PunkteGewinn, TimeSpan.FromMilliseconds(time));

				logic.UpdatePunkteKonto(true, freeGame);
			}

			// The stake on the bar changes only when UpdateEinsatz reports a change.
			if (logic.UpdateEinsatz())
				PlayerUI.Einsatz = logic.Einsatz;
		}

		public void UpdatePunkteKonto(int value)
		{
			logic.PunkteKonto = value; LogicChanged();
		}

		public void ActionAbortUpdatePunkteKonto()
		{
			PlayerUI.AbortAnimation();
			LogicChanged();
		}

		public void ActionRefill()
		{
			logic.Refill();
			PlayerUI.AddPunktespeicher(PlayerAccount.RefillValue, TimeSpan.FromMilliseconds(550.0));
			LogicChanged();
		}

		public void ActionRefill(int amount)
		{
			// Animates the bar only and leaves the logic unchanged.
			PlayerUI.AddPunktespeicher(amount, TimeSpan.FromMilliseconds(550.0));
			LogicChanged();
		}

		public void ActionUpdateEinsatz()
		{
			if (logic.UpdateEinsatz())
				LogicChanged();
		}

		//
		// Read only properties
		//

		public bool CollectingDone
		{
			// True once the bar has no animation running.
			get { return !PlayerUI.InAnimation; }
		}

		//
		// UI communication methods
		//

		public void LogicChanged()
		{
			if (PlayerUI != null)
			{
				PlayerUI.Punktespeicher = logic.PunkteKonto;
				PlayerUI.Punktegewinn = logic.PunkteGewinn;
				PlayerUI.Einsatz = logic.Einsatz;
			}
		}
	}
}
