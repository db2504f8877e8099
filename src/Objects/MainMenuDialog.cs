/*
 * Slides a menu panel onto the screen, shows new game, sound, music, back and upgrade buttons,
 * then slides the panel away again, raising an event at each stage. Show lays the buttons out for
 * the current account state, and DoUpdate then steps a small state machine through timed slide
 * animations and pauses. Hide runs the same path in reverse and unloads the menu content when the
 * panel is off screen. BeginLoading loads content on a thread-pool thread, and IsLoading tells
 * callers when that load has finished. A store purchase event can switch the panel to its
 * purchase-complete layout at any time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Localization;
using Vellalia.Core.Logic;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Store;
using Vellalia.Core.Timer;
using Vellalia.Core.UI2;
using Vellalia.Core.Widgets;

namespace Vellalia.Objects
{
	public class MainMenuDialog : Widget2
	{
		protected Texture2D texture;
		protected bool enabled;
		public event EventHandler OnShow;
		public event EventHandler OnHide;
		public event EventHandler OnCloseMenu;
		public event EventHandler OnNewGame;
		/// <summary>
		/// Drives every slide phase. Each phase restarts it with its own duration and feeds
		/// Position, the 0 to 1 progress, into SmoothStep.
		/// </summary>
		protected TimeBasedAnimation animation = new TimeBasedAnimation();
		/// <summary>
		/// Short pause between the two slide phases in each direction, checked through CheckTimer.
		/// </summary>
		private SimpleTimer timer = new SimpleTimer();
		/// <summary>
		/// -1 means idle, 0 and 1 are the two show phases, and 2 and 3 are the two hide phases.
		/// DoUpdate moves through them in that order.
		/// </summary>
		private int _state = -1;
		/// <summary>
		/// False while the expired or offline layout is showing, so callers can refuse to close the
		/// menu then.
		/// </summary>
		private bool canclose = true;

		protected MainMenuButton btnNewGame;
		protected MainMenuButton btnSound;
		protected MainMenuButton btnMusic;
		protected MainMenuButton btnBack;
		protected MainMenuButton btnFullversion;
		protected Vellalia.Core.UI2.Button btnFacebook;

		protected SimpleText textPurchased;
		protected SimpleText textExpired;

		/// <summary>
		/// Set on the game thread and cleared by the worker thread, hence volatile so each side
		/// sees the other's write.
		/// </summary>
		public volatile bool IsLoading = false;

		public bool InAnimation
		{
			get { return animation.Enabled; }
		}

		public bool CanClose
		{
			get { return canclose; }
		}

		public MainMenuDialog(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			// The named "menu" content manager must exist before anything loads from it. The
			// background loader and UnLoadContent both look it up by this name.
			manager.CreateContent("menu", "Content");

			// Content for this dialog is loaded through ManualLoadContent in ThreadLoadContent.
			ManualLoading = true;

			CreateControls();

			// Any purchase reported by StoreManager swaps the panel to the purchase-complete
			// layout.
			StoreManager.OnPurchased += StoreManager_OnPurchased;
		}

		protected override void DoLoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Menu/Main/menudlg");
		}

		public override void UnLoadContent()
		{
			texture = null;
			// Unloads every asset held by the "menu" manager, not only the panel texture, so
			// BeginLoading is needed again before the next Show can draw.
			manager.ContentByName("menu").Unload();
			GC.Collect();
			GC.WaitForPendingFinalizers();

			base.UnLoadContent();
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			if (enabled)
			{
				// Show
				if (_state == 0)
				{
					if (UpdateAnimation(gameTime))
					{
						// Eases the panel from y 620 up to 80 while the 200 ms show animation
						// runs. X stays 0 throughout.
						TopLeft = new Vector2(0, MathHelper.SmoothStep(620, 80, animation.Position));
					}
					else
					{
						// Snaps to the end of the rise, then arms a 100 ms settle animation behind
						// a 40 ms pause.
						TopLeft = new Vector2(0, 80);
						animation.Start(TimeSpan.FromMilliseconds(100.0), 1);
						_state = 1;
						timer.Start(TimeSpan.FromMilliseconds(40.0));
					}
				}
				else if (_state == 1)
				{
					// Nothing moves until the pause has run out. The settle animation is only
					// advanced after that.
					if (CheckTimer(gameTime))
					{
						if (UpdateAnimation(gameTime))
						{
							// Settles from y 80 down to 122, the resting position that Hide starts
							// from.
							TopLeft = new Vector2(0, MathHelper.SmoothStep(80, 122, animation.Position));
						}
						else
						{
							TopLeft = new Vector2(0, 122);
							// Returns to idle before OnShow is raised.
							_state = -1;
							if (OnShow != null)
								OnShow(this, EventArgs.Empty);
						}
					}
					return;
				}
				// Hide
				else if (_state == 2)
				{
					if (UpdateAnimation(gameTime))
					{
						// Reverses the settle, from y 122 back up to 80, over the 100 ms started
						// in Hide.
						TopLeft = new Vector2(0, MathHelper.SmoothStep(122, 80, animation.Position));
					}
					else
					{
						TopLeft = new Vector2(0, 80);
						// Next comes a 150 ms drop off screen, after a 90 ms pause.
						animation.Start(TimeSpan.FromMilliseconds(150.0), 1);
						timer.Start(TimeSpan.FromMilliseconds(90.0));
						_state = 3;
					}
				}
				else if (_state == 3)
				{
					if (CheckTimer(gameTime))
					{
						if (UpdateAnimation(gameTime))
						{
							// Drops from y 80 to 620, the same off-screen position that Show
							// starts from.
							TopLeft = new Vector2(0, MathHelper.SmoothStep(80, 620, animation.Position));
						}
						else
						{
							Visible = false;
							_state = -1;
							// Content is released as soon as the panel is off screen, before
							// OnHide handlers run.
							UnLoadContent();
							if (OnHide != null)
								OnHide(this, EventArgs.Empty);
						}
					}
					return;
				}
			}
		}


		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			if (enabled)
			{
				// The try/finally makes sure End is called even if Draw throws, so the batch is
				// never left open.
				spriteBatch.Begin();

				try
				{
					spriteBatch.Draw(texture, Position, color);
				}
				finally
				{
					spriteBatch.End();
				}
			}
		}

		public  void BeginLoading()
		{
			// Set before queuing, so a caller polling IsLoading never sees false between this call
			// and the start of the worker.
			IsLoading = true;
			System.Threading.ThreadPool.QueueUserWorkItem(ThreadLoadContent);
		}

		protected void ThreadLoadContent(object state)
		{
			// Runs on a thread-pool thread and loads through the same "menu" manager that
			// UnLoadContent empties.
			ManualLoadContent(manager.ContentByName("menu"));
			IsLoading = false;
		}


		public void Show()
		{
			// The layout is rebuilt on every Show, so captions and visibility follow the current
			// settings and account state.
			UpdateControls();

			// Starts below the visible area, at y 620, for the slide-in.
			TopLeft = new Vector2(0, 620);
			animation.Start(TimeSpan.FromMilliseconds(200.0), 1);
			_state = 0;
			enabled = true;
			Visible = true;
		}

		public void Hide()
		{
			Visible = true;
			animation.Start(TimeSpan.FromMilliseconds(100.0), 1);
			_state = 2;
		}

		/// <summary>
		/// Returns true while the animation is still running after this step, and false once it has
		/// finished.
		/// </summary>
		protected bool UpdateAnimation(GameTime gameTime)
		{
			animation.Update(gameTime);

			return animation.Enabled;
		}

		protected bool CheckTimer(GameTime gameTime)
		{
			timer.Update(gameTime);

			// True once the timer has stopped, which means the pause is over.
			return !timer.Enabled;
		}

		//
		// Controls
		//

		protected void CreateControls()
		{
			btnNewGame = new MainMenuButton(manager, this);
			btnNewGame.Visible = false;
			btnNewGame.OnClick += btnNewGame_OnClick;
			btnSound = new MainMenuButton(manager, this);
			btnSound.Visible = true;
			btnSound.OnClick += btnSound_OnClick;
			btnMusic = new MainMenuButton(manager, this);
			btnMusic.Visible = true;
			btnMusic.OnClick += btnMusic_OnClick;
			btnBack = new MainMenuButton(manager, this);
			btnBack.Visible = true;
			btnBack.OnClick += btnBack_OnClick;
			btnFullversion = new MainMenuButton(manager, this);
			btnFullversion.Visible = true;
			btnFullversion.OnClick += btnFullversion_OnClick;
			// Unlike the menu buttons, this button keeps a fixed spot and UpdateControls never
			// moves it.
			btnFacebook = new Vellalia.Core.UI2.Button(manager, this, "Menu/btnFacebook", false);
			btnFacebook.Visible = true;
			btnFacebook.OnClick += btnFacebook_OnClick;
			btnFacebook.TopLeft = new Vector2(1148.0f, 348.0f);

			textPurchased = new SimpleText(manager, this);
			textPurchased.FontName = "Menu/Main/fontMenu";
			textPurchased.Alignment = TextAlignment.taCenter;
			textPurchased.TextColor = Color.White;
			textPurchased.Spacing = -5.0f;
			textPurchased.Visible = false;

			textExpired = new SimpleText(manager, this);
			textExpired.FontName = "Menu/Main/fontMenu";
			textExpired.Alignment = TextAlignment.taCenter;
			textExpired.TextColor = Color.White;
			textExpired.Spacing = -5.0f;
			textExpired.Visible = false;
		}

		protected void UpdateControls()
		{
			// Buttons stack downward 80 pixels apart from y 83, centred on half the screen width.
			// With a full account, New Game sits at 83, Sound at 163, Music at 243, Back at 323
			// and the hidden upgrade button at 403. In trial, New Game is hidden, Sound starts at
			// 83 and the upgrade button lands at 323.
			int vpos = 83;

			btnNewGame.Visible = !PlayerAccount.Instance.Trial;
			btnNewGame.Caption = MultiLanguageSupport.GetLocalizedString("menu_newgame");
			btnNewGame.TopLeft = new Vector2(manager.ScreenRect.Width / 2, vpos);

			if (!PlayerAccount.Instance.Trial)
				vpos += 80;

			btnSound.Visible = true;
			btnSound.Caption = GameSettings.SoundOn ? MultiLanguageSupport.GetLocalizedString("menu_sound_on") : MultiLanguageSupport.GetLocalizedString("menu_sound_off");
			btnSound.TopLeft = new Vector2(manager.ScreenRect.Width / 2, vpos);

			vpos += 80;
			btnMusic.Visible = true;
			btnMusic.Caption = GameSettings.MusicOn ? MultiLanguageSupport.GetLocalizedString("menu_music_on") : MultiLanguageSupport.GetLocalizedString("menu_music_off");
			btnMusic.TopLeft = new Vector2(manager.ScreenRect.Width / 2, vpos);

			vpos += 80;
			btnBack.Visible = true;
			btnBack.Caption = MultiLanguageSupport.GetLocalizedString("menu_back");
			btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, vpos);

			vpos += 80;
			btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_fullversion");
			btnFullversion.Visible = PlayerAccount.Instance.Trial;
			btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, vpos);
			// The upgrade button can only be clicked while the store is available.
			btnFullversion.Enabled = StoreManager.Available;

			textPurchased.Visible = false;
			textExpired.Visible = false;

			// Reset here, and cleared again by the expired and offline layouts below.
			canclose = true;

			// Expired and offline
			if (PlayerAccount.Instance.TrialExpired)
			{
				SwitchExpiredControls();
			}
			else if (PlayerAccount.Instance.InternetIsNeeded)
			{
				SwitchNoConnectionControls();
			}
		}

		protected void PlayMenuSound()
		{
            manager.SoundManager.PlaySoundNew("click");
		}

		/// <summary>
		/// Reached from the purchase event. It leaves New Game as it was and puts Back at y 325,
		/// where the upgrade button stood.
		/// </summary>
		protected void SwitchPurchasedControls()
		{
			btnFullversion.Visible = false;
			btnMusic.Visible = false;
			btnSound.Visible = false;
			textExpired.Visible = false;

			textPurchased.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_purchase_complete");
			textPurchased.Multiline = true;
			textPurchased.Visible = true;
			textPurchased.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

			btnBack.Visible = true;
			btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);

			canclose = true;
		}

		protected void SwitchExpiredControls()
		{
			btnMusic.Visible = false;
			btnSound.Visible = false;
			btnBack.Visible = false;

			// The expired and offline layouts share textExpired and differ only in the message
			// key.
			textExpired.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_expired");
			textExpired.Multiline = true;
			textExpired.Visible = true;
			textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

			btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_purchase");
			btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
			btnFullversion.Enabled = StoreManager.Available;

			canclose = false;
		}

		protected void SwitchNoConnectionControls()
		{
			btnMusic.Visible = false;
			btnSound.Visible = false;
			btnBack.Visible = false;

			textExpired.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_offline");
			textExpired.Multiline = true;
			textExpired.Visible = true;
			textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

			btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_purchase");
			btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
			btnFullversion.Enabled = StoreManager.Available;

			canclose = false;
		}

		void btnFullversion_OnClick(object sender, EventArgs e)
		{
			PlayMenuSound();

			StoreManager.PurchaseFullversion();
		}

		void btnBack_OnClick(object sender, EventArgs e)
		{
			// Raises OnCloseMenu before the click sound. This handler does not hide the dialog
			// itself.
			if (OnCloseMenu != null)
				OnCloseMenu(this, EventArgs.Empty);

			PlayMenuSound();
		}

		void btnMusic_OnClick(object sender, EventArgs e)
		{
			// Flips the stored setting and applies it to the sound manager. UpdateControls then
			// runs again so the caption shows the new state.
			GameSettings.MusicOn = !GameSettings.MusicOn;
			manager.SoundManager.MusicOn = GameSettings.MusicOn;
			UpdateControls();

			PlayMenuSound();
		}

		void btnSound_OnClick(object sender, EventArgs e)
		{
			// Same pattern as the music button, applied to sound effects.
			GameSettings.SoundOn = !GameSettings.SoundOn;
			manager.SoundManager.SoundOn = GameSettings.SoundOn;
			UpdateControls();

			PlayMenuSound();
		}

		void btnNewGame_OnClick(object sender, EventArgs e)
		{
			PlayMenuSound();

			if (OnNewGame != null)
				OnNewGame(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens a fixed web page in the device browser through an Android view intent started on
		/// the game activity.
		/// </summary>
		void btnFacebook_OnClick(object sender, EventArgs e)
		{
			//We use the Uri class to set the link
			Android.Net.Uri uri = Android.Net.Uri.Parse("http://www.facebook.com/ExampleSlotApps"); 

			//Create an intent to open the browser
			//ACTION_VIEW to tell it we want to view the uri
			Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);    

			//Starts the browser activity
			SlotmachineGame.Activity.StartActivity(intent);  
		}

		void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
		{
			// Runs on every reported purchase, whether or not the dialog is visible.
			SwitchPurchasedControls();
			manager.SoundManager.PlaySound("cash", false);
		}
	}
}
