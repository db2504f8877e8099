/*
 * Grows or shrinks a rectangle over a timed animation while keeping its aspect ratio. It also
 * gives the offset that keeps a scaled drawing centred on the original rectangle. Start records
 * the rectangle and scale and starts the base timer. After that, each update recomputes
 * ScaledRectangle from the current Position.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Animation
{
	internal class ScaleAnimation : TimeBasedAnimation
	{
		private Rectangle rect;
		private Vector2 position;
		private Vector2 scale = Vector2.Zero;
		private Rectangle scaledRect;
		
		public Vector2 ScaledPosition {
			get { return UpdateVector(); }
		}
		
		public Rectangle ScaledRectangle {
			get { return scaledRect; }
		}
		
		public void Start(Rectangle rect, Vector2 scale, TimeSpan duration, int dir) {
			this.rect = rect;
			this.scale = scale;
			this.position = new Vector2(rect.X, rect.Y);
			base.Start(duration, dir);
			this.scaledRect = CalcScaledRect();
		}
		
		public Vector2 UpdateVector() {
			// This is the offset from the top-left corner that keeps the scaled drawing centred.
			// For example, width 100, scale.X 1 and Position 0.5 give 50 - 25 = 25.
			var scale_vector = new Vector2(this.rect.Width / 2 - this.rect.Width*(this.scale.X*this.Position / 2), this.rect.Height/2 - this.rect.Height*(this.scale.Y*this.Position)/2);
			return position + scale_vector;
		}
		
		protected override void DoUpdateAnimation(GameTime gameTime)
		{
			this.scaledRect = CalcScaledRect();
		}
		
		protected Rectangle CalcScaledRect()
		{
			Rectangle r = rect;
			r.Inflate((int)(scale.X * Position), (int)(scale.Y * Position));
			Vector2 f = new Vector2((float)r.Width / (float)rect.Width, (float)r.Height / (float)rect.Height);
			// Inflate grows each side, so rect 100x50 with scale (10,10) at Position 1 becomes
			// 120x70. The ratios (1.2, 1.4) give diff 0.2, and inflating the original by (20,10)
			// yields 140x70, which keeps the 2:1 shape.
			float diff = (f.X < f.Y ? f.X : f.Y) - 1;
			r = rect;
			r.Inflate((int)(rect.Width * diff), (int)(rect.Height * diff));
			// A negative scale can shrink the rectangle past zero, and any such result collapses
			// to Rectangle.Empty.
			if (r.Width < 0 || r.Height < 0) {
				r = Rectangle.Empty;
			}
			return r;
		}
		
		/// <summary>
		/// Uses the same steps as CalcScaledRect with Position fixed at 1, giving the fully scaled
		/// size without an animation.
		/// </summary>
		public static Rectangle ScaleRect(Rectangle rect, Vector2 scale)
		{
			Rectangle r = rect;
			r.Inflate((int)(scale.X * 1.0f), (int)(scale.Y * 1.0f));
			Vector2 f = new Vector2((float)r.Width / (float)rect.Width, (float)r.Height / (float)rect.Height);
			float diff = (f.X < f.Y ? f.X : f.Y) - 1;
			r = rect;
			r.Inflate((int)(rect.Width * diff), (int)(rect.Height * diff));
			if (r.Width < 0 || r.Height < 0) {
				r = Rectangle.Empty;
			}
			return r;
		}
	}
}
