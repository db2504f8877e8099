/*
 * Base for a tree of widgets in which the Parent setter registers each widget with its parent.
 * Loading, initializing, updating, drawing, post-rendering and input handling run on a widget and
 * then recurse into its children. Visibility is a state of Hidden, TransitionOn, TransitionOff or
 * Active, driven by fade and slide transitions. Only the widget that starts a transition holds the
 * transition object. Its descendants are put into the matching state and take color, transition
 * position and scale from their Widget2 ancestors, and TransitionFinished finishes them when the
 * owner's transition ends.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Vellalia.Core.Animation;
using Vellalia.Core.Interfaces;

namespace Vellalia.Core.Widgets
{
	public abstract class Widget2 : IWidget
	{
		/// <summary>
		/// New widgets start Active, so they count as visible and are updated and drawn right away.
		/// </summary>
		private Widget2State state = Widget2State.Active;		
        private Widget2Transition transition = null;	
		private bool removeOnExit = true;
		internal float scale = 1.0f;
		private Vector2 scaleOffset = Vector2.Zero;
		private Vector2 topLeft = Vector2.Zero;
		private bool exitFlag = false;
		private IWidget parent = null;
		private List<IWidget> children = new List<IWidget>();
		/// <summary>
		/// Scratch list reused by Update and HandleInput to take a copy of the children before
		/// calling into them.
		/// </summary>
		private List<IWidget> widgetsToUpdate = new List<IWidget>();
		private bool threadLoading = true;
		private int width = 0;
		private int height = 0;
		/// <summary>
		/// Counts open BeginManualLoading calls and only matters when ManualLoading is true.
		/// </summary>
		private int manualLoading = 0;
		private string contentName = "default";
		
		protected IWidgetManager manager;
		/// <summary>
		/// Marks a widget hidden by an out transition, so that a later in transition of its parent
		/// brings it back too.
		/// </summary>
		protected bool oldVisible = false;
		/// <summary>
		/// Declared volatile so a write from another thread is seen. Update, Draw, PostRender and
		/// HandleInput skip the widget until this is true.
		/// </summary>
		protected volatile bool isLoaded = false;
		
		internal float transitionPosition {
			// Falls back to the nearest Widget2 ancestor that has a transition, or to 1 when there
			// is none.
			get {
				if (this.transition != null)
					return this.transition.TransitionPosition;
				if (this.parent != null && this.parent is Widget2)
					return ((Widget2)this.parent).transitionPosition;
				else
					return 1.0f;
			}
		}
		
		public Vector2 TopLeft {
			get { return topLeft; }
			set {
				// Only a real change notifies this widget and all its descendants through
				// PositionChanged.
				if (topLeft != value) {
					topLeft = value;
					this.PositionChanged();
				}
			}
		}
		
		public IWidget Parent {
			get { return parent; }
			set {
				// Keeps both child lists consistent by removing the widget from the old parent and
				// adding it to the new one.
				if (parent != value) {
					if (parent != null)
						parent.UnregisterChild(this);
					parent = value;
					if (parent != null)
						parent.RegisterChild(this);
				}
			}
		}
		
		public bool ManualLoading;
		
		public Vector2 Position {
			get {
				Vector2 result;				
				// The absolute position is the parent's absolute position plus TopLeft, with
				// TopLeft multiplied by Scale when the parent is a Widget2 whose scale is not 1.
				if (this.parent != null) {
					if (this.Parent is Widget2 && ((Widget2)this.Parent).Scale != 1.0f)
						result = new Vector2(Parent.Position.X + TopLeft.X * Scale, Parent.Position.Y + TopLeft.Y * Scale);
					else
						result = new Vector2(Parent.Position.X + TopLeft.X, Parent.Position.Y + TopLeft.Y);
				}
				else
					result = TopLeft;
				
				// scaleOffset recentres a scaled widget and is nonzero only after the Scale setter
				// ran with a value other than 1.
				if (Scale != 1.0f)
					result += this.scaleOffset;
				return result;
			}
			// Writes are ignored; position is changed through TopLeft.
			set {}
		}
		
		public Widget2Transition Transition {
			get { return transition; }
		}
		
		public int Width {
			get { return width; }
			set { width = value; }
		}
		
		public int Height {
			get { return height; }
			set { height = value; }
		}
		
		public virtual float Scale {
			get { 
				if (Parent != null && Parent is Widget2)/*for transitions, only one Widget2 must be aware of it. All children will take the scale from it*/
					return ((Widget2)Parent).Scale;
				else
					return scale;
			}
			set { 
				if (scale != value) {
					scale = value;
					if (scale != 1.0f) {
						// Both branches keep the widget centred. For a widget without a Widget2
						// parent, width 200 at scale 0.5 gives an offset of 100 - 50 = 50, and at
						// 1.5 gives -(150 - 100) = -50.
						if (scale < 1.0f) {
							this.scaleOffset.X = this.Width / 2 - this.Width * this.Scale / 2;
							this.scaleOffset.Y = this.Height / 2 - this.Height * this.Scale / 2;
						}
						else {
							this.scaleOffset.X = -((this.Width * this.Scale / 2) - this.Width / 2);
							this.scaleOffset.Y = -((this.Height * this.Scale / 2) - this.Height / 2);
						}
					}
					else {
						scaleOffset = Vector2.Zero;
					}
				}
			}
		}
		protected bool CanLoadContent {
			// With ManualLoading off, content always loads; with it on, content loads only inside
			// a BeginManualLoading/EndManualLoading pair.
			get { return !this.ManualLoading || (this.ManualLoading && this.manualLoading > 0); }
		}
		
		public event EventHandler AfterOutTransition;
		public event EventHandler AfterInTransition;
		
		public event EventHandler OnExitWidget;
		
		public Widget2(IWidgetManager widgetManager, IWidget parent)
		{
			this.manager = widgetManager;
			// Setting Parent here already registers the widget as a child of its parent.
			this.Parent = parent;
			this.ThreadedLoading = true;
			if (this.Parent != null)
				this.contentName = this.Parent.ContentName;
		}
		
		~Widget2()
		{
			Parent = null;
		}
		
		protected virtual void DoInitialize()
		{
		}
		
		protected void TransitionFinished(Widget2Transition transition)
		{
			// Runs for the widget that owns the transition and, through the loop at the end, for
			// each descendant still in a transition state.
			if (transition.TransitionDirection < 0) {
				// out transition is finished
				this.oldVisible = true;
				this.state = Widget2State.Hidden;
				DoAfterOutTransition();
				DoDoneWidget();
				// Exit only happens after ExitWidget was called, and removeOnExit then decides
				// whether the widget also leaves the manager and unloads.
				if (this.exitFlag) {
					DoExitWidget();
					if (this.removeOnExit) {
						manager.RemoveWidget(this);
						this.UnLoadContent();
					}
				}
			} else if (transition.TransitionDirection > 0) {
				// in transition is finished
				this.state = Widget2State.Active;
				DoEnterWidget();
				DoAfterInTransition();
			}
			
			// Children put into a transition state by the Prepare methods are finished here with
			// the same transition object.
			foreach (Widget2 child in children)
				if (child.InTransition) {
					child.TransitionFinished(transition);
				}
		}
		
		protected virtual void DoLoadContent(ContentManager defaultContent)
		{
		}
		
		protected virtual void AfterLoadContent()
		{
		}
		
		protected virtual void DoUpdate(GameTime gameTime)
		{
		}
		
		protected virtual void DoDraw(SpriteBatch spriteBatch, Color color)
		{
		}
		
		protected virtual void DoPostRender(SpriteBatch spriteBatch, Color color)
		{
		}
		
		protected virtual void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
		}
		
		protected virtual void PositionChanged()
		{
			this.DoPositionChanged();
			// Descendants are notified because their Position is derived from this widget's.
			foreach (Widget2 w in children)
				w.PositionChanged();
		}
		
		protected virtual void DoPositionChanged()
		{
		}
		
		protected void PrepareInTransition(Widget2Transition transition)
		{
			// DoInitWidget runs before the state switches to TransitionOn, so a subclass can reset
			// itself for a fresh entry.
			this.DoInitWidget();
			this.state = Widget2State.TransitionOn;
			this.exitFlag = false; // even reenter widget, if exiting was pending
			this.removeOnExit = false; // do not exit if widget slides out, else widget would destroy its children, too
			
			foreach (Widget2 w in children)
				if (w.Visible || w.oldVisible) {
					w.PrepareInTransition(transition);
				}
		}
		
		protected virtual void ExecuteInTransition(Widget2Transition transition)
		{
			// Children are prepared before the transition is assigned and started.
			PrepareInTransition(transition);
			this.transition = transition;
			transition.StartTransition();
		}
		
		protected void PrepareOutTransition(Widget2Transition transition)
		{
			this.state = Widget2State.TransitionOff;
			// transition all visible children out
			foreach (Widget2 w in children)
				if (w.Visible) {
					w.PrepareOutTransition(transition);
				}
		}
		
		protected virtual void ExecuteOutTransition(Widget2Transition transition)
		{
			// An invisible widget gets no out transition, and nothing is finished here.
			if(this.Visible) {
				PrepareOutTransition(transition);
				this.transition = transition;
				transition.StartTransition();
			}
		}
		
		public void FadeInTransition(TimeSpan time)
		{
			// Fading in needs a Hidden widget that is not already in a transition.
			if (this.Visible || this.InTransition)
				return;
			Widget2Transition trans = new Widget2FadeTransition();
			trans.TransitionDirection = 1;
			trans.TransitionTime = time;
			ExecuteInTransition(trans);
		}
		
		public void FadeOutTransition(TimeSpan time)
		{
			// Fading out needs a visible widget that is not already in a transition.
			if (!this.Visible || this.InTransition)
				return;
			Widget2Transition trans = new Widget2FadeTransition();
			trans.TransitionDirection = -1;
			trans.TransitionTime = time;
			ExecuteOutTransition(trans);
		}
		
		public void SlideInTransition(Widget2 fromWidget, Widget2SlideDirection dir, TimeSpan time)
		{
			Widget2SlideTransition trans = new Widget2SlideTransition();
			trans.TransitionDirection = 1;
			trans.TransitionTime = time;
			trans.WidgetA = fromWidget;
			trans.WidgetB = this;
			ExecuteInTransition(trans);
		}
		
		public void SlideOutTransition(Widget2 toWidget, Widget2SlideDirection dir, TimeSpan time)
		{
			Widget2SlideTransition trans = new Widget2SlideTransition();
			trans.TransitionDirection = -1;
			trans.TransitionTime = time;
			trans.WidgetA = this;
			trans.WidgetB = toWidget;
			ExecuteOutTransition(trans);
		}
		
		protected internal virtual void DoAfterOutTransition()
		{
			if (AfterOutTransition != null)
				AfterOutTransition(this, EventArgs.Empty);
		}
		
		protected internal virtual void DoAfterInTransition()
		{
			if (AfterInTransition != null)
				AfterInTransition(this, EventArgs.Empty);
		}
		
		public void ExitWidget(bool remove)
		{
			// The flags are set before the transition because the not-visible branch finishes at
			// once and reads them.
			this.exitFlag = true;
			this.removeOnExit = remove;
			Widget2Transition trans = new Widget2FadeTransition();
			trans.TransitionDirection = -1;
			// A hidden widget completes the exit immediately, without waiting for Update.
			if (this.Visible)
				this.ExecuteOutTransition(trans);
			else
				this.TransitionFinished(trans);
		}
		
		public void ExitWidget(bool remove, Widget2Transition transition)
		{
			// The flags are set after starting; this call does not itself reach
			// TransitionFinished, so they are in place when it runs. A widget that is not visible
			// starts nothing here.
			this.ExecuteOutTransition(transition);
			this.exitFlag = true;
			this.removeOnExit = remove;
		}
		
		protected internal virtual void DoExitWidget()
		{
			if (this.OnExitWidget != null)
				this.OnExitWidget(this, EventArgs.Empty);
		}
		
		protected internal virtual void DoEnterWidget()
		{
		}
		
		protected internal virtual void DoInitWidget()
		{
		}
		
		protected internal virtual void DoDoneWidget()
		{
		}
		
		public void BeginManualLoading()
		{
			manualLoading++;
		}
		
		public void EndManualLoading()
		{
			// An unmatched End leaves the counter at zero.
			if (manualLoading > 0)
				manualLoading--;
		}
		
		public void ManualLoadContent(ContentManager content)
		{
			// Brackets LoadContent so CanLoadContent is true even when ManualLoading is set.
			BeginManualLoading();
			LoadContent(content);
			EndManualLoading();
		}
		
		public bool InTransition {
			// Descendants of a transitioning widget have no transition object of their own but are
			// still counted through their state.
			get { return this.transition != null || this.state == Widget2State.TransitionOff || this.state == Widget2State.TransitionOn; }
		}
		
		public bool IsActive {
			get { return this.state == Widget2State.Active; }
		}
		
		public bool Visible {
			// Every state except Hidden counts as visible, including both transition states. The
			// setter jumps straight to Active or Hidden with no transition.
			get { return this.state != Widget2State.Hidden; }
			set { this.state = (value ? Widget2State.Active : Widget2State.Hidden); }
		}
		
		public bool HasFocus {
			// True when this widget or any ancestor is the manager's focused widget.
			get { bool result = this.manager.FocusedWidget == this; if (this.parent != null) result |= this.parent.HasFocus; return result; }
		}
		
		public bool ThreadedLoading {
			get {
				// The root's setting applies to the whole tree, and a child's own value is ignored
				// while it has a parent.
				if(this.parent != null)
					return this.parent.ThreadedLoading;
				return this.threadLoading; 
			}
			set { this.threadLoading = value; }
		}
		
		public Color Color {
			get {
				if (this.transition != null)
					return this.transition.Color;
				if (this.parent != null && this.parent is Widget2)
					return this.parent.Color;
				return Color.White; 
			}
		}
		
		public bool NeedUpdate {
			get { return state != Widget2State.Hidden; }
		}
		
		public bool ExitFlag {
			get {
				return this.exitFlag;
			}
		}
		
		public string ContentName {
			get { return this.contentName; }
			set { this.contentName = value; }
		}
		
		public void RegisterChild(IWidget widget)
		{
			if (!this.children.Contains(widget))
				this.children.Add(widget);
		}
		
		public void UnregisterChild(IWidget widget)
		{
			this.children.Remove(widget);
		}
		
		public virtual void AddedToManager()
		{
		}
		
		public virtual void RemovedFromManager()
		{
		}
		
		public void LoadContent(ContentManager defaultContent)
		{
			if (CanLoadContent) {
				this.DoLoadContent(defaultContent);
				foreach (Widget2 w in this.children) {
					// Each child loads from the ContentManager named by its own ContentName, not
					// from the one passed in.
					ContentManager childContent = this.manager.ContentByName(w.ContentName);
					w.LoadContent(childContent);
				}
				// isLoaded is set only after all children have loaded, and AfterLoadContent runs
				// last.
				this.isLoaded = true;
				AfterLoadContent();
			}
		}
		
		public virtual void UnLoadContent()
		{
			// Only recurses into the children; isLoaded stays true.
			foreach (Widget2 w in this.children) {
				w.UnLoadContent();
			}
		}
		
		public virtual void Update(GameTime gameTime)
		{
			if (!this.isLoaded)
				return;
			
			if (this.transition != null) {
				this.transition.Update(gameTime);
			}
			// The transition is finished and cleared in the same frame it becomes inactive.
			if (this.transition != null && !this.transition.Active) {
				this.TransitionFinished(this.transition);
				this.transition = null;
			}
			this.DoUpdate(gameTime);
			// Children are copied first so the loop is not broken if updating one of them adds or
			// removes children here, since changing a List during foreach throws
			// InvalidOperationException.
			this.widgetsToUpdate.Clear();
			foreach (Widget2 w in this.children) {
				if (w.NeedUpdate)
					this.widgetsToUpdate.Add(w);
			}
			foreach (Widget2 w in this.widgetsToUpdate) {
				w.Update(gameTime);
			}
		}
		
		public virtual void Draw(SpriteBatch spriteBatch)
		{
			if (!this.isLoaded)
				return;
			
			// Draws this widget's own content first, then its visible children on top.
			DoDraw(spriteBatch, Color);
			
			foreach (Widget2 w in children)
				if (w.Visible) {
					w.Draw(spriteBatch);
				}
		}
		
		public virtual void PostRender(SpriteBatch spriteBatch)
		{
			if (!this.isLoaded)
				return;
			
			DoPostRender(spriteBatch, this.Color);
			
			foreach (Widget2 w in children) {
				if (w.Visible) {
					w.PostRender(spriteBatch);
				}
			}
		}
		
		public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// The whole subtree ignores input while this widget is in a transition.
			if (!this.isLoaded || this.InTransition)
				return;
			
			DoHandleInput(touchState, gestures);
			
			this.widgetsToUpdate.Clear();
			foreach (Widget2 w in children)
				if (w.IsActive && !w.InTransition && w.HasFocus) {
					this.widgetsToUpdate.Add(w);
				}
			foreach (Widget2 w in widgetsToUpdate) {
				w.HandleInput(touchState, gestures);
			}
		}

		public void KillFocus()
		{
			this.DoFocusLost();
		}

		internal virtual void DoFocusLost()
		{
		}

		public void SetFocus()
		{
			this.DoSetFocus();
		}

		internal virtual void DoSetFocus()
		{
		}
		
		public virtual void Initialize()
		{
			// Parents initialize before their children.
			this.DoInitialize();
			foreach (Widget2 w in this.children) {
				w.Initialize();
			}
		}
	}
}
