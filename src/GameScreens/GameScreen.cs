/*
 * Runs the slot machine screen. It builds the machine, its bar, the win displays, the pay table
 * texts, the dialogs, the gamble and the menus as children, and drives them in the order of the
 * children list. Each Update first updates the children. UpdateGame then advances a frame-to-frame
 * state machine whose flags are set by slot machine events, button clicks and dialogs, and
 * UpdateButtons enables the bar's buttons to match. Idle gates new spins, refills and most
 * buttons. A focused dialog takes input first; otherwise a tap may close the info, open the unlock
 * offer or reach the bar.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.Logic;
using Vellalia.Core.Particles;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Store;
using Vellalia.Core.Timer;
using Vellalia.Core.UI;
using Vellalia.Core.Widgets;
using Vellalia.Logic;
using Vellalia.Objects;
using Vellalia.Reels;
using Vellalia.UI;
using Vellalia.UI.Menu;

namespace Vellalia.GameScreens
{
	/// <summary>
	/// The game's main screen: the slot machine with its bar, the feature, the gamble and the menus.
	/// </summary>
	public class GameScreen : Widget
	{
		#region Fields
		/// <summary>
		/// Product ID that unlocks ten lines; its offer costs UnlockPrice credits.
		/// </summary>
		internal const string UnlockLines = "lines10";
		internal const int UnlockPrice = 100000;

		private static readonly string[] sounds = { "Moon/Sounds/reelsrotate", "Core/Sounds/click", "Core/Sounds/dialogShow", "Core/Sounds/button", "Core/Sounds/cash" };
		private static readonly string[] music = { "Moon/Sounds/reelrun", "Moon/Sounds/teaserreelrun" };

		internal Slotmachine slotmachine;
		internal Player player;
		internal SlotGameBar bar;
		internal WinLinePoints winLinePoints;
		internal WinLineInfo winLineInfo;
		internal BackgroundLight backgroundLight;
		internal DialogBox dialogBox;
		internal CardGame cardGame;
		internal MainMenuDialog mainMenu;
		internal MenuDialogSettings settings;
		internal MenuDialogUnlock unlock;
		internal Notifier notifier;
		internal ScoreText[] payTable = new ScoreText[30];
		private ParticleEffects touchParticles;

		// in drawing order
		private List<IWidget> children = new List<IWidget>();
		private List<IWidget> updateList = new List<IWidget>();

		private bool loginSeen;
		/// <summary>
		/// Set by the slot machine's OnFinished; UpdateGame handles it once the machine is Ready.
		/// </summary>
		private bool spinDone;
		/// <summary>
		/// A requested spin waits on this flag until the collected win has been counted.
		/// </summary>
		private bool startPending;
		private bool menuLoading;
		private bool infoLoading;
		/// <summary>
		/// Free spins were won; the feature begins once the reels stop animating.
		/// </summary>
		private bool featurePending;
		/// <summary>
		/// Set from the start of the feature start animation until AfterReelAnimationFeatureStart.
		/// </summary>
		private bool featureStarting;
		/// <summary>
		/// Set from the end dialog until AfterReelAnimationFeatureEnd.
		/// </summary>
		private bool featureEnding;
		/// <summary>
		/// Free spins of the current feature, retriggers included, shown in its dialogs.
		/// </summary>
		private int featureSpins;
		/// <summary>
		/// Times the retrigger and end dialogs; see SpinDone.
		/// </summary>
		private SimpleTimer featureTimer = new SimpleTimer();
		private KeyboardState oldKeyboardState;
		#endregion

		public GameScreen(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			slotmachine = new Slotmachine(manager, this);
			slotmachine.OnStartWinning += slotmachine_OnStartWinning;
			slotmachine.OnLineWin += slotmachine_OnLineWin;
			slotmachine.OnFinished += (s, e) => spinDone = true;
			slotmachine.AfterReelAnimationFeatureStart += (s, e) => featureStarting = false;
			slotmachine.OnReelAnimationFeatureEndRotateSwitch += (s, e) => slotmachine.Feature = false;
			slotmachine.AfterReelAnimationFeatureEnd += slotmachine_AfterReelAnimationFeatureEnd;

			bar = new SlotGameBar(manager, this);
			bar.OnButtonClick += bar_OnButtonClick;

			player = new Player(manager, this);
			player.PlayerUI = bar;
			slotmachine.Player = player;

			winLinePoints = new WinLinePoints(manager, this);
			winLineInfo = new WinLineInfo(manager, this);
			winLineInfo.Visible = false;
			backgroundLight = new BackgroundLight(manager, this);
			backgroundLight.Visible = false;

			for (int i = 0; i < payTable.Length; i++)
			{
				payTable[i] = i % 3 == 0 ? (ScoreText)new PayTableTextLarge(manager, this) : new PayTableTextSmall(manager, this);
				payTable[i].Alignment = TextAlignment.taCenter;
				payTable[i].Position = new Vector2(76 + (i / 3) % 5 * 226 + 111, 210 + i / 15 * 190 + i % 3 * 40);
				payTable[i].Visible = false;
			}

			dialogBox = new DialogBox(manager, this, slotmachine);
			dialogBox.Visible = false;

			cardGame = new CardGame(manager, this, player);
			// When the gamble ends, Collect updates the credits and sends them to the server.
			cardGame.OnFinished += (s, e) => Collect();

			mainMenu = new MainMenuDialog(manager, this);
			mainMenu.Visible = false;
			mainMenu.OnCloseMenu += (s, e) => mainMenu.Hide();
			mainMenu.OnHide += mainMenu_OnHide;
			mainMenu.OnNewGame += mainMenu_OnNewGame;

			settings = new MenuDialogSettings(manager, this);
			settings.ManualLoading = true;
			settings.Visible = false;

			unlock = new MenuDialogUnlock(manager, this);
			unlock.ManualLoading = true;
			unlock.Visible = false;
			unlock.OnExecuteUnlock += unlock_OnExecuteUnlock;

			notifier = new Notifier(manager, this);
			notifier.Visible = false;

			touchParticles = new ParticleEffects(manager, this);

			StoreManager.OnPurchaseError += (s, e) => Notify("notify_purchase_error");

			// Draw order runs from the machine and its effects, the bar, background light and
			// info, through the pay table texts, to the dialogs, gamble, menus, notifier and touch
			// particles on top.
			children.AddRange(new IWidget[] { slotmachine, slotmachine.Coins, slotmachine.Glows, winLinePoints, new SlotmachineOverlay(manager, this, slotmachine), bar, backgroundLight, winLineInfo });
			children.AddRange(payTable);
			children.AddRange(new IWidget[] { dialogBox, cardGame, mainMenu, settings, unlock, notifier, touchParticles });
		}

		#region Widget
		public override void Initialize()
		{
			foreach (IWidget widget in children)
				widget.Initialize();
			// Idle requires this screen to hold the focus, so nothing starts before this point.
			manager.FocusWidget(this);
			base.Initialize();
		}

		public override void LoadContent(ContentManager content)
		{
			foreach (string name in sounds)
				manager.SoundManager.LoadSound(content, name);
			foreach (string name in music)
				manager.SoundManager.LoadMusic(content, name);

			// The menu, the info and the feature dialog are not loaded here; they load when
			// needed, in ShowMenu, ShowInfo and UpdateGame.
			foreach (IWidget widget in new IWidget[] { slotmachine, winLinePoints, bar, backgroundLight, cardGame, notifier, touchParticles })
				widget.LoadContent(content);
			foreach (ScoreText text in payTable)
				text.LoadContent(content);

			player.LogicChanged();
			base.LoadContent(content);
		}

		public override void Update(GameTime gameTime)
		{
			updateList.Clear();
			updateList.AddRange(children);
			foreach (IWidget widget in updateList)
			{
				if (widget.NeedUpdate)
					widget.Update(gameTime);
			}

			featureTimer.Update(gameTime);
			UpdateGame();
			UpdateButtons();

			KeyboardState keyboardState = Keyboard.GetState();
			// F2 opens the settings once per press, and only while Idle.
			if (keyboardState.IsKeyDown(Keys.F2) && !oldKeyboardState.IsKeyDown(Keys.F2) && Idle)
				settings.BeginShow();
			oldKeyboardState = keyboardState;

			base.Update(gameTime);
		}

		public override void PostRender(SpriteBatch spriteBatch)
		{
			slotmachine.PostRender(spriteBatch);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			foreach (IWidget widget in children)
			{
				if (widget.Visible)
					widget.Draw(spriteBatch);
			}
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// a dialog that holds the focus takes the input
			IWidget focused = manager.FocusedWidget;
			if (focused != null && focused != this)
			{
				focused.HandleInput(touchState, gestures);
				return;
			}

			// Anything other than a tap goes straight to the bar.
			if (gestures.Count == 0 || gestures[0].GestureType != GestureType.Tap)
			{
				bar.HandleInput(touchState, gestures);
				return;
			}

			// Gesture positions are in window coordinates; Transform maps them to the virtual
			// screen before the hit tests.
			Vector2 position = gestures[0].Position.Transform();
			// While the info is showing, any tap closes it. Otherwise a tap within 40 pixels of
			// either side and above y 600, made while Idle with fewer than 10 lines, opens the
			// ten-lines offer. For example, (20, 300) opens it, while (20, 650) goes to the bar.
			if (winLineInfo.Visible)
				ShowInfo(false);
			else if (position.Y < 600 && (position.X < 40 || position.X > 1240) && Idle && slotmachine.LineCount < 10)
				unlock.Show(UnlockLines, UnlockPrice, MultiLanguageSupport.GetLocalizedString("unlock_lines10"), new Vector2(manager.ScreenRect.Width, manager.ScreenRect.Height));
			else
				bar.HandleInput(touchState, gestures);
		}
		#endregion

		#region Game
		/// <summary>
		/// Nothing runs: no spin, no win to count, no dialog or feature step.
		/// </summary>
		internal bool Idle
		{
			get
			{
				// loginSeen keeps the game still until the outcome of the login is known.
				return loginSeen && slotmachine.SlotState == SlotMachineState.Ready && !spinDone && !startPending
					&& !featurePending && !featureStarting && !featureEnding && !slotmachine.DialogBox.Visible
					&& manager.FocusedWidget == this && !menuLoading && !backgroundLight.Visible;
			}
		}

		public void StartParticlesTouch(Vector2 position)
		{
			touchParticles.Start(position, 16, 0, 1.0f, Color.Gold);
		}

		protected void UpdateGame()
		{
			PlayerAccount account = PlayerAccount.Instance;
			// Runs once, when the login first reports done. The line count follows the unlock, and
			// an expired trial or a trial that could not reach the server sends the player to the
			// menu.
			if (!loginSeen && account.LoginDone)
			{
				loginSeen = true;
				slotmachine.LineCount = account.IsUnlocked(UnlockLines) ? 10 : 5;
				player.LogicChanged();
				if (account.TrialExpired || account.InternetIsNeeded)
					ShowMenu();
			}

			slotmachine.AutoStart = bar.AutoStart;

			// The menu and the info load over several frames, and each is shown once its loading
			// ends.
			if (menuLoading && !mainMenu.IsLoading)
			{
				menuLoading = false;
				mainMenu.Show();
				manager.FocusWidget(mainMenu);
			}

			if (infoLoading && !WinLineInfo.IsLoading)
			{
				infoLoading = false;
				winLineInfo.FadeInTransition(TimeSpan.FromMilliseconds(300));
				// Integer division: an Einsatz of 55 on 10 lines gives 5 per line.
				int lineBet = player.Logic.Einsatz / slotmachine.LineCount;
				for (int i = 0; i < payTable.Length; i++)
				{
					// Text i shows PayTable[i/3, 2 - i%3] times the line bet, so the large first
					// text of each group shows column 2.
					payTable[i].Text = (slotmachine.PARSheet.PayTable[i / 3, 2 - i % 3] * lineBet).ToString();
					payTable[i].FadeInTransition(TimeSpan.FromMilliseconds(300));
				}
			}

			if (dialogBox.IsActive && dialogBox.EndMessageBox(false))
				StartFeature();

			// Waits until the reels stop animating before starting the feature start sequence and
			// its dialog.
			if (featurePending && !slotmachine.ReelInAnimation(false))
			{
				featurePending = false;
				featureStarting = true;
				slotmachine.StartReelFeatureStart(1);
				dialogBox.Freispiele = featureSpins;
				dialogBox.LoadContent(null);
				dialogBox.ShowMessageBox(DialogBoxType.FeatureStart);
			}

			// After 2.5 seconds, the end dialog leads into the end animation, and a retrigger
			// dialog is hidden.
			if (featureTimer.Finished && featureTimer.Enabled)
			{
				if (featureEnding)
					slotmachine.StartReelFeatureEnd();
				else
					slotmachine.DialogBox.Hide(false);
			}

			// A finished spin is handled once, and only after the machine is back to Ready.
			if (spinDone && slotmachine.SlotState == SlotMachineState.Ready)
			{
				spinDone = false;
				SpinDone();
			}

			// A deferred start runs when collecting is done, the machine is Ready and no finished
			// spin is waiting to be handled.
			if (startPending && player.CollectingDone && slotmachine.SlotState == SlotMachineState.Ready && !spinDone)
			{
				startPending = false;
				StartGame();
			}

			// Refills, refill waits and automatic spins act only while Idle, so none of them cuts
			// into a spin, a dialog or the menu.
			if (!Idle)
				return;

			player.ActionUpdateEinsatz();
			// An ended refill wait tops the credits up and syncs them. An account that cannot
			// play, with no win pending, starts a new wait instead.
			if (account.Waiting && DateTime.Now >= account.WaitEnd)
			{
				player.ActionRefill();
				account.EndWait();
				account.Net_UpdateCredits();
				Notify("notify_refill");
			}
			else if (!account.Waiting && !player.CanPlay && player.Logic.PunkteGewinn == 0)
			{
				account.StartWait();
				Notify("notify_refill_wait");
			}
			else if (slotmachine.Feature ? slotmachine.FeatureCount > 0 : bar.AutoStart && player.CanPlay)
			{
				// In the feature, spins start by themselves while free spins remain, whatever the
				// auto start setting. Outside it, a spin starts only with auto start on and
				// player.CanPlay true.
				StartGame();
			}
		}

		protected void UpdateButtons()
		{
			bool idle = Idle;
			bool spinning = slotmachine.SlotState == SlotMachineState.Starting || slotmachine.SlotState == SlotMachineState.Spinning;
			bool bet = idle && !slotmachine.Feature;
			bar.Spinning = spinning;
			// Start also stays enabled during a win animation outside the feature, where pressing
			// it cuts the animation short; see bar_OnButtonClick.
			bar.EnableButton(SlotGameBarButton.Start, (bet && !PlayerAccount.Instance.Waiting) || (slotmachine.SlotState == SlotMachineState.Animation && !slotmachine.Feature));
			bar.EnableButton(SlotGameBarButton.Stop, spinning && !slotmachine.Stopped);
			bar.EnableButton(SlotGameBarButton.BetDown, bet);
			bar.EnableButton(SlotGameBarButton.BetUp, bet);
			bar.EnableButton(SlotGameBarButton.BetMax, bet && player.CanBetMax);
			bar.EnableButton(SlotGameBarButton.Gamble, bet && player.CanGamble && !bar.AutoStart);
			bar.EnableButton(SlotGameBarButton.Menu, bet);
			bar.EnableButton(SlotGameBarButton.Info, bet);
		}

		/// <summary>
		/// Takes the win into the credits, then spins; in the feature without stake.
		/// </summary>
		protected void StartGame()
		{
			// A pending win is collected first, and UpdateGame calls StartGame again once
			// collecting is done.
			if (player.Logic.PunkteGewinn > 0 && !slotmachine.Feature)
			{
				Collect();
				startPending = true;
				return;
			}

			slotmachine.StopWinAnimation();
			winLinePoints.SwitchState(true);
			player.ActionStartGame(slotmachine.Feature);
			slotmachine.Start();
		}

		protected void Collect()
		{
			player.ActionUpdatePunkteKonto(false);
			PlayerAccount.Instance.Net_UpdateCredits();
		}

		/// <summary>
		/// The spin and its win are shown: the feature begins, goes on or ends.
		/// </summary>
		protected void SpinDone()
		{
			winLinePoints.SwitchState(true);
			int freeSpins = slotmachine.PayLines.FreeSpins;

			// First free spins outside the feature: the win is collected and the feature waits for
			// the reels. Any pending start is dropped so that no normal spin comes first.
			if (freeSpins > 0 && !slotmachine.Feature)
			{
				Collect();
				slotmachine.StopWinAnimation();
				featureSpins = freeSpins;
				featurePending = true;
				startPending = false;
			}
			else if (freeSpins > 0)
			{
				// Retrigger inside the feature: for example, 10 free spins plus 5 won gives a
				// featureSpins of 15, and the dialog hides after 2.5 seconds.
				slotmachine.FeatureCount += freeSpins;
				featureSpins += freeSpins;
				player.Logic.UpdateFreispiele(freeSpins);
				slotmachine.DialogBox.FreeSpins = freeSpins;
				slotmachine.DialogBox.Show(FeatureDlgType.Retrigger);
				featureTimer.Start(TimeSpan.FromSeconds(2.5));
			}
			else if (slotmachine.Feature && slotmachine.FeatureCount <= 0)
			{
				// The last free spin is done: the win or end dialog shows for 2.5 seconds, and
				// then the end animation starts.
				featureEnding = true;
				slotmachine.StopWinAnimation();
				slotmachine.DialogBox.PunkteGewinn = player.Logic.PunkteGewinn;
				slotmachine.DialogBox.FreeSpins = featureSpins;
				slotmachine.DialogBox.Show(player.Logic.PunkteGewinn > 0 ? FeatureDlgType.Win : FeatureDlgType.End);
				featureTimer.Start(TimeSpan.FromSeconds(2.5));
			}
		}

		/// <summary>
		/// The feature start dialog was closed with its button: the reels turn to the feature reels.
		/// </summary>
		protected void StartFeature()
		{
			// Feature textures go into their own named content manager, so the whole of it can be
			// unloaded when the feature ends.
			slotmachine.LoadFeatureContent(manager.ContentByName("feature"));
			slotmachine.Feature = true;
			slotmachine.FeatureCount = featureSpins;
			player.Logic.UpdateFreispiele(featureSpins);
			player.ActionUpdateFeature(true);
			slotmachine.StartReelFeatureStart(-1);
		}

		protected void slotmachine_AfterReelAnimationFeatureEnd(object sender, EventArgs e)
		{
			featureEnding = false;
			player.ActionUpdateFeature(false);
			Collect();
			// References are released before the whole feature content manager is unloaded.
			slotmachine.ReleaseFeatureContent();
			manager.ContentByName("feature").Unload();
		}

		protected void slotmachine_OnStartWinning(object sender, EventArgs e)
		{
			player.ActionPunkteGewinn(slotmachine.TotalWin, WinLineHelper.WinAnimationDuration(slotmachine.PayLines));
		}

		protected void slotmachine_OnLineWin(object sender, WinLineEventArgs e)
		{
			// Only lines numbered below 11 have a win line point, but every line switches its
			// light.
			if (e.Line.Line < 11)
				winLinePoints.SwitchState(e.Line.Line);
			slotmachine.SwitchLightByLine(e.Line, slotmachine.Feature);
		}

		protected void bar_OnButtonClick(object sender, SlotGameBarEventArgs e)
		{
			switch (e.Button)
			{
				case SlotGameBarButton.Start:
					// Start during a win animation cuts the animation and its counting short, and
					// the spin follows once collecting is done.
					if (slotmachine.SlotState == SlotMachineState.Animation)
					{
						slotmachine.AbortWinAnimation();
						player.ActionAbortUpdatePunkteKonto();
						startPending = true;
					}
					else
						StartGame();
					break;
				case SlotGameBarButton.Stop:
					slotmachine.Stop();
					break;
				case SlotGameBarButton.BetDown:
				case SlotGameBarButton.BetUp:
					player.ActionBetUpdate(e.Button == SlotGameBarButton.BetUp);
					break;
				case SlotGameBarButton.BetMax:
					// Raises the bet step by step until a raise leaves it unchanged, then spins.
					// The loop is skipped only when Einsatz is 0.
					for (int einsatz = 0; einsatz != player.Logic.Einsatz; )
					{
						einsatz = player.Logic.Einsatz;
						player.ActionBetUpdate(true);
					}
					StartGame();
					break;
				case SlotGameBarButton.Gamble:
					slotmachine.StopWinAnimation();
					cardGame.Start();
					break;
				case SlotGameBarButton.Menu:
					ShowMenu();
					break;
				case SlotGameBarButton.Info:
					ShowInfo(true);
					break;
			}
		}
		#endregion

		#region Dialogs
		protected void ShowMenu()
		{
			// UpdateGame shows the menu once its loading ends. Until then, menuLoading and the
			// background light keep the screen out of Idle.
			menuLoading = true;
			mainMenu.BeginLoading();
			backgroundLight.FadeInTransition(TimeSpan.FromMilliseconds(300));
		}

		protected void mainMenu_OnHide(object sender, EventArgs e)
		{
			// The focus returns to the screen, which Idle requires.
			manager.FocusWidget(this);
			backgroundLight.FadeOutTransition(TimeSpan.FromMilliseconds(300));
		}

		protected void mainMenu_OnNewGame(object sender, EventArgs e)
		{
			// A new game clears the win, puts the credits back to StartCredits and syncs them, and
			// ends any refill wait.
			player.Logic.UpdatePunkteGewinn(0);
			player.UpdatePunkteKonto(PlayerAccount.StartCredits);
			PlayerAccount.Instance.Net_UpdateCredits();
			if (PlayerAccount.Instance.Waiting)
				PlayerAccount.Instance.EndWait();
			mainMenu.Hide();
		}

		protected void ShowInfo(bool show)
		{
			if (show)
			{
				// The info and the pay table fade in from UpdateGame once loading is done.
				infoLoading = true;
				winLineInfo.StartLoading();
				backgroundLight.FadeInTransition(TimeSpan.FromMilliseconds(300));
				return;
			}

			winLineInfo.FadeOutTransition(TimeSpan.FromMilliseconds(300));
			foreach (ScoreText text in payTable)
				text.FadeOutTransition(TimeSpan.FromMilliseconds(300));
			backgroundLight.FadeOutTransition(TimeSpan.FromMilliseconds(300));
		}

		private void unlock_OnExecuteUnlock(object sender, MenuDialogUnlockEventArgs e)
		{
			// Credits are checked and deducted before the unlock is stored and sent.
			if (player.Logic.PunkteKonto < e.Price)
			{
				Notify("notify_nocredits");
				return;
			}

			player.UpdatePunkteKonto(player.Logic.PunkteKonto - e.Price);
			PlayerAccount.Instance.Net_UpdateCredits();
			PlayerAccount.Instance.Unlock(e.ProductID);
			slotmachine.LineCount = 10;
			Notify("notify_unlocked");
		}

		protected void Notify(string name)
		{
			// Each notice shows its localised text for three seconds.
			notifier.Show(MultiLanguageSupport.GetLocalizedString(name), TimeSpan.FromSeconds(3));
		}
		#endregion
	}
}
