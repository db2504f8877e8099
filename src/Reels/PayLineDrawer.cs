/*
 * Animates a slot machine's winning pay lines one at a time, then loops over them, while playing
 * the matching win sound and drawing the line markers. WinLines turns won PayLines into a draw
 * list of WinLine widgets. Its Update steps through that list on the shared "winline_duration"
 * timer, and the "winline_finished" timer or an abort ends the run and raises OnAnimationFinished.
 * Textures and sounds are loaded only for lines and cases that won, so LoadContent should follow a
 * new result and PlayAnimation should come after loading. WinSound is driven by its own named
 * timer, and WinLinePoints and WinLineInfo draw static side markers and an info panel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core;
using Vellalia.Core.Interfaces;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Vellalia.Core.Widgets;
using Vellalia.Logic;
using Vellalia.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Vellalia.Reels
{
	internal class LinePositions
	{
		/// <summary>
		/// Screen positions for line textures, indexed from 1 by line number through Position.
		/// </summary>
		private static Vector2[] lineCoords = new Vector2[]
		{
			new Vector2(60, 357),
			new Vector2(60, 180),
			new Vector2(60, 535),
			new Vector2(60, 132),
			new Vector2(60, 175),
			new Vector2(60, 156),
			new Vector2(60, 156),
			new Vector2(60, 208),
			new Vector2(60, 381),
			new Vector2(60, 204),
		};	

		public static Vector2 Position(int line)
        {
			return lineCoords[line - 1]; 
        }
	}

	/// <summary>
	/// Draws one pay line's texture and keeps a private 300 ms timer cycling while started.
	/// </summary>
	public class WinLine : Widget 
	{
		private PayLine line;
		private PayLines lines;
		private List<SlotLine> slotLines;
		private SimpleTimer timer = new SimpleTimer();
		private TimeSpan interval = TimeSpan.FromMilliseconds(300);
		private WinLines winlines;
		private bool started;
		private Texture2D texture;

		public PayLine PayLine
		{
			get { return line; }
		}

		public WinLine(IWidgetManager manager, IWidget parent, WinLines winlines, PayLine line, PayLines lines, List<SlotLine> slotLines) 
			: base(manager, parent)
		{
			this.slotLines = slotLines;
			this.line = line;
			this.lines = lines;
			this.winlines = winlines;
		}		

		public override void Update(GameTime gameTime)
		{
			if (started)
			{
				timer.Update(gameTime);
				// Restarts the timer as soon as it lapses, so it keeps cycling until Stop is
				// called.
				if (!timer.Enabled) timer.Start(interval);
			}
			base.Update(gameTime);
		}

		public void Start()
		{
			if (!started)
			{
				started = true;
				timer.Start(interval);
			}
		}

		public void Stop()
		{
			if (started)
			{
				started = false;
				timer.Stop();
			}
		}

		public override void LoadContent(ContentManager content)
		{
			// Scatter lines load no texture, so Draw skips them.
			if (!line.Scatter) texture = content.Load<Texture2D>("Moon/Textures/Lines/line" + line.Line);
		}

		public override void UnLoadContent()
		{
			texture = null;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (texture == null) return;
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, LinePositions.Position(line.Line), FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}

	/// <summary>
	/// Carries the line being shown to OnWinLineAnimation handlers, with the loop and finished
	/// flags as they stood when the event was raised.
	/// </summary>
	public class WinLineEventArgs: EventArgs
	{
		private PayLine payLine;
		private bool loop;
		private bool finished;

		public WinLineEventArgs(PayLine payLine, bool loop, bool finished)
		{
			this.payLine = payLine;
			this.loop = loop;
			this.finished = finished;
		}

		public PayLine Line
		{
			get { return payLine; }
		}

		public bool Loop
		{
			get { return loop; }
		}

		public bool Finished
		{
			get { return finished; }
		}
	}

	public class WinLines : Widget
	{
		private const string timerName = "winline_duration";
		private const string timerFinished = "winline_finished";
		
		/// <summary>
		/// One WinLine per pay line, in pay-line order, so items[i] belongs to payLines[i].
		/// </summary>
		private List<WinLine> items;
		/// <summary>
		/// Only the won entries of items, in the same order; lineIndex points into this list.
		/// </summary>
		private List<WinLine> drawList;

		private Slotmachine slotmachine;
		private List<PayLine> winLines;
		private PayLines payLines;
		private SlotAnimations slotAnimator;
		private bool active;
		private bool loop;
		private bool noLooping;
		private bool summary;
		private bool finished;
		private bool aborted;
		private bool abortFinished;

		internal Slotmachine slotMachine;
		private bool isLoading;

		private WinSound winSound;

		protected ITimerController Timers
		{
			get { return manager.Timer; }
		}

		public PayLine CurrentLine
        {
			get 
			{
				if (lineIndex >= 0) return winLines[lineIndex];
				return null;
			}
        }

		/// <summary>
		/// -1 means no line is currently shown, and CurrentLine then returns null.
		/// </summary>
		private int lineIndex = -1;

		/// <summary>
		/// Visibility saved by Show(false) and restored by Show(true), indexed like items.
		/// </summary>
		private bool[] saveValues = new bool[11];
		
		public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines, SlotAnimations slotAnimator, Slotmachine slotmachine)
			: base(manager, parent)
		{
			this.slotAnimator = slotAnimator;
			this.slotMachine = slotmachine;

			items = new List<WinLine>();
			drawList = new List<WinLine>();
			this.payLines = payLines;
			// The parent is cast and kept apart from the slotmachine argument, so the parent must
			// itself be a Slotmachine.
			this.slotmachine = (Slotmachine)parent;

			winSound = new WinSound(manager);
			
			Timers.AddTimer(timerName, TimeSpan.FromSeconds(1));
			Timers.AddTimer(timerFinished, TimeSpan.Zero);
			// Grace period before an abort is reported as finished.
			Timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));

			InitWinLines(payLines, slotmachine.SlotLines);

			ManualLoading = true;
		}

		public override void Update(GameTime gameTime)
		{
			// Skips everything while ThreadLoadingContent runs, so half-loaded content is never
			// used.
			if (isLoading)  
				return;

			winSound.Update(gameTime);

			if (active)
			{
				foreach (WinLine winLine in drawList) winLine.Update(gameTime);
				// Finishing is reported once, on the finished timer or after an abort. The
				// abort_wait check holds back both the report and the stepping below until that
				// timer allows it. After an abort, the finished timer state is set so it also
				// counts as elapsed.
				if (Timers.CheckTimerState(timerFinished) || aborted)
				{
				    if (!abortFinished)
                    { 
                        if (!Timers.CheckTimer("abort_wait")) return;                     
						if (aborted) Timers.SetTimerState(timerFinished);
						aborted = false;
                        abortFinished = true;
						DoAnimationFinished();
						return;                    
                    }                    
				}
				
				// Each elapse of the step timer advances one line. For three won lines, lineIndex
				// goes from -1 to 0, 1 and 2. The next step reaches 3, which wraps it to -1,
				// restarts drawList[0], switches to loop mode and raises OnAnimationStartLoop.
				if (Timers.CheckTimer(timerName))
				{
					if (loop && noLooping) return;

					// Stops the entry before the current index before moving on.
					if (lineIndex - 1 >= 0) 
						drawList[lineIndex - 1].Stop();

					lineIndex++;

					if (loop)
					{
						// In loop mode the index wraps to -1 instead of restarting the loop.
						if (lineIndex >= drawList.Count) lineIndex = -1;
					}

					if ( lineIndex >= drawList.Count )
					{
						lineIndex = -1;
						drawList[0].Start();
						loop = true;
						DoAnimationStartLoop();
					}
 
					if ( active  && (lineIndex >= 0) )
                    {
						// A single won line is not restarted or re-announced once looping begins.
						if ((drawList.Count > 1) || (!loop))
						{
							drawList[lineIndex].Start();
							UpdateAnimation(lineIndex);
						}
                    }
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
		{
			if (isLoading) return;
			if (!active) return;

			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Visible)
					items[i].Draw(spriteBatch);
			}

			base.Draw(spriteBatch);
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				for (int i = 0; i < payLines.Count; i++)
				{
					// Loads textures only for won lines, relying on items and payLines sharing
					// indexes.
					if (payLines[i].LineWon) items[i].LoadContent(content);
				}

				// Sound selection uses the same rules as PlayWinSound: a long animation (at least
				// 3000 ms), more than four symbols in a win, or more than two scatters.
				winSound.LoadContent(content, WinLineHelper.WinAnimationDuration(payLines) >= 3000f, 
					payLines.MaxWinCount > 4, payLines.ScatterCount > 2, slotmachine.Feature, slotmachine.PayLines.WinAlert);
			}
		}

		public override void UnLoadContent()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].UnLoadContent();
			}

			winSound.UnloadContent();

			base.UnLoadContent();
		}

		public void UpdateWinLines(PayLines payLines, List<SlotLine> slotLines) 
		{
			InitWinLines(payLines, slotLines);
		}

		protected void InitWinLines(PayLines payLines, List<SlotLine> slotLines)
		{
			// Rebuilds all entries hidden. Content of the old entries is not unloaded here.
			items.Clear();
			for (int i = 0; i < payLines.Count; i++)
			{
				WinLine winLine = new WinLine(manager, this, this, payLines[i], payLines, slotLines);
				winLine.Visible = false;
				items.Add(winLine);
			}
		}

		/// <summary>
		/// Ignored while a run is active. Otherwise it collects the won lines, resets every run
		/// flag and starts the sound and the finished timer.
		/// </summary>
		public void PlayAnimation(bool feature)
		{
			if (!active)
			{
				winLines = payLines.GetWinLines();

				drawList.Clear();
				for (int i = 0; i < payLines.Count; i++)
                {
					if (payLines[i].LineWon) drawList.Add(items[i]);
                }
				
				lineIndex = -1;
				active = true;
				loop = false;
				Visible = true;
				noLooping = false;
				summary = false;
				finished = false;
				aborted = false;
				abortFinished = false;

				PlayWinSound(feature);
			}
		}

		public void PlayWinSound(bool feature)
		{
			float animDuration = WinLineHelper.WinAnimationDuration(payLines);

			// The run ends 600 ms after the computed animation time. For 2500 ms the finished
			// timer is set to 3100 ms.
			Timers.StartTimer(timerFinished, TimeSpan.FromMilliseconds(animDuration + 600)); 
			payLines.CalcTotalWin();
			winSound.PlayWinSound(animDuration, animDuration >= 3000, payLines.MaxWinCount > 4, payLines.ScatterCount > 2, feature);
		}

		public void StopAnimation()
		{
			active = false;
			manager.Timer.StopTimer(timerName);

			// Entries already fading out are left visible so their transition can finish.
			for (int i = 0; i < drawList.Count; i++)
            {
				if (drawList[i].Visible && (drawList[i].State != WidgetState.TransitionOff))
					drawList[i].Visible = false;
            }

			drawList.Clear();
							
			winSound.StopWinSound();
			slotmachine.StopWinLineTranslate();

			// Drops the loaded textures and sounds, so LoadContent must run again before the next
			// PlayAnimation.
			UnLoadContent();

			lineIndex = -1;
		}

		public void AbortAnimation(bool autostart)
        {
			if (active)
			{
				winSound.StopWinSound();
				aborted = true;
				abortFinished = false;
				// Without autostart, abort_wait is not started here, and the finish report waits
				// on whatever state that timer already has.
				if (autostart)
					Timers.StartTimer("abort_wait");
			}
        }

		public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
		public event EventHandler OnAnimationFinished;
		public event EventHandler OnAnimationStartLoop;

		public void StartLoading()
		{
			ThreadLoadingContent();
		}

		/// <summary>
		/// Runs on the calling thread. isLoading makes Update and Draw return early until it is
		/// done.
		/// </summary>
		protected void ThreadLoadingContent()
        {
			isLoading = true;
			ContentManager content = manager.ContentByName("winanimation");
			ManualLoadContent(content);
			isLoading = false;
        }

		public void Show(bool value)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Hiding saves each entry's visibility first, so showing again restores only what
				// was visible before.
				if (!value)
				{
					saveValues[i] = items[i].Visible;
					items[i].Visible = false;
				}
				else if (saveValues[i] == true)
					items[i].Visible = true;
			}

			active = value;
		}

		/// <summary>
		/// Shows only drawList[index], announces its line and re-arms the step timer for 950 ms.
		/// winLines is read with the same index, so it must list the won lines in drawList order.
		/// </summary>
		protected void UpdateAnimation(int index)
        {
			for (int i = 0; i < drawList.Count; i++)
			{
				if ((i != lineIndex) && drawList[i].Visible)
					drawList[i].Visible = false;
			}

			WinLine winLine = drawList[index];			
			winLine.Visible = true;

			if ( (!aborted) && (!abortFinished) )
				DoOnWinLineAnimation(winLines[index]);

			// Every pass before the loop waits 950 ms per line, whether or not an abort is
			// pending.
			if (!loop)
			{
				if ( (!aborted) && (!abortFinished) )
				{
					if (lineIndex == drawList.Count - 1)
					{
						Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(950));
					}
					else
						Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(950));
				}
				else
					Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(950));
				
			}
			else
			{
				// On the first line shown in loop mode, summary is set and the index reset to -1
				// without re-arming the timer.
				if (!summary)
                {
					summary = true;
					lineIndex = -1;
                }
				else 
					Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(950));
			}

			// Scatter lines have no texture and start the machine's scatter animation.
			if (winLine.PayLine.Scatter) slotmachine.StartScatterAnimation();

            slotmachine.StartWinlineTranslate();
		}

		protected void DoOnWinLineAnimation(PayLine payLine)
		{
			if (OnWinLineAnimation != null) OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished));
		}

		protected void DoAnimationFinished()
        {
			finished = true;
			if (OnAnimationFinished != null) OnAnimationFinished(this, EventArgs.Empty);
        }

		protected void DoAnimationStartLoop()
        {
			if (OnAnimationStartLoop != null) OnAnimationStartLoop(this, EventArgs.Empty);
        }
	}

    public class WinLinePointsCanClickArgs : EventArgs
    {
        public bool CanClick;
        public int Lines;
    }

	/// <summary>
	/// Draws the ten line-number markers down both screen edges from one sprite sheet, greying out
	/// the disabled ones.
	/// </summary>
	public class WinLinePoints : Widget
	{
		private const int itemWidth = 26;
		private const int itemHeight = 24;

		private const int leftX = 12;
		private const int rightX = 1242;

		/// <summary>
		/// Chooses which sprite row is drawn at each vertical slot on the left; the right side uses
		/// a different order.
		/// </summary>
		private static int[] PosIndexMap = new int[] 
        {
            3, 5, 1, 9, 7, 0, 8, 2, 6, 4
        };

		private static int[] PosIndexMapRight = new int[] 
        {
            3, 6, 1, 9, 7, 0, 8, 2, 5, 4
        };		

		/// <summary>
		/// Vertical offsets from y=124 for the ten slots.
		/// </summary>
		private static int[] OffsetMap = new int[] 
        { 
            0, 24, 48, 72, 202, 226, 250, 403, 427, 451
        };

		private Texture2D texture;
		/// <summary>
		/// Indexed by sprite row, which is the line number minus 1.
		/// </summary>
		private bool[] disabled = new bool[10];
		public bool Enabled = true;
		
		public WinLinePoints(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		public override void LoadContent(ContentManager content)
		{			
			texture = content.Load<Texture2D>("Moon/Textures/winlinepoints");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;
			base.UnLoadContent();
		}

		public void SwitchState(bool value)
		{
			for (int i = 0; i < 10; i++)
			{
				disabled[i] = !value;
			}
		}

		protected void SwitchState(int line, bool value)
		{
			disabled[line - 1] = !value;
		}

		public void SwitchState(int line)
		{
			for (int i = 0; i < 10; i++)
			{
				disabled[i] = !(i == line - 1);
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				for (int i = 0; i < 10; i++)
				{
					// Each slot is looked up through the map before the disabled flag is read, so
					// the flag follows the line and not the slot.
					spriteBatch.Draw(texture, new Vector2(leftX, 124 + OffsetMap[i]), SrcRect(PosIndexMap[i], !disabled[PosIndexMap[i]]), FadeColor);
					spriteBatch.Draw(texture, new Vector2(rightX, 124 + OffsetMap[i]), SrcRect(PosIndexMapRight[i], !disabled[PosIndexMapRight[i]]), FadeColor);
				}
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		/// <summary>
		/// The sheet holds ten enabled rows of 24 px, followed by ten disabled rows. Row 3 is read
		/// from y=72 when enabled and from y=72+240=312 when disabled.
		/// </summary>
		protected Rectangle SrcRect(int index, bool enabled)
		{
			if (enabled)
				return new Rectangle(0, index * itemHeight, itemWidth, itemHeight);
			else
				return new Rectangle(0, index * itemHeight + (itemHeight * 10), itemWidth, itemHeight);
		}
	}

	public class WinLineInfo : Widget
	{
		private Texture2D texture;
		/// <summary>
		/// Volatile because the worker thread clears it while the game thread reads IsLoading.
		/// </summary>
		private static volatile bool isLoading;

		public static bool IsLoading
		{
			get { return WinLineInfo.isLoading; }
		}

		public WinLineInfo(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			ManualLoading = true;
			manager.CreateContent("winlineinfo", "Content");
		}		

		/// <summary>
		/// Loads on a thread-pool thread. manager.InGameLoading and IsLoading stay true until
		/// ThreadLoadContent completes.
		/// </summary>
		public void StartLoading()
		{
			manager.InGameLoading = true;
			isLoading = true;
			ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadContent));
		}

		protected void ThreadLoadContent(object stateInfo)
		{
			ManualLoadContent(manager.ContentByName("winlineinfo"));
			manager.InGameLoading = false;
			isLoading = false;
		}

		/// <summary>
		/// After the widget has faded out, its texture and the whole "winlineinfo" content manager
		/// are released and a collection is forced.
		/// </summary>
		protected override void DoAfterOutTransition()
		{			
			UnLoadContent();
			manager.ContentByName("winlineinfo").Unload();
			GC.Collect();
			base.DoAfterOutTransition();
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				texture = content.Load<Texture2D>("Moon/Textures/winlineInfo");
			}
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;
			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, new Vector2(59, 132), FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}

			base.Draw(spriteBatch);
		}

		protected override void DoInitWidget()
		{
			base.DoInitWidget();
		}
	}

	/// <summary>
	/// Plays a looping or one-shot win tune and stops it on its own timer 200 ms before the
	/// animation time ends.
	/// </summary>
	public class WinSound
	{
		private const string timerName = "tmr_winsound";
		private IWidgetManager manager;
		private bool enabled;
		private string assetName;
		private string stopAssetName;
		/// <summary>
		/// False for the scatter tune, which plays once and needs no stop sting.
		/// </summary>
		private bool needStop = true;

		public WinSound(IWidgetManager manager)
		{
			this.manager = manager;
			manager.Timer.AddTimer(timerName, TimeSpan.Zero);
		}

		/// <summary>
		/// Scatter wins take priority. Otherwise a long tune is chosen for big wins outside a
		/// feature. For duration 3000 the timer lapses after 2800 ms.
		/// </summary>
		public void PlayWinSound(double duration, bool big, bool fiveofakind, bool scatter, bool feature)
		{
			if (scatter)
			{
				assetName = "winscatter";
				manager.SoundManager.PlayMusic(assetName, false);
				manager.Timer.StartTimer(timerName, TimeSpan.FromMilliseconds(duration - 200));												
				needStop = false;				
			}
			else
			{
				if (big && !feature)
				{
					assetName = "winsoundlong";
					stopAssetName = "winsoundlongstop";
				}
				else
				{
					assetName = "winsoundshort";
					stopAssetName = "winsoundstop";
				}
				manager.Timer.StartTimer(timerName, TimeSpan.FromMilliseconds(duration - 200));				
				// Five-of-a-kind adds a one-shot intro before the looping tune, except in a
				// feature.
				if (fiveofakind && !scatter && !feature)
				{
					manager.SoundManager.PlayMusic("winsoundlongstart", false);
				}
				manager.SoundManager.PlayMusic(assetName, true);				
				needStop = true;				
			}
			
			enabled = true;
		}

		/// <summary>
		/// Only acts while a tune is playing, so repeated calls do nothing.
		/// </summary>
		public void StopWinSound()
		{
			if (enabled)
			{
				enabled = false;
				manager.Timer.StopTimer(timerName);
				if (needStop)
				{					
					manager.SoundManager.PlayMusic(stopAssetName, false);
				}
				manager.SoundManager.StopMusic(assetName);
			}
		}

		public void Update(GameTime gameTime)
		{
			if (!enabled) return;

			// When the timer lapses, looping tunes end with their stop sting. A scatter tune is
			// left to end by itself.
			if (manager.Timer.CheckTimerState(timerName))
			{
				if (needStop)
				{										
					manager.SoundManager.PlayMusic(stopAssetName, false);					
					manager.SoundManager.StopMusic(assetName);
				}
				enabled = false;
			}
		}

		/// <summary>
		/// Loads only the assets PlayWinSound will pick for these flags. The scatter case returns
		/// early, so no stop or wait music is loaded for it.
		/// </summary>
		public void LoadContent(ContentManager content, bool big, bool fiveofakind, bool scatter, bool feature, bool winalert)
		{
			if (scatter)
			{
				manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winscatter");
				return;
			}
			else
			{
				if (big && !feature)
				{
					manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winsoundlong");
					manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winsoundlongstart");
				}
				else
				{
					manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winsoundshort");
				}								
			}

			if (big && !feature)
			{
				manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winsoundlongstop");
			}
			else
			{
				manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/winsoundstop");
			}
				
			if (( !feature ) && (!scatter))
            {				
				manager.SoundManager.LoadMusic(content, "Core/Sounds/musicloopwait");				
            }
                        
			if (winalert)
            {
				manager.SoundManager.LoadSound(content, "Moon/Sounds/winalert");
				manager.SoundManager.LoadMusic(content, "Moon/Sounds/winsounds/bigwin");
            }			
		}

		/// <summary>
		/// Removes every name any case can load, whatever was actually loaded.
		/// </summary>
		public void UnloadContent()
		{
			manager.SoundManager.RemoveMusic("winsoundshort");
			manager.SoundManager.RemoveMusic("winsoundlong");
			manager.SoundManager.RemoveMusic("winsoundlongstart");
			manager.SoundManager.RemoveMusic("winsoundstop");
			manager.SoundManager.RemoveMusic("winsoundlongstop");
			manager.SoundManager.RemoveSound("winalert");
			manager.SoundManager.RemoveMusic("musicloopwait");
			manager.SoundManager.RemoveMusic("winscatter");			
			manager.SoundManager.RemoveMusic("bigwin");
		}
	}
}
