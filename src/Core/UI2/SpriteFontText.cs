/*
 * Counts the shown number from the value parsed from Text up or down by a delta over a given time,
 * rewriting Text on each update.
 */
using System;

using Microsoft.Xna.Framework;

using Vellalia.Core.Interfaces;

namespace Vellalia.Core.UI2
{
	/// <summary>
	/// A SimpleText that counts a number up or down, as ScoreText does.
	/// </summary>
	public class SpriteFontText : SimpleText
	{
		private bool animation;
		private TimeSpan animationTime;
		private float animationPosition;
		private int animationValue;
		private int startValue;

		public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName)
			: base(manager, parent)
		{
			FontName = fontName;
		}

		public void AnimateValue(int value, TimeSpan time)
		{
			// A call made while a count is running is ignored.
			if (!animation)
			{
				animation = true;
				animationValue = value;
				animationTime = time;
				// If Text does not parse as a number, the count starts from 0.
				Int32.TryParse(Text, out startValue);
				animationPosition = 0;
			}
		}

		public void AbortAnimation()
		{
			if (animation)
			{
				animation = false;
				// Jumps straight to the final value, start plus delta.
				Text = (startValue + animationValue).ToString();
			}
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			if (animation)
			{
				// For example, with start 100, delta 500 and a time of 1000 ms, the value after
				// 250 ms is 0.25 and shows 225.
				animationPosition += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / animationTime.TotalMilliseconds);
				if (animationPosition > 1)
				{
					animation = false;
					Text = (startValue + animationValue).ToString();
				}
				else
				{
					Text = ((int)Math.Round(startValue + animationValue * animationPosition)).ToString();
				}
			}
			base.DoUpdate(gameTime);
		}
	}
}
