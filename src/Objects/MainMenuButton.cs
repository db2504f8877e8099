/*
 * Implements a text-only menu button whose caption is localized and then measured to size the
 * button. The button is clicked by a tap gesture that lands inside its bounds. A touch press
 * drives a highlighted look, drawn as a second additive pass, and a tap toggles Down and raises
 * OnClick. Text layout waits until the font is loaded, and textNeedUpdate defers it to the next
 * update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Vellalia.Core.Widgets;
using Vellalia.Core.Interfaces;

using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.UI2;
using Vellalia.Core.Localization;
using Vellalia.Core.SpriteBatchExt;

namespace Vellalia.Objects
{
	public class MainMenuButton : Widget2
	{
		#region Vars
		private bool 			isPressed;
		private bool 			enabled = true;
		private string 			caption = "";

		Vector2 				textPosition = Vector2.Zero;

		SpriteFont 				font;
		bool 					isKeyDown;

		#endregion Vars
		
		#region public Vars
		public string 			SpriteFontName = "Menu/Main/fontMenu";
		public float			TextScale = 1.0f;
		#endregion public Vars

		#region Properties
		public Rectangle Bounds
		{
			// Centred horizontally on Position.X, with the top edge at Position.Y + Height/2,
			// which equals textPosition.Y once UpdateTextPosition has set Height. Example:
			// Position (400,100) with text measuring 200x40 gives (300,120,200,40).
			get { return new Rectangle((int)Position.X - Width / 2, (int)Position.Y + Height / 2, Width, Height); }
		}

		public bool Enabled
		{ 
			set 
			{ 
				if (enabled != value)				
				{
					enabled = value; 
					// Disabling the button drops a pressed highlight so it cannot stay lit.
					if (!enabled)
						isPressed = false; 
				}
			} 
			get { return enabled; } 
		}

		public bool Down { get; set; }
		
		public string Caption 
		{ 
			get { return caption; } 
			set 
			{ 
				// The comparison is against the stored localized text, so assigning a key whose
				// translation differs from it localizes again and flags a relayout each time.
				if (caption != value)
				{
					caption = MultiLanguageSupport.GetLocalizedString(value);
					textNeedUpdate = true;
				}
			}
		}
		#endregion Properties
		
		#region protected variables
		bool textNeedUpdate;
		#endregion protected variables
		
		#region public events
		public event EventHandler OnClick;
		#endregion public events

		#region public methods
		public MainMenuButton(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}
		#endregion public methods
		
		#region protected events
		protected void DoClick()
		{
			// Down flips on every click before subscribers run, so handlers see the new value.
			Down = !Down;

			if (this.OnClick != null)
			{
				OnClick(this, EventArgs.Empty);
			}
		}
		#endregion protected events
		
		#region protected methods
		protected bool IntersectWith(Vector2 position)
		{
			// The touch point becomes a 2x2 rectangle around it for the Intersects test.
			var rectTouch = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

			return Bounds.Intersects(rectTouch);
		}

		protected override void DoLoadContent(ContentManager content)
		{
			font = content.Load<SpriteFont>(SpriteFontName);
		}

		public override void UnLoadContent()
		{
			font = null;
			base.UnLoadContent();
		}

		protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled)
			{
				bool releasedKey = false;
				Vector2 releasePosition = Vector2.Zero;
				
				// Only the first touch in the Pressed or Released state decides the highlight; a
				// press outside the bounds clears it, and moved touches are skipped.
				foreach (TouchLocation tl in touchState) 
				{
					if (tl.State == TouchLocationState.Pressed)
					{
						if (IntersectWith(tl.Position.Transform()))
						{
							isPressed = true;
							break;
						}
						else
						{
							isPressed = false;
							break;
						}
					}
					if (tl.State == TouchLocationState.Released)
					{
						isPressed = false;
						break;
					}
				}
				
				// Only the first gesture is checked, and only a Tap counts as a release.
				if (gestures.Count > 0)
				{
					GestureSample gs = gestures[0];

					if (gs.GestureType == GestureType.Tap)
					{
						releasedKey = true;
						releasePosition = gestures[0].Position.Transform();
					}
				}
				
				if (releasedKey)
				{
					// isKeyDown blocks further clicks until a frame without a tap, so taps on
					// consecutive frames produce one click.
					if ((!isKeyDown) && IntersectWith(releasePosition))
					{
						DoClick();
						isPressed = false;
						isKeyDown = true;
					}
				}
				else
				{
					isKeyDown = false;
				}
			}
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			spriteBatch.Begin();
			try
			{
				font.Spacing = -5.0f;
				if(Caption != "")
				{
					// Example: color.A 255 on a disabled button gives alpha 0.5.
					float alpha = color.A / 255.0f;
					
					if (!Enabled)
						alpha *= 0.5f;
					
					TextHelper.DrawTextEx(
						spriteBatch
						,font
						,Caption
						,textPosition
						,TextAlignment.taCenter
						,TextScale
						,Color.White * alpha
					);

				}
			}
			finally
			{
				spriteBatch.End();
			}
			if (isPressed)
			{
				// The additive pass at 0.7 white brightens the caption already drawn, producing
				// the pressed look.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				try
				{
					TextHelper.DrawTextEx(
						spriteBatch
						,font
						,Caption
						,textPosition
						,TextAlignment.taCenter
						,TextScale
						,Color.White * 0.7f
					);
				}
				finally
				{
					spriteBatch.End();
				}
			}
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			if (textNeedUpdate)
			{
				textNeedUpdate = false;
				UpdateTextPosition();
			}
			
			base.DoUpdate(gameTime);
		}
		
		protected override void PositionChanged()
		{
			// Before the font has loaded, layout is deferred to DoUpdate through textNeedUpdate.
			if (Caption != "")
			{
				if (font != null)
					UpdateTextPosition();
				else
					textNeedUpdate = true;

			}
			
			base.PositionChanged();
		}
		
		protected void UpdateTextPosition()
		{
			Vector2 size = font.MeasureString(caption);			
			textPosition.X = Position.X;
			textPosition.Y = Position.Y + size.Y / 2;
			// Width and Height come from the measured caption, so Bounds and hit tests are
			// meaningful only after this has run.
			Height = (int)size.Y;
			Width = (int)size.X;
		}
		#endregion protected
	}
}
