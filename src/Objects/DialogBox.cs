/*
 * Shows a modal free-spin feature dialog made of textures and a start button, and decides when it
 * may close. A caller sets Freispiele and calls ShowMessageBox, which fades the dialog in and
 * takes input focus. The caller then calls EndMessageBox, which asks OnCanClose subscribers and,
 * for feature start or retrigger dialogs, also requires that the start button was pressed. A touch
 * on the start button, or the gamepad Back button, disables the button and records the press.
 * Hiding gives focus back to the widget that had it, and after a fade-out finishes all dialog
 * textures and the named "dialogbox" content manager are unloaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core;
using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;
using Vellalia.Core.UI;
using Vellalia.Core.Localization;

using System.Collections.Generic;
using Vellalia.Reels;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Objects
{
	public class DialogBox : Widget
	{
		// ----------------------------------------------------------------------------------
		
		#region private fields
		
		const int elementHeight = 54;

		Texture2D textureFreeGameText;
		Texture2D textureFreeGames;
		Texture2D textureInfo;
			
		/// <summary>
		/// Name of the one-second timer registered in the constructor; the timed ShowMessageBox
		/// overload starts it with its own duration.
		/// </summary>
		string timerName = "timerDialog";

		/// <summary>
		/// Top-left corner of the dialog, set to (150, 19) by ShowMessageBox; Bounds and center
		/// derive from it, while the textures themselves are drawn at fixed screen positions.
		/// </summary>
		public int X;
		public int Y;
		
		DialogBoxType type;
		/// <summary>
		/// Widget that had focus when the dialog opened, handed back by HideMessageBox.
		/// </summary>
		Vellalia.Core.Interfaces.IWidget   saveFocus;

		/// <summary>
		/// Middle of Bounds, used as the horizontal anchor by the text helpers; with X=150 and Y=19
		/// it is (150+401, 19+104) = (551, 123).
		/// </summary>
		Vector2 center;
		int featureGewinn;
		int freispiele;


		SimpleButton btnStart;
		/// <summary>
		/// Set by the button click and reset by ShowMessageBox; while it is false, DoCanClose
		/// refuses to close feature start and retrigger dialogs.
		/// </summary>
		bool btnPressed;

		Slotmachine slotmachine;
		#endregion private fields
		
		// ----------------------------------------------------------------------------------
		
		#region public events
		public event EventHandler<DialogBoxEventArgs> OnCanClose;
		#endregion public events
		
		// ----------------------------------------------------------------------------------
		
		#region private properties
		protected virtual int   DialogWidth  { get { return 802; } }
		protected virtual int   DialogHeight { get { return 208; } }

		protected Rectangle Bounds
		{ 
			get 
			{ 
				return new Rectangle(X, Y, DialogWidth, DialogHeight); 
			} 
		}

		/// <summary>
		/// Picks the column of the free-spin number texture: 8 spins give 0, 12 give 1, and any
		/// other count, including 0, gives 2.
		/// </summary>
		protected int NumberIndex { get { switch (freispiele) {
			case 8: return 0;
			case 12: return 1;
			default: return 2;
			};} }

		#endregion private properties
		
		// ----------------------------------------------------------------------------------
		
		#region public properties
		public DialogBoxType DialogType { get { return type; }}
		public int Freispiele
		{ 
			get { return freispiele; } 
			set { freispiele = value; }
		}

		public int FeatureGewinn
		{ 
			get { return featureGewinn; } 
			set { featureGewinn = value; }
		}
		#endregion public properties
		
		// ----------------------------------------------------------------------------------
		
		#region public methods
		public DialogBox(IWidgetManager manager, IWidget parent, Slotmachine slotmachine) : base(manager, parent) 
		{ 
			this.slotmachine = slotmachine;
			
			manager.Timer.AddTimer(this.timerName, TimeSpan.FromSeconds(1.0));

			// The button is created hidden, and Draw renders it only while its Visible flag is
			// true.
			btnStart = new SimpleButton(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Moon", "Textures/Feature/buttonFeature"));
			btnStart.Visible = false;
			btnStart.OnClick += btnStart_OnClick;

			manager.CreateContent("dialogbox", "Content");
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				// The passed manager is swapped for the dedicated "dialogbox" one created in the
				// constructor, so UnLoadContent can drop these assets on their own.
				content = manager.ContentByName("dialogbox");

				textureFreeGameText	= content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Moon", "Textures/Feature/featuretext"));
				textureFreeGames	= content.Load<Texture2D>("Moon/Textures/Feature/freespinNumbers");
				textureInfo			= content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Moon", "Textures/Feature/featureinfo"));

				btnStart.LoadContent(content);
				// Centres the button on x 640 using its loaded width, so this has to follow
				// btnStart.LoadContent.
				btnStart.X 			= 640 - btnStart.Width/2;
				btnStart.Y 			= 275;
				btnStart.BatchDraw 	= false;

				base.LoadContent(content);
			}			
		}

		void btnStart_OnClick(object sender, EventArgs e)
		{
			// Disabling the button first means later Back presses in HandleInput no longer forward
			// a click.
			btnStart.Enabled = false;
			btnPressed = true;

			// The cast that follows requires Parent to be a GameScreen and throws
			// InvalidCastException for any other parent.
			manager.SoundManager.PlaySound("button", false);
			
			((Vellalia.GameScreens.GameScreen)Parent).StartParticlesTouch(btnStart.LastTouch);
		}
		
		public override void UnLoadContent()
		{
			textureFreeGameText 	= null;
			textureFreeGames 		= null;
			textureInfo 			= null;

			btnStart.UnLoadContent();

			// Unloads every asset loaded through the named manager, including the button textures
			// loaded from it in LoadContent.
			manager.ContentByName("dialogbox").Unload();
			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// End sits in finally so the batch is closed even if a draw call throws; only
			// FeatureStart draws anything, and other types leave the batch empty.
			spriteBatch.Begin();
			try
			{
				switch (type)
				{
				case DialogBoxType.FeatureStart:
					{
						this.DrawFreeGameText(spriteBatch);
						this.DrawFreeGames(spriteBatch, NumberIndex);
						this.DrawInfo(spriteBatch);

						if (btnStart.Visible)
							btnStart.Draw(spriteBatch);

						break;
					}
				}

			}
			finally
			{
				spriteBatch.End();
			}
		}

		public override void Update(GameTime gameTime)
		{
			btnStart.Update(gameTime);

			base.Update(gameTime);
		}
		
		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			btnStart.HandleInput(touchState, gestures);

			// Gamepad Back acts as the start button for feature start and retrigger dialogs, and
			// only while the button is still enabled.
			if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				switch (type)
				{
					case(DialogBoxType.FeatureStart):
					case(DialogBoxType.FeatureRetrigger): 
					{
						if (btnStart.Enabled)
						{
							btnStart.SimulateClick();
						}
						break;
					}
				}
			}

			base.HandleInput(touchState, gestures);
		}
		
		public override void FadeInTransition(TimeSpan time)
		{
			switch (type)
			{
			case DialogBoxType.FeatureStart:
			case DialogBoxType.FeatureRetrigger:
				{
					btnStart.FadeInTransition(time);
					break;
				}
			}

			base.FadeInTransition(time);
		}
		
		public override void FadeOutTransition(TimeSpan time)
		{
			switch (type)
			{
			case DialogBoxType.FeatureStart:
			case DialogBoxType.FeatureRetrigger:
				{
					btnStart.FadeOutTransition(time);
					break;
				}
			}

			base.FadeOutTransition(time);
		}

		protected override void DoAfterInTransition()
		{
			base.DoAfterInTransition();
		}

		protected override void DoAfterOutTransition()
		{
			// Textures are released once the fade-out completes, so LoadContent must run again
			// before a FeatureStart dialog is drawn.
			UnLoadContent();
			base.DoAfterOutTransition();
		}

		/// <summary>
		/// Returns false and changes nothing when the dialog is already visible; otherwise it
		/// resets the button and press state for the new type, places the dialog, fades it in over
		/// 200 ms and takes focus.
		/// </summary>
		public bool ShowMessageBox(DialogBoxType type)
		{
			if (!Visible)
			{
				this.type = type;

				switch (type)
				{
				case DialogBoxType.FeatureStart:
				case DialogBoxType.FeatureRetrigger:
					{
						btnStart.Enabled = true;
						break;
					}
				default:
					{
						btnStart.Enabled = false;
						break;
					}
				}

				btnPressed = false;

				X = 150;
				Y = 19;
				center = new Vector2(X + DialogWidth / 2, Y + DialogHeight / 2);

				FadeInTransition(TimeSpan.FromMilliseconds(200));
				// Focus is saved before FocusWidget so that HideMessageBox can return it.
				this.saveFocus = manager.FocusedWidget;
				manager.FocusWidget(this);

				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// The dialog timer starts only when the dialog actually opened, so a rejected call leaves
		/// any running timer alone.
		/// </summary>
		public bool ShowMessageBox(DialogBoxType type, TimeSpan duration)
		{
			bool result = this.ShowMessageBox(type);

			if (result)
				manager.Timer.StartTimer(this.timerName, duration);

			return result;
		}

		public void HideMessageBox(bool slide)
		{
			if (Visible)
			{
				// FeatureStart fades out in 100 ms, FeatureEnd disappears at once with no fade,
				// and every other type fades out over 200 ms.
				switch (type)
				{
					case DialogBoxType.FeatureStart:
						{
							this.FadeOutTransition(TimeSpan.FromMilliseconds(100));
							break;
						}
					case DialogBoxType.FeatureEnd:
						{
							this.Visible = false;
							break;
						}
                    default:
						{
							this.FadeOutTransition(TimeSpan.FromMilliseconds(200));
							break;
						}
				}

				// restore focus
				if (saveFocus != null)
				{
					manager.FocusWidget(saveFocus);
				}
			}
		}
		
		/// <summary>
		/// Returns false while hidden; otherwise it hides the dialog only when DoCanClose agrees,
		/// and returns that answer.
		/// </summary>
		public bool EndMessageBox(bool slide)
		{
			if (this.Visible)
			{
				bool canClose = this.DoCanClose();
                if (canClose)
					this.HideMessageBox(slide);
				return canClose;
			}
			return false;
		}
		#endregion public methods
		
		// ----------------------------------------------------------------------------------
		
		#region protected methods
		protected bool DoCanClose()
		{
			// CanClose starts as true, so with no subscribers only the button rule applies.
			// Example: a handler leaves it true but the start button was never pressed, so a
			// FeatureStart dialog returns false.
			DialogBoxEventArgs args = new DialogBoxEventArgs();

			args.DialogType = type;
			args.CanClose = true;

			if (this.OnCanClose != null)
				this.OnCanClose(this, args);
			
			switch (type)
			{
				case DialogBoxType.FeatureStart:
				case DialogBoxType.FeatureRetrigger:
				{
					args.CanClose = args.CanClose && this.btnPressed;
					break;
				}
			}

			return args.CanClose;
		}
	
		protected void DrawCenteredText(SpriteBatch batch, string text, SpriteFont f)
		{
			// Vertical position comes from centring the text in Bounds, horizontal position from
			// center.X with centred alignment.
			Vector2 textPos = TextHelper.CenterText(text, f, this.Bounds);
			TextHelper.DrawTextEx(batch, f, text, new Vector2(center.X, textPos.Y), TextAlignment.taCenter, 1.0f, FadeColor);
		}
		protected void DrawCenteredText(SpriteBatch batch, string[] text, int linespace, SpriteFont f)
		{
			// The multiline block is drawn 3 pixels right of and 5 pixels below the computed
			// centre.
			Vector2 textPos = TextHelper.CenterText(text, f, linespace, this.Bounds);

			TextHelper.DrawTextMultiline(
				 batch, f, text
				,linespace
				,new Vector2(center.X + 3, textPos.Y + 5)
				,TextAlignment.taCenter
				,1.0f
				,FadeColor
			);
		}
		protected void DrawText(SpriteBatch batch, string text, int y, SpriteFont f)
		{
			// y is an offset from the dialog's top edge Y, not a screen coordinate.
			TextHelper.DrawTextEx(batch, f, text, new Vector2(center.X, Y + y), TextAlignment.taCenter, 1.0f, FadeColor);
		}
		
		protected void DrawText(SpriteBatch batch, string[] text, int linespace, int y, SpriteFont f)
		{
			TextHelper.DrawTextMultiline(
				 batch, f, text
				,linespace
				,new Vector2(center.X, Y + y)
				,TextAlignment.taCenter
				,1.0f
				,FadeColor
			);			
		}

		protected void DrawFreeGameText(SpriteBatch batch)
		{
			int w = textureFreeGameText.Width;
			// The texture holds three stacked bands of equal height; only the top band is drawn,
			// with its origin at half width so it is centred on x 640.
			int h = textureFreeGameText.Height / 3;

			batch.Draw(textureFreeGameText, new Vector2(640, 132), new Rectangle(0, 0, w, h), FadeColor, 0.0f, new Vector2(w/2, 0), 1.0f, SpriteEffects.None, 0.0f);
		}

		protected void DrawFreeGames(SpriteBatch batch, int index)
		{
			// message box free spins

			int w = textureFreeGames.Width / 3;
			int h = textureFreeGames.Height;

			// The texture is split into three equal columns and index picks one, so index 1 reads
			// from x = w; the origin at w/2 centres the column on x 640.
			batch.Draw(textureFreeGames, new Vector2(640, 13), new Rectangle(index * w, 0, w, h), FadeColor, 0.0f, new Vector2(w/2, 0), 1.0f, SpriteEffects.None, 0.0f);
		}

		protected void DrawInfo(SpriteBatch batch)
		{
			int w = textureInfo.Width;
			int h = textureInfo.Height;

			// The whole texture is drawn with its origin at the top middle, centred on x 640 with
			// its top edge at y 590.
			batch.Draw(textureInfo, new Vector2(640, 590), null, FadeColor, 0.0f, new Vector2(w/2, 0), 1.0f, SpriteEffects.None, 0.0f);
		}

		#endregion protected methods
		
		// ----------------------------------------------------------------------------------
		
	}
}
