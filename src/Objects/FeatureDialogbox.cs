/*
 * Plays a timed popup that flashes a light overlay, reveals a dialog frame showing a number built
 * from a digit texture plus a text strip, and then fades the overlay away. Show arms a three-step
 * state machine that Update advances using a TimeBasedAnimation. The steps are a 200 ms fade-in of
 * the light, a 250 ms hold during which particles start and the frame becomes visible, and a 200
 * ms fade-out back to idle. Draw renders nothing until Show sets enabled, and renders the frame
 * only after the reveal. Hide clears enabled either at once or after a fade-out transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


using Vellalia.Core.Animation;
using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;

using Vellalia.Core.Particles;
using Vellalia.Core.Localization;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Objects
{
	public class FeatureDialogbox : Widget
	{
		#region Vars
		Texture2D textureDlg;
		Texture2D textureFont;
		Texture2D textureText;

		FeatureDlgType dialogType;
		bool enabled;
		
		/// <summary>
		/// -1 means idle; 0, 1 and 2 are the fade-in, hold and fade-out steps run by Update.
		/// </summary>
		int state = -1;
		/// <summary>
		/// Opacity of the light overlay, from 0 to 1, multiplied into the overlay colour in Draw.
		/// </summary>
		float fade;
		
		/// <summary>
		/// Frame visibility, kept apart from Visible; DoTransform sets it at the end of the
		/// fade-in.
		/// </summary>
		bool isVisible;

		Vector2 position = new Vector2(239, 180);

		TimeBasedAnimation timer = new TimeBasedAnimation();

		DialogParticleEffects particles;
		#endregion Vars

		#region Properties
		public override Vector2 Position 
		{ 
			get { return position; } 
			set { position = value; }
		}
		#endregion Properties
		
		#region public variables
		public int PunkteGewinn;
		public int FreeSpins;
		#endregion public variables

		#region public methods
		public FeatureDialogbox(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			
			this.ManualLoading = true;
			
			particles = new DialogParticleEffects(manager, this);
			// The emitter takes the position at construction; the Position setter changes only
			// where the dialog is drawn.
			particles.EmitterPosition = this.position;
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				this.textureDlg 	= content.Load<Texture2D>("Moon/Textures/Feature/dialogbox");
				this.textureFont 	= content.Load<Texture2D>("Moon/Textures/Feature/featureNumbers");
				this.textureText 	= content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Moon", "Textures/Feature/featuretext"));

				particles.LoadContent(content);
			}
		}
		
		public override void UnLoadContent()
		{
			this.textureText = null;
			this.textureFont = null;
			this.textureDlg = null;

			particles.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				particles.Update(gameTime);

				if (state >= 0)
				{
					switch (state)
					{
					case 0:
						{
							// UpdateTimer returns false once the 200 ms animation started by Show
							// has run out, which moves the sequence to the hold step with the
							// light fully on.
							if (this.UpdateTimer(gameTime))
							{
								this.fade = timer.Position;
							}
							else
							{
								this.fade = 1.0f;
								this.state = 1;
								this.timer.Start(TimeSpan.FromMilliseconds(250), 1);
								
								// The particles run for 600 ms, which outlasts the 450 ms of hold
								// and fade-out that remain.
								particles.Start(TimeSpan.FromMilliseconds(600));
								this.DoTransform();
							}
							break;
						}
					case 1:
						{
							if (!this.UpdateTimer(gameTime))
							{
								this.state = 2;
								this.timer.Start(TimeSpan.FromMilliseconds(200), 1);
							}
							break;
						}
					case 2:
						{
							if (this.UpdateTimer(gameTime))
							{
								// The fade-out mirrors the fade-in: opacity is 1 minus the
								// animation progress.
								this.fade = 1.0f - timer.Position;
							}
							else
							{
								this.fade = 0.0f;
								this.state = -1;
								this.DoFinished();
							}
							break;
						}
					}
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (enabled)
			{
				spriteBatch.Begin();
				try
				{
					if (isVisible)
					{
			   			spriteBatch.Draw(textureDlg, Position, DialogRect(FeatureDlgElement.Dialog), FadeColor);

						// Win shows PunkteGewinn, while End and Retrigger show FreeSpins, each
						// centred above that type's text row.
						switch (dialogType)
						{
						case FeatureDlgType.Win:
							{
								this.RenderCharacter(spriteBatch, Position + new Vector2(textureDlg.Width/2 + 1, 34), 1, PunkteGewinn.ToString());
								this.DrawText(spriteBatch);

								break;
							}
						case FeatureDlgType.End:
							{
								this.RenderCharacter(spriteBatch, Position + new Vector2(textureDlg.Width/2 + 1, 34), 1, FreeSpins.ToString());
								this.DrawText(spriteBatch);

								break;
							}
						case FeatureDlgType.Retrigger:
							{
								this.RenderCharacter(spriteBatch, Position + new Vector2(textureDlg.Width/2 + 1, 34), 1, FreeSpins.ToString());
								this.DrawText(spriteBatch);

								break;
							}
						}
						
						particles.Draw(spriteBatch);
					}

					// The light overlay is drawn only while an animation step runs, and at full
					// opacity during the hold.
					if (timer.Enabled)
						spriteBatch.Draw(textureDlg, Position, DialogRect(FeatureDlgElement.Light), FadeColor*fade);
				}
				finally
				{
		        	spriteBatch.End();
				}
			}
		}

		public void Show(FeatureDlgType t)
		{
			// Ignored while already enabled, so a second Show cannot restart a sequence that is
			// running.
			if (!enabled)
			{
				this.dialogType = t;
				this.isVisible 	= false;
				this.fade 		= 0.0f;
				this.state 		= 0;
				this.timer.Start(TimeSpan.FromMilliseconds(200), 1);
				this.enabled 	= true;
				this.Visible 	= true;
			}
		}
		
		public void Hide(bool immidiate)
		{
			if (enabled)
			{
				if (immidiate)
				{
					enabled 	= false;
					this.Visible = false;
				}
				else
				{

					this.FadeOutTransition(TimeSpan.FromMilliseconds(200));
				}
			}
		}

		protected override void DoAfterOutTransition()
		{
			this.enabled = false;
			base.DoAfterOutTransition();
		}

		#endregion public methods
		
		#region protected methods
		protected void DoFinished()
		{
		}
		
		protected void DoTransform()
		{
			isVisible = true;
		}

		protected bool UpdateTimer(GameTime gameTime)
		{
			timer.Update(gameTime);
			return timer.Enabled;
		}
		
		protected Rectangle DialogRect(FeatureDlgElement element)
		{
			// The dialog texture stacks 802x308 elements, and the enum value times 308 selects the
			// row.
			return new Rectangle(0, (int)element * 308, 802, 308);
		}
		
		protected Rectangle CharacterRect(int no)
		{
			// Digit n sits at x = n*71 in a strip of 71x124 cells.
			return new Rectangle(no * 71, 0, 71, 124);
		}
		
		protected Rectangle TextRect(FeatureDlgType t)
		{
			// One 680x71 row per dialog type, selected by the enum value.
			return new Rectangle(0, (int)t * 71, 680, 71);
		}

		protected void DrawText(SpriteBatch batch)
		{
			Vector2 textPos = new Vector2(textureDlg.Width/2 - textureText.Width/2 + 1, 160);

			batch.Draw(textureText,  Position + textPos, TextRect(dialogType), FadeColor);
		}

		/// <summary>
		/// Each character takes 71 + spacing pixels; a '1' is 5 narrower, and any other digit
		/// directly before a '1' also loses 5. Example: "21" with spacing 1 gives '2' 72-5 = 67 and
		/// '1' 72-5 = 67, for a total of 134.
		/// </summary>
		protected int CharacterLength(string s, int spacing)
		{
			char[] chars = s.ToCharArray();
			int w = 0;
			
			for (int i = 0; i < s.Length; i++)
			{
				char c = chars[i];
				w += 71 + spacing;
				
				if (c == '1')
					w -= 5;

				if ((i + 1 < s.Length) && (s[i+1] == '1') && (c != '1'))
					w -= 5;
			}
			
			return w;
		}

		protected void RenderCharacter(SpriteBatch batch, Vector2 p, int spacing, string s)
		{
			int w = CharacterLength(s, spacing);
			// Centres the run on p.X using half of CharacterLength; integer division drops an odd
			// pixel.
			Vector2 charPosition = new Vector2(p.X - w / 2, p.Y);
			char[] chars = s.ToCharArray();
			
			for (int i = 0; i < s.Length; i++)
			{
				char c = chars[i];
				// Every character must be a digit; the '-' of a negative number makes
				// Convert.ToInt32 throw FormatException.
				batch.Draw(textureFont, charPosition, CharacterRect(Convert.ToInt32(c.ToString())), FadeColor);

				// Uses the same advance rules as CharacterLength, so the measured width matches
				// the drawn run.
				charPosition.X += 71 + spacing;
				if (c == '1')
					charPosition.X -= 5;
				else
				if ((i + 1 < s.Length) && (s[i+1] == '1') && (c != '1'))
					charPosition.X -= 5;
			}
		}

		#endregion protected methods
	}
}
