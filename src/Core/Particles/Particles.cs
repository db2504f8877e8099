/*
 * Runs short-lived sprites through three phases: an optional start delay, a lifetime that blends
 * color, scale and rotation from birth to death values, then a fade-out. A widget keeps a list of
 * these particles, advances them in Update and draws them all in one additive batch. Particles
 * must be added after LoadContent, because each one copies the texture reference when it is
 * created. Start turns the widget on only when the list has particles. Whenever a finished
 * particle that does not loop is removed, a new random-flow particle takes its place, so the flow
 * count stays the same. Stop, and the end of the out transition, empty the list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Widgets;
using Vellalia.Core.RNG;
using Vellalia.Core.SpriteBatchExt;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Vellalia.Core.Animation;

namespace Vellalia.Core.Particles
{
	public class Particle
	{
		private float scale = 1f;
		private bool enabled;
		private Color color;
		internal Vector2 position;

		private TimeBasedAnimation animationLifeTime = new TimeBasedAnimation();
		private TimeBasedAnimation animationFade = new TimeBasedAnimation();
		/// <summary>
		/// The value 0 means the lifetime is running and 1 means the fade-out is running.
		/// </summary>
		private int state;
		private float fade;
		/// <summary>
		/// The delay is a wait before any animation starts, and delta adds up elapsed time until it
		/// reaches that wait.
		/// </summary>
		private TimeSpan delta, delay;

		public TimeSpan LifeTime = TimeSpan.FromSeconds (1);
		public bool Enabled {
			get { return enabled; }
		}
		public Texture2D Texture;

		public Vector2 Speed = Vector2.Zero;
		public float Gravity = 0.0f;

		public float BirthScale = 1f;
		public float DeathScale = 1f;
		public float StartRotation = 0;
		public float DeathRotation = 0;
		public Color BirthColor = Color.Yellow;
		public Color DeathColor = Color.Red;

		public Vector2 Position = Vector2.Zero;

		public bool LongStart = true;
		public bool Loop;
		public bool BatchDraw;

		/// <summary>
		/// A looping particle comes back here with its old delay, so it waits that long again on
		/// every cycle. The fade-in takes 400 ms when LongStart is set and 50 ms otherwise.
		/// </summary>
		public virtual void StartAt (TimeSpan time)
		{			
			position = Position;
			delay = time;
			delta = TimeSpan.Zero;

			color = BirthColor;
			scale = BirthScale;
			fade = 0f;
			state = 0;
			animationLifeTime.Start (LifeTime);
			if (LongStart) {
				animationFade.Start (TimeSpan.FromMilliseconds (400));
			} else {
				animationFade.Start (TimeSpan.FromMilliseconds (50));
			}
			enabled = true;
		}

		public void Update (GameTime gameTime)
		{
			if (enabled) {
				if (delta < delay) {
					delta += gameTime.ElapsedGameTime;
				} else {

										

					animationFade.Update (gameTime);
					fade = animationFade.Position;

					// State 1 with the fade animation stopped means the fade-out is over.
					if (!animationFade.Enabled && state == 1) {
						if (Loop) {
							StartAt (delay);
						} else {
							enabled = false;
						}
						return;
					}

					animationLifeTime.Update (gameTime);

					// Speed and Gravity are added once per update and are not scaled by elapsed
					// time. Gravity is taken from Y, so a positive value moves the sprite up the
					// screen. For example, 1.8 at 60 updates per second gives 108 px per second.
					position += Speed;
					position.Y -= Gravity;

					if (BirthColor != DeathColor) {
						color = Color.Lerp (BirthColor, DeathColor, animationLifeTime.Position);
					}

					if (BirthScale != DeathScale) {
						scale = MathHelper.SmoothStep (BirthScale, DeathScale, animationLifeTime.Position);
					}

					// When the lifetime ends, the fade animation is started again with -1, and
					// that run is the fade-out.
					if (!animationLifeTime.Enabled && state == 0) {
						state = 1;
						animationFade.Start (TimeSpan.FromMilliseconds (400), -1);
					}

					DoUpdate (gameTime);
				}
			}
		}
		public void Draw (SpriteBatch batch, float opacity)
		{
			if (enabled) {
				if (BatchDraw)
					batch.Begin (SpriteSortMode.Deferred, BlendState.Additive);

				// The final tint is the lerped color times the fade level times the caller's
				// opacity.
				DoDraw (batch, opacity, color * fade * opacity, scale);

				if (BatchDraw)
					batch.End ();
			}
		}
		protected virtual void DoDraw (SpriteBatch batch, float opacity, Color color, float scale)
		{
			if (enabled) {
				// The sprite is moved by half the texture size and uses its center as origin.
				// Position is therefore the top-left corner, while rotation and scale pivot on the
				// center.
				batch.Draw (Texture,
				    position + new Vector2 (Texture.Width / 2, Texture.Height / 2),
				    null,
				    color, (MathHelper.SmoothStep (StartRotation, DeathRotation, animationLifeTime.Position)),
				    new Vector2 (Texture.Width / 2, Texture.Height / 2),
				    scale,
				    SpriteEffects.None,
				    0);
			}
		}
		protected virtual void DoUpdate (GameTime gameTime)
		{
		}
	}

	public class GlitterEffects : Widget
	{


		private List<Particle> items = new List<Particle> ();
		private bool enabled;

		public string ParticleTextureName = "Textures/particleshpere";
		private Texture2D textureParticle;
		private Color color;
		public GlitterEffects (IWidgetManager manager, IWidget parent)
			: base (manager, parent)
		{
		}
		public void AddStillLoop(Vector2 position,TimeSpan delay, Color color){
			Particle particle = new Particle ();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			// The scale is drawn in hundredths from the range 50 to 100, which gives about 0.5 to
			// 1.0.
			particle.BirthScale = CasinoRNG.GetNumberRange ((int)(0.5f*100), (int)(1*100)) / 100f;
			particle.DeathScale = particle.BirthScale;
			particle.Loop = true;
			particle.Position = position;
			particle.LifeTime = TimeSpan.FromMilliseconds (CasinoRNG.GetNumberRange ((int)(0.4f*1000), (int)(0.8f*1000)));
			particle.StartAt (delay);

			items.Add (particle);
		}
		public void AddRandomFlow(Color color){

			this.color = color;
			Particle particle = new Particle ();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = particle.BirthColor;
			particle.BirthScale = 0.2f;
			particle.DeathScale = 0.2f;
			particle.Gravity = 1.8f;
			// (int)3f*1000 gives 3000, so the lifetime is drawn from 3000 to 6000 ms.
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange((int)3f*1000, (int)6f*1000));
			particle.Loop = false;
			particle.Position = new Vector2 (CasinoRNG.GetNumberRange (-100, 900), CasinoRNG.GetNumberRange (0, 580));
			particle.StartAt (TimeSpan.Zero);
			items.Add (particle);
		}
		public void Start ()
		{
			enabled = items.Count > 0;
		}

		public void Stop ()
		{
			enabled = false;
			items.Clear ();
		}

		public override void LoadContent (Microsoft.Xna.Framework.Content.ContentManager content)
		{
			if (CanLoadContent) {

				textureParticle = content.Load<Texture2D> (ParticleTextureName);

				base.LoadContent (content);
			}
		}

		public override void Update (GameTime gameTime)
		{
			if (enabled) {

				// Finished particles are gathered first and removed after the loop, because
				// removing them while walking by index would skip the next item.
				List<Particle> itemsToRemove = new List<Particle> ();

				for (int n = 0; n < items.Count; n++) {
					items [n].Update (gameTime);

					if (!items [n].Enabled && !items [n].Loop) {
						itemsToRemove.Add (items [n]);
					}
				}

				for (int n = 0; n < itemsToRemove.Count; n++) {
					items.Remove (itemsToRemove [n]);
				}

				// Each removed particle is replaced by one new flow particle in the last color
				// passed to AddRandomFlow. Still loops are never removed.
				for (int n = 0; n < itemsToRemove.Count; n++) {
					AddRandomFlow (color);
				}



			}

			base.Update (gameTime);

		}

		public override void Draw (SpriteBatch batch)
		{
			if (enabled) {
				batch.Begin (SpriteSortMode.Deferred, BlendState.Additive);
				try {

					for (int n = 0; n < items.Count; n++) {
						// The widget's transition position is used as opacity, so the particles
						// fade with the widget.
						items [n].Draw (batch, transitionPosition);
					}
				} finally {
					batch.End ();
				}
			}
		}

		protected override void DoAfterOutTransition ()
		{
			Stop ();
			base.DoAfterOutTransition ();
		}


	}
}
