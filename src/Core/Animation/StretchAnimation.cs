/*
 * Animates a rectangle outward by up to the given stretch amounts without keeping its aspect
 * ratio. StretchedRectangle is set on Start and again after each update from the base Position.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Animation
{
	internal class StretchAnimation : TimeBasedAnimation
	{
		private Rectangle rect;
		private Vector2 stretch;
		private Rectangle stretchedRect;
		
		public Rectangle StretchedRectangle {
			get { return stretchedRect; }
		}
		
		public void Start(Rectangle rect, Vector2 stretch, TimeSpan duration, int dir) {
			this.rect = rect;
			this.stretch = stretch;
			base.Start(duration, dir);
			this.stretchedRect = CalcStretchedRectangle(Position);
		}
		
		protected Rectangle CalcStretchedRectangle(float scale)
		{
			Rectangle r = rect;
			// Inflate adds to both sides, so stretch (10,0) at Position 0.5 widens the rectangle
			// by 10 in total.
			r.Inflate((int)(stretch.X * scale), (int)(stretch.Y * scale));
			return r;
		}
		
		protected override void DoUpdateAnimation(GameTime gameTime)
		{
			this.stretchedRect = CalcStretchedRectangle(Position);
		}
	}
}
