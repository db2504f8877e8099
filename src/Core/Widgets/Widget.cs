/*
 * Base class for widgets managed by an IWidgetManager, giving each a visibility state, a timed
 * fade-in or fade-out and an exit sequence. FadeInTransition and FadeOutTransition set a direction
 * and duration; Update then moves transitionPosition toward 1 or 0 each frame and, when it gets
 * there, switches state and raises the matching hooks and events. ExitWidget marks the widget to
 * leave, either after a fade-out or on the next Update, which then calls the done and exit hooks
 * and, when asked, removes it from the manager and unloads its content. Most other members are
 * empty virtual hooks for subclasses.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Interfaces;

namespace Vellalia.Core.Widgets
{
	public abstract class Widget : IWidget
	{
		protected IWidgetManager manager;
		private int transitionDirection = 0;
		private bool transitionFlag = false;
		private bool exitFlag = false;
		private bool exitFade = false;
		private WidgetState state = WidgetState.Active;
		private IWidget parent = null;
		
		protected bool CanLoadContent
		{
			// True when manual loading is off, or when it is on and a BeginManualLoading call is
			// still open; ManualLoadContent opens one around LoadContent.
			get { return !this.ManualLoading || this.ManualLoading && this.manualLoading > 0; }
		}
		
		public bool ThreadedLoading { get; set; }
		
		public WidgetState State
		{
			get { return this.state; }
		}
		
		public bool ExitFlag
		{
			get { return exitFlag; }
		}
		
		public IWidget Parent
		{
			set { this.parent = value; }
			get { return this.parent; }
		}
		
		public virtual void Initialize()
		{
		}
		
		public virtual void UnLoadContent()
		{
		}
		
		public virtual void AddedToManager()
		{
		}
		
		public virtual void RemovedFromManager()
		{
		}
		
		protected float transitionPosition = 1.0f;
		private TimeSpan transitionTime = TimeSpan.Zero;
		private bool removeOnExit = true;
		
		public virtual void FadeInTransition(TimeSpan time)
		{
			this.DoInitWidget();
			this.transitionPosition = 0.0f;
			this.transitionDirection = 1;
			this.transitionTime = time;
			this.state = WidgetState.TransitionOn;
			this.transitionFlag = true;
			this.exitFlag = false;
			// A fade-in clears any pending exit and its removal request.
			this.removeOnExit = false;
		}
		
		public virtual void FadeOutTransition(TimeSpan time)
		{
			// Ignored for a hidden widget, so no state change or events follow.
			if (this.Visible)
			{
				this.transitionPosition = 1.0f;
				this.transitionDirection = -1;
				this.transitionTime = time;
				this.state = WidgetState.TransitionOff;
				this.transitionFlag = true;
			}
		}
		
		public event EventHandler AfterOutTransition;
		public event EventHandler AfterInTransition;
		
		protected virtual void DoAfterOutTransition()
		{
			if (AfterOutTransition != null)
				AfterOutTransition(this, EventArgs.Empty);
		}
		
		protected virtual void DoAfterInTransition()
		{
			if (AfterInTransition != null)
				AfterInTransition(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Without fadeOut the exit sequence runs in the next Update; with fadeOut it runs when the
		/// fade reaches 0.
		/// </summary>
		public void ExitWidget(bool fadeOut, bool remove, TimeSpan fadeTime)
		{
			this.exitFlag = true;
			this.removeOnExit = remove;
			this.exitFade = fadeOut;
			if (fadeOut)
				this.FadeOutTransition(fadeTime);
		}
		
		private string contentName = "default";
		
		public string ContentName
		{
			get  { return this.contentName; }
			set  { this.contentName = value; }
		}

		
		public event EventHandler OnExitWidget;
		
		protected virtual void DoExitWidget()
		{
			if (this.OnExitWidget != null)
				this.OnExitWidget(this, EventArgs.Empty);
		}
		
		protected virtual void DoEnterWidget()
		{
		}
		
		protected virtual void DoInitWidget()
		{
		}
		
		protected virtual void DoDoneWidget()
		{
		}

		private int manualLoading = 0;
		
		public bool ManualLoading = false;
		
		public void BeginManualLoading()
		{
			this.manualLoading++;
		}
		
		public void EndManualLoading()
		{
			// The counter never goes below zero, so extra End calls leave it at zero.
			if (this.manualLoading > 0)
				this.manualLoading--;
		}
		
		public void ManualLoadContent(ContentManager content)
		{
			this.BeginManualLoading();
			this.LoadContent(content);
			this.EndManualLoading();
		}
		
		public bool InTransition
		{
			// True only while the position lies strictly between 0 and 1.
			get { return this.transitionPosition != 0.0f && this.transitionPosition != 1.0f; }
		}

		public bool IsActive
		{
			get { return this.state == WidgetState.Active; }
		}

		public bool Visible
		{
			get { return this.state != WidgetState.Hidden; }
			set
			{
				// Setting true jumps straight to Active without a transition.
				if (value)
					this.state = WidgetState.Active;
				else
					this.state = WidgetState.Hidden;
			}
		}

		public bool NeedUpdate
		{
			get { return this.state != WidgetState.Hidden; }
		}

		public bool HasFocus
		{
			get {
				bool result = this.manager.FocusedWidget == this;
				// Recurses up the parent chain, so a widget counts as focused when it or any
				// ancestor is the manager's focused widget.
				if (this.parent != null)
					result = result || this.parent.HasFocus;
				return result;
			}
		}
		
		protected virtual Color FadeColor
		{
			get {
				// All four channels equal transitionPosition, e.g. 0.5 gives half grey at half
				// alpha, for tinting drawing by the fade.
				return new Color(this.transitionPosition, this.transitionPosition, this.transitionPosition, this.transitionPosition);
			}
		}
		
		public Color Color
		{
			get {
				return this.FadeColor;
			}
		}
		
		public virtual Vector2 Position
		{
			set { }
			get { return Vector2.Zero; }
		}

		protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
		{
			// Each step adds elapsed time over duration: with 500 ms and a 16.7 ms frame a step is
			// about 0.033, so the fade takes about 30 frames, and a zero duration finishes in one
			// step. Returns false once the position reaches or passes its end.
			float value;
			if (time == TimeSpan.Zero)
				value = 1.0f;
			else
				value = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			
			transitionPosition += value * direction; 
			if (((direction < 0) && (transitionPosition <= 0)) || ((direction > 0) && (transitionPosition >= 1)))
			{
				transitionPosition = MathHelper.Clamp(transitionPosition, 1, -1);
				return false;
			}
			
			return true;
		}
		
		public virtual void Update(GameTime gameTime)
		{
			// A finishing transition takes priority; an exit without fade is handled only on
			// frames where no transition finishes, including frames in the middle of a running
			// fade.
			if (this.transitionFlag && !this.UpdateTransition(gameTime, this.transitionTime, this.transitionDirection))
			{
				if (this.transitionDirection < 0)
				{
					// A finished fade-out hides the widget before the hooks run, and RemoveWidget
					// is called before UnLoadContent.
					this.state = WidgetState.Hidden;
					this.DoAfterOutTransition();
					if (this.exitFlag)
					{
						this.DoDoneWidget();
						this.DoExitWidget();
						if (this.removeOnExit)
						{
							this.manager.RemoveWidget(this);
							UnLoadContent();
						}
					}
					this.transitionFlag = false;
				}
				else
				if (this.transitionDirection > 0)
				{
					this.state = WidgetState.Active;
					this.transitionFlag = false;
					this.DoEnterWidget();
					this.DoAfterInTransition();
				}
			}
			else if (this.exitFlag)
			if (!this.exitFade)
			{
				// Cleared first so this exit sequence runs only once.
				this.exitFlag = false;
				this.DoAfterOutTransition();
				this.DoDoneWidget();
				this.DoExitWidget();
				if (this.removeOnExit)
				{
					this.manager.RemoveWidget(this);
					UnLoadContent();
				}
			}

		}

		protected virtual void DoFocusLost() { }
		
		protected virtual void DoSetFocus() { }
		
		public virtual void Draw(SpriteBatch spriteBatch) { }
		
		public virtual void PostRender(SpriteBatch spriteBatch) { }
		
		public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures) { }

		public virtual void LoadContent(ContentManager content) { }

		public void RegisterChild(IWidget child) { }

		public void UnregisterChild(IWidget child) { }

		public void SetFocus() {
			this.DoSetFocus();
		}

		public void KillFocus() {
			this.DoFocusLost();
		}

		public Widget(IWidgetManager widgetManager, IWidget parent)
		{
			this.manager = widgetManager;
			this.parent = parent;
			// Threaded loading defaults to on for every widget.
			ThreadedLoading = true;
		}
		
	}

}
