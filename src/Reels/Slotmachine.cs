/*
 * Runs a five-reel, three-row slot machine widget as a state machine kept in slotState. Start
 * rolls the stop matrix from the PAR sheet and scores it on the pay lines before any reel moves.
 * Update then launches the reels, waits for all of them to stop, loads win animations on a
 * thread-pool thread and, after a timer, plays line and big-win animations until the win-lines
 * finished handler returns the machine to Ready. Volatile flags are the only link between Update
 * and that worker thread. Draw clips the reels to their window with a two-pass stencil mask. While
 * a reel win or feature start/end animation is active, PostRender draws the scene into an
 * offscreen target and Draw projects that texture through the active animation's matrix.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Vellalia.Core;
using Vellalia.Logic;
using Vellalia.Reels;
using Vellalia.Objects;
using Vellalia.Core.Widgets;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Interfaces;
using Vellalia.Core.Particles;
using Vellalia.Core.RNG;

namespace Vellalia.Reels
{
    /// <summary>
    /// Owns five SlotLine reels plus the win, particle and reel-transform animations, and drives
    /// them all from its own Update, Draw and PostRender overrides.
    /// </summary>
    public class Slotmachine : Widget
    {
        #region Fields
        /// <summary>
        /// Five reels created by InitLines and indexed left to right, 0 to 4; Draw relies on
        /// indices 0 and 4 to size the stencil mask rectangle.
        /// </summary>
        private List<SlotLine> slotLines;
        /// <summary>
        /// Filled in LoadContent with one texture per SlotSymbol value, so the list index matches
        /// the enum value cast to int.
        /// </summary>
        private List<Texture2D> slotSymbols = new List<Texture2D>();

        /// <summary>
        /// Result of the current spin, generated in Start before the reels move and passed to every
        /// reel's Spin call.
        /// </summary>
        private SlotMatrix stopValues;
        /// <summary>
        /// Snapshot of the previous reel result, taken before each non-feature spin and when
        /// Feature turns on; the feature-end rotate switch pushes it back onto the reels.
        /// </summary>
        private SlotMatrix oldStopValues;
        /// <summary>
        /// Only read by Restore, which hands this matrix to every reel.
        /// </summary>
        private SlotMatrix bonusStopValues;

        private PayLines payLines;
        private PARS parSheet = new PARS();
        /// <summary>
        /// Per-cell map of the current result, filled by payLines.ToSlotMap in Start; its
        /// dimensions are reels by rows.
        /// </summary>
        private int[,] animationMap;
        /// <summary>
        /// Moves Ready to Starting in Start, Starting to Spinning in StartSlotsSpinning, Spinning
        /// to Finished once reels stop and loading ends, Finished to Animation on a win, and back
        /// to Ready in DoOnWinLinesAnimationFinished.
        /// </summary>
        private SlotMachineState slotState;
        private WinLines winLines;
        /// <summary>
        /// Latched from payLines.WinAlert when finished_wait expires; while true, the Animation
        /// state also waits for the animation_wait timer before starting animations.
        /// </summary>
        private bool winalert;

        private AnimationPlayer aniPlayer;
        private SlotAnimations slotAnimations;
        private SlotAnimationsOverlay slotAnimationsOverlay;

        /// <summary>
        /// Keeps the Animation state from restarting the win animations on every frame; Start
        /// clears it for the next spin.
        /// </summary>
        private volatile bool animationStarted;
        private bool stopped;
        private bool feature;

        /// <summary>
        /// True from just before the work item is queued until the worker finishes; while set,
        /// Update skips the objects the worker is filling.
        /// </summary>
        private volatile bool animationLoading;
        /// <summary>
        /// Marks that LoadSlotAnimations has already run for this spin. It is set even when there
        /// is no win, so the Spinning branch can tell "loading finished" apart from "not yet
        /// requested".
        /// </summary>
        private volatile bool animationLoadingStarted;
        /// <summary>
        /// Set by the worker when loading completes; UnloadWinAnimations does nothing unless it is
        /// true.
        /// </summary>
        private volatile bool animationLoaded;
        private bool winLineAnimation;

        private Texture2D textureBlank;

        /// <summary>
        /// Extra frames to wait after every reel has stopped. Start sets it to 3, so the value
        /// counts 3, 2, 1 down over three Update calls and the fourth call starts loading.
        /// </summary>
        private int waitframes;

        /// <summary>
        /// Ensures the reel run music is stopped only once per spin, on the first frame in which
        /// every reel has stopped.
        /// </summary>
        private bool reelrunstopped;

        /// <summary>
        /// Set when per-cell win animations start; StopSlotAnimation uses it to skip its teardown
        /// when nothing is running.
        /// </summary>
        private bool animationEnabled;
        /// <summary>
        /// Cleared by Start and set only once the win animations have begun.
        /// </summary>
        private bool canstop;

        /// <summary>
        /// Known as soon as Start has scored the spin, before any reel stops.
        /// </summary>
        private int totalWin;
        /// <summary>
        /// Copied from the pay lines in Start; StartSlotsSpinning uses it to stagger reel speeds
        /// and choose which reels get an overrun.
        /// </summary>
        private int teaserCount;
        private bool bonusReels;

        private string reelrunAsset = "reelrun";

        /// <summary>
        /// The win text, win field and fireworks are drawn outside the offscreen capture, so a reel
        /// transform does not move them.
        /// </summary>
        private WinTextAnimation wintextAnimation;
        private WinFieldAnimation winfieldAnimation;
        private BasicEffect winLineEffect;
        private WinLineTranslateAnimation winlineAnimation;

        private CoinParticles coins;
        private GlowParticles glows;
        private ParticleFireWorks fireworks;

        /// <summary>
        /// Drives the big-win reel transform. Forward (1) starts it, and running it with -1 returns
        /// the reels and then ends post-render mode.
        /// </summary>
        private ReelWinAnimation aniReelWin = new ReelWinAnimation();
        private FeatureReelStartAnimation aniReelFeatureStart = new FeatureReelStartAnimation();
        private FeatureReelEndAnimation aniReelFeatureEnd = new FeatureReelEndAnimation();
        /// <summary>
        /// Both stencil states are built in LoadContent and released in UnLoadContent, so Draw
        /// needs content loaded.
        /// </summary>
        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;

        private FeatureDialogbox dlgBox;
        private Texture2D texture_reels;
        /// <summary>
        /// Offscreen target at the virtual resolution. It has a Depth24Stencil8 buffer because the
        /// stencil-masked reel pass also runs while this target is bound.
        /// </summary>
        private RenderTarget2D renderTarget;
        private BasicEffect basicEffect;
        /// <summary>
        /// Animation whose Matrix and Is3D steer DoPostRender. The finished handlers clear it only
        /// when they are the sender, so a newer animation that has taken over stays active.
        /// </summary>
        private IMatrixObject activeReelAnimation;
        /// <summary>
        /// True only while PostRender is calling Draw. It makes Draw render the plain scene into
        /// the target instead of projecting the target, and it skips the win overlays.
        /// </summary>
        private bool postRenderDraw;
        #endregion

        #region Auto Start
        /// <summary>
        /// Forwarded to winLines.AbortAnimation when a win animation is aborted.
        /// </summary>
        public bool AutoStart;
        #endregion

        #region Public Fields
        /// <summary>
        /// While true, Update replaces ShakingValue every frame; it is switched on by a win alert
        /// and off when the win animations start.
        /// </summary>
        public bool Shaking;
        /// <summary>
        /// Random offset per axis from CasinoRNG.GetNumberRange(-6, 6), refreshed each frame while
        /// shaking.
        /// </summary>
        public Vector2 ShakingValue;

        public bool TeaserActive;

        /// <summary>
        /// When true, the normal Draw call only projects the captured texture; the Start* reel
        /// animation methods set it and their finished handlers clear it.
        /// </summary>
        public bool PostRenderOnly;

        /// <summary>
        /// Static, so it is shared by every Slotmachine; Initialize resets it to zero.
        /// </summary>
        public static Vector2 Offset = new Vector2(0f, 0f);
        #endregion

        #region Properties
        /// <summary>
        /// Gets a list of textures for every slot symbols
        /// </summary>
        public List<Texture2D> Texture_SlotSymbols { get { return slotSymbols; } }
        /// <summary>
        /// Gets the slot lines of the slotmachine
        /// </summary>
        public List<SlotLine> SlotLines { get { return slotLines; } }
        /// <summary>
        /// Gets a reference to the pay lines object
        /// </summary>
        public PayLines PayLines { get { return payLines; } }
        /// <summary>
        /// Must be set before Start: Start reads the stake from Player.Logic and calls
        /// ActionUpdateFreispiele, and big-win animations read PunkteGewinn.
        /// </summary>
        public Player Player { get; set; }

        /// <summary>
        /// If stop animation was triggered
        /// </summary>
        public bool Stopped { get { return stopped; } }
        /// <summary>
        /// The current animation state
        /// </summary>
        public SlotMachineState SlotState { get { return slotState; } }

        /// <summary>
        /// Gets a reference to the slot animation object
        /// </summary>
        public SlotAnimations SlotAnimations { get { return slotAnimations; } }
        /// <summary>
        /// Gets a reference to the animation player object
        /// </summary>
        public AnimationPlayer AnimationPlayer { get { return aniPlayer; } }
        /// <summary>
        /// Gets the current top to bottom 2d matrix of every symbol at stop point
        /// </summary>
        public SlotMatrix StopValues { get { return stopValues; } }

        /// <summary>
        /// Get the PAR sheet ( temporary )
        /// </summary>
        public PARS PARSheet { get { return parSheet; } }
        /// <summary>
        /// If we are currently animating pay lines
        /// </summary>
        public bool WinlineAnimation { get { return winLineAnimation; } }

        /// <summary>
        /// Setting the current count again does nothing. A new count is stored on the pay lines,
        /// and the win lines are rebuilt from them and the reels, so winLines must exist before the
        /// first assignment.
        /// </summary>
        public int LineCount
        {
            get { return payLines.LineCount; }

            set
            {
                if (value != payLines.LineCount)
                {
                    payLines.LineCount = value;
                    winLines.UpdateWinLines(payLines, slotLines);
                }
            }
        }
        /// <summary>
        /// Gets and returns if the slot machine is able
        /// to stop its spinning state
        /// </summary>
        public bool CanStop { get { return canstop; } }

        public int TotalWin { get { return totalWin; } }
        public int ScatterCount { get { return payLines.ScatterCount; } }

        /// <summary>
        /// Decremented by one on each Start made in feature mode; the class puts no lower bound on
        /// it.
        /// </summary>
        public int FeatureCount { get; set; }
        /// <summary>
        /// Only a real change is acted on. Switching the feature on snapshots the current stop
        /// values into oldStopValues, so the feature-end rotation can put the base-game symbols
        /// back on the reels.
        /// </summary>
        public bool Feature
        {
            get { return feature; }

            set
            {
                if (feature != value)
                {
                    feature = value;
                    if (value)
                    {
                        stopValues.CopyTo(oldStopValues);
                    }
                }
            }
        }

        public CoinParticles Coins { get { return coins; } }
        public GlowParticles Glows { get { return glows; } }

        public int TeaserCount { get { return teaserCount; } }

        /// <summary>
        /// Gets the winline animations effect parameters
        /// </summary>
        public BasicEffect WinLineEffect
        {
            // Rebuilt on every read: the world matrix comes from the win-line translate animation,
            // the camera sits at z=480 looking at the origin, and the projection is a 45-degree
            // perspective at the viewport aspect with a half-pixel shift. The effect itself exists
            // only after LoadContent.
            get
            {
                Viewport virtualViewport = manager.GraphicsDevice.Viewport;

                Matrix projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
                                    Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                                    virtualViewport.AspectRatio, 1, 10000);

                winLineEffect.World = winlineAnimation.Matrix;
                winLineEffect.View = Matrix.CreateLookAt(new Vector3(0f, 0f, 480f),
                                                Vector3.Zero, Vector3.Up);
                winLineEffect.Projection = projection;

                return winLineEffect;
            }
        }

        /// <summary>
        /// Returns a reference to the wintextAnimation translate animation
        /// </summary>
        public WinLineTranslateAnimation TranslateAnimation { get { return winlineAnimation; } }

        /// <summary>
        /// Gets a reference to the feature dialog box
        /// </summary>
        public FeatureDialogbox DialogBox { get { return dlgBox; } }

        #endregion Properties

        #region Events
        public event EventHandler<WinLineEventArgs> OnLineWin;
        public event EventHandler OnFinished;
        public event EventHandler OnWin;
        public event EventHandler OnStartWinning;
        public event EventHandler AfterWin;
        public event EventHandler OnWinAlert;
        public event EventHandler OnStopAnimation;

        public event EventHandler AfterReelAnimationFeatureEnd;

        public event EventHandler AfterReelAnimationFeatureStart;
        public event EventHandler OnReelAnimationFeatureEndRotateSwitch;
        #endregion

        #region Constructor
        /// <summary>
        /// Order matters here: reels exist before SlotAnimations receives the list, pay lines exist
        /// before WinLines, and WinLines exists before LineCount is set to 10.
        /// </summary>
        public Slotmachine(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            slotLines = new List<SlotLine>();
            InitLines();

            stopValues = new SlotMatrix();
            oldStopValues = new SlotMatrix();
            bonusStopValues = new SlotMatrix();

            payLines = new PayLines();
            animationMap = new int[5, 3];

            aniPlayer = new AnimationPlayer(manager, this);
            aniPlayer.Visible = true;

            slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
            slotAnimations.Visible = true;

            slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
            slotAnimationsOverlay.Visible = true;

            winLines = new WinLines(manager, this, payLines, slotAnimations, this);
            winLines.Visible = false;
            // The win lines report each line shown, the end of the whole win sequence and the
            // start of each loop, which this class re-raises as OnLineWin, OnFinished and
            // AfterWin.
            winLines.OnWinLineAnimation += new EventHandler<WinLineEventArgs>(DoOnWinLineAnimation);
            winLines.OnAnimationFinished += new EventHandler(DoOnWinLinesAnimationFinished);
            winLines.OnAnimationStartLoop += new EventHandler(DoOnWinLinesAnimationLoopStart);

            coins = new CoinParticles(manager, this);
            coins.Visible = false;

            glows = new GlowParticles(manager, this);
            glows.Visible = false;

            wintextAnimation = new WinTextAnimation(manager, this);
            wintextAnimation.Visible = false;

            winfieldAnimation = new WinFieldAnimation(manager, this);
            winfieldAnimation.Visible = false;

            fireworks = new ParticleFireWorks(manager, this);

            LineCount = 10;

            winlineAnimation = new WinLineTranslateAnimation();

            dlgBox = new FeatureDialogbox(manager, this);
            dlgBox.Visible = false;

            // Reel win completion only matters when it ran backwards; see aniReelWin_OnFinished.
            aniReelWin.OnFinished += new EventHandler(aniReelWin_OnFinished);
            
            aniReelFeatureStart.OnRotateSwitch += aniReelFeatureStart_OnRotateSwitch;
            aniReelFeatureStart.OnFinished += aniReelFeatureStart_OnFinished;

            // The feature-end rotate switch has two handlers. The shared feature-start handler
            // takes its non-start branch and restores the saved symbols, then the next handler
            // raises OnReelAnimationFeatureEndRotateSwitch.
            aniReelFeatureEnd.OnRotateSwitch += aniReelFeatureStart_OnRotateSwitch;
            aniReelFeatureEnd.OnFinished += new EventHandler(aniReelFeatureEnd_OnFinished);
            aniReelFeatureEnd.OnRotate += new EventHandler(aniReelFeatureEnd_OnRotate);
            aniReelFeatureEnd.OnRotateSwitch += new EventHandler(aniReelFeatureEnd_OnRotateSwitch);
        }
        #endregion

        /// <summary>
        /// Initializing the Widget and SlotMachine.
        /// </summary>
        public override void Initialize()
        {
            // Sets up a 5-reel by 3-row PAR sheet and registers the three named timers; Update
            // restarts finished_wait and animation_wait with their own durations each spin.
            Offset = Vector2.Zero;

            PARSheet.Initialize(5, 3);
            manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
            manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
            manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));

            foreach (SlotLine slot in slotLines)
            {
                slot.Initialize();
            }

            base.Initialize();
        }

        /// <summary>
        /// Load textures and other stuff
        /// </summary>
        /// <param name="content">A reference to the global_assets loader</param>
        public override void LoadContent(ContentManager content)
        {
            // Clearing first means a repeated LoadContent does not append a second set of symbols.
            Texture_SlotSymbols.Clear();
			
            // Loads 11 symbols in SlotSymbol order so that index i holds the texture for
            // (SlotSymbol)i.
            for (int i = 0; i < 11; i++)
            {
                string symbolName = SlotInfo.SlotSymbolName((SlotSymbol)i);
                // load low texture only
                Texture_SlotSymbols.Add(
                    content.Load<Texture2D>("Moon/Symbols/Low/" + symbolName));
            }
			
            foreach (SlotLine slot in slotLines)
            {
                slot.LoadContent(content);
            }

            // The animation player loads its own assets; the win-specific ones come later through
            // ThreadLoadContent.
            aniPlayer.LoadAll();

            textureBlank = content.Load<Texture2D>("Moon/Textures/blank");

            winLineEffect = new BasicEffect(manager.GraphicsDevice);
            winLineEffect.TextureEnabled = true;
            winLineEffect.VertexColorEnabled = true;

            // The stencil states and a stencil-capable render target are both needed before the
            // first Draw.
            InitRenderStateObjects();
            renderTarget = new RenderTarget2D(
                 manager.GraphicsDevice,
                 SpriteBatchExtension.VirtualWidth,
                 SpriteBatchExtension.VirtualHeight,
                 false,
                 manager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                 DepthFormat.Depth24Stencil8);

            // This effect projects the captured render target in DoPostRender; winLineEffect above
            // serves the win-line animation separately.
            basicEffect = new BasicEffect(manager.GraphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            texture_reels = content.Load<Texture2D>("Moon/Backgrounds/reels");

            base.LoadContent(content);
        }

        /// <summary>
        /// Unload textures and other stuff
        /// </summary>
        public override void UnLoadContent()
        {
            // Releases in roughly the reverse of LoadContent. Effects, stencil states and the
            // render target are disposed; textures are only dropped, since the content manager
            // owns them.
            textureBlank = null;

            slotSymbols.Clear();
            foreach (SlotLine slot in slotLines)
            {
                slot.UnLoadContent();
            }

            slotAnimations.UnLoadContent();
            aniPlayer.UnLoadContent();

            winLineEffect.Dispose();
            winLineEffect = null;

            ReleaseRenderStateObjects();
            renderTarget.Dispose();
            renderTarget = null;

            basicEffect.Dispose();
            basicEffect = null;

            texture_reels = null;

            base.UnLoadContent();
        }
 
        /// <summary>
        /// Update all necessary logic
        /// </summary>
        /// <param name="gameTime">Reference to timestamp object</param>
        public override void Update(GameTime gameTime)
        {
            // update slotmachine dialogbox
            dlgBox.Update(gameTime);

            // While the worker thread is loading win content, animations that may be filled by it
            // are not updated.
            if (!animationLoading)
            {
                aniReelWin.Update(gameTime);
                aniReelFeatureStart.Update(gameTime);
                aniReelFeatureEnd.Update(gameTime);
                wintextAnimation.Update(gameTime);
                winfieldAnimation.Update(gameTime);
                fireworks.Update(gameTime);
            }

            // Fresh random offset each frame gives the shake effect during a win alert.
            if (Shaking)
            {
                ShakingValue = new Vector2(
                    CasinoRNG.GetNumberRange(-6, 6),
                    CasinoRNG.GetNumberRange(-6, 6));
            }

            // The translate animation and the reels update even during loading, so spinning and
            // the win-line transform keep moving.
            winlineAnimation.Update(gameTime);
            foreach (SlotLine slot in slotLines)
            {
                slot.Update(gameTime);
            }

            // The animation player and win lines are filled by ThreadLoadContent, so they wait
            // until loading ends.
            if (!animationLoading)
            {
                aniPlayer.Update(gameTime);
                winLines.Update(gameTime);
            }

            // Start only sets Starting; the reels are actually launched here on the following
            // Update.
            if (slotState == SlotMachineState.Starting)
            {
                StartSlotsSpinning();
            }

            if (slotState == SlotMachineState.Spinning)
            {
                // stop sounds, when animation loading and
                // game is in progress
                bool slotrunning = false;
                // The machine is treated as stopped only when every reel reports Stopped.
                foreach (SlotLine slot in slotLines)
                {
                    if (!slot.Stopped)
                    {
                        slotrunning = true;
                        break;
                    }
                }

                if (!slotrunning)
                {
                    if (!reelrunstopped)
                    {
                        StopReelRunSound(false);
                        reelrunstopped = true;
                    }

                    // First phase after all reels stop: count down waitframes, then request
                    // loading. The return skips the rest of Update, including base.Update, on
                    // these frames.
                    if (!animationLoadingStarted)
                    {
                        if (waitframes > 0)
                        {
                            waitframes--;
                        }
                        else
                        {
                            LoadSlotAnimations();
                        }
                        return;
                    }
                    else
                    {
                        // Loading is done, or never began because there was no win. For example, a
                        // win with three or more scatters waits 620 ms, any other win waits 420
                        // ms, and no win waits 320 ms before the result is acted on.
                        if (!animationLoading)
                        {
                            slotState = SlotMachineState.Finished;
                            animationLoadingStarted = false;
                            if (payLines.WinCount > 0)
                            {
                                if (payLines.ScatterCount > 2)
                                {
                                    manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(620));
                                }
                                else
                                {
                                    manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(420));
                                }
                            }
                            else
                            {
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                            }
                        }
                        else
                        {
                            // Still loading on the worker: stay in Spinning and skip the rest of
                            // Update.
                            return;
                        }
                    }
                }
            }

            if (slotState == SlotMachineState.Finished)
            {
                // After the finished_wait delay, a win moves to Animation and may trigger an
                // alert, while no win goes straight through the finished handler back to Ready.
                if (manager.Timer.CheckTimerState("finished_wait"))
                {
                    // check for win
                    if (payLines.WinCount != 0)
                    {
                        DoWin();

                        slotState = SlotMachineState.Animation;

                        // start win alert
                        winalert = payLines.WinAlert;
                        // A win alert shakes the reels, plays its sound and sets a 1500 ms
                        // animation_wait, which the Animation state checks before starting
                        // anything.
                        if (winalert)
                        {
                            Shaking = true;
                            manager.SoundManager.PlaySound("winalert", false);
                            manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(1500));
                            DoWinAlert();
                        }
                    }
                    else
                    {
                        DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
                    }
                }
            }
            if (slotState == SlotMachineState.Animation)
            {
                // Without an alert this runs on the same frame the state changed; with one it
                // waits for animation_wait.
                if (!winalert || manager.Timer.CheckTimerState("animation_wait"))
                {
                    if (!animationStarted)
                    {
                        Shaking = false;
            
                        StartSlotAnimationByMap();

                        // Big-win extras: particles, the forward reel win transform (which turns
                        // on post-render mode) and, unless WinType is -1, the win text, the
                        // counting win field and fireworks.
                        if (payLines.WinAlert)
                        {
                            coins.Start();
                            glows.Start();

                            StartReelWinAnimation(1);

                            if (payLines.WinType != -1)
                            {
                                wintextAnimation.Start(payLines.WinType);
                                winfieldAnimation.Start(
                                    Player.Logic.PunkteGewinn,
                                    payLines.CalcTotalWin(),
                                    TimeSpan.FromMilliseconds(
                                        WinLineHelper.WinAnimationDuration(PayLines)));
                                fireworks.StartWin();
                            }

                            manager.SoundManager.PlayMusic("bigwin",false);
                        }

                        // canstop becomes true only after the line animation is started, so a stop
                        // request is accepted once the win presentation is under way.
                        winLines.PlayAnimation(feature); 

                        animationStarted = true;

                        DoOnStartWinning();
                        canstop = true;
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Normal pass while a reel animation is active: only project the texture PostRender
            // captured this frame. activeReelAnimation must be non-null here.
            if (PostRenderOnly && !postRenderDraw)
            {
                DoPostRender(spriteBatch, activeReelAnimation.Matrix, activeReelAnimation.Is3D);
            }
            else
            {

                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // Reel background first, outside the stencil passes, so it is not clipped.
                    spriteBatch.Draw(texture_reels, new Vector2(42, 8), FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }

                // Mask pass: writes stencil value 1 over the reel window with a transparent blank
                // quad, so nothing visible is drawn.
                SpriteBatchExtension.Begin(
                     spriteBatch,
                     SpriteSortMode.Immediate,
                     BlendState.AlphaBlend,
                    null,
                    stencilMask,
                    null);
                try
                {
                    // Spans from the left edge of reel 0 to the right edge of reel 4, with a
                    // height of ReelInfo.ReelCount times ReelInfo.Height, starting at the top of
                    // row 0.
                    Rectangle rect = new Rectangle(
                        slotLines[0].SlotX,
                        slotLines[0].SlotY(0),
                        slotLines[4].SlotX + ReelInfo.Width - slotLines[0].SlotX,
                        ReelInfo.ReelCount * ReelInfo.Height);
                        spriteBatch.Draw(textureBlank, rect, Color.Transparent);
                }
                finally
                {
                    spriteBatch.End();
                }

                // Reel pass: only pixels whose stencil equals 1 are kept, so symbols scrolling
                // above or below the window are cut off.
                SpriteBatchExtension.Begin(
                    spriteBatch,
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    null,
                    stencilTexture,
                    null);
                try
                {
                    foreach (SlotLine slot in slotLines)
                    {
                        slot.Draw(spriteBatch);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }

                // Scatter and per-cell animations, win lines, reel run effects, the overlay and
                // the dialog follow in that order, each later one on top.
                slotAnimations.DrawScatter2d(spriteBatch, stencilTexture);
                slotAnimations.Draw(spriteBatch);

                if (winLines.Visible)
                {
                    winLines.Draw(spriteBatch);
                }

                foreach (SlotLine slot in slotLines)
                {
                    slot.DrawReelRun(spriteBatch);
                }

                slotAnimations.DrawOverlay(spriteBatch);

                if (dlgBox.Visible)
                {
                    dlgBox.Draw(spriteBatch);
                }

                // Stencil reset to 0 so the next mask pass, in this target or the back buffer,
                // starts from an empty mask.
                manager.GraphicsDevice.Clear(ClearOptions.Stencil,
                    Color.Transparent, 1.0f, 0);
            }

            // Skipped during capture so these overlays are drawn once, untransformed, in the
            // normal pass on top of the projected reels.
            if (!postRenderDraw)
            {
                wintextAnimation.Draw(spriteBatch);
                winfieldAnimation.Draw(spriteBatch);
                fireworks.Draw(spriteBatch);
            }

        }

        public void DrawOverlay(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Renders the full scene into the offscreen target before the frame's normal Draw. The
        /// finally block restores the game's own render target and clears the flag even if drawing
        /// throws.
        /// </summary>
        public override void PostRender(SpriteBatch spriteBatch)
        {
            if (PostRenderOnly)
            {
                manager.GraphicsDevice.SetRenderTarget(renderTarget);
                manager.GraphicsDevice.Clear(Color.Transparent);
                postRenderDraw = true;
                try
                {
                    Draw(spriteBatch);
                }
                finally
                {
                    postRenderDraw = false;
                    manager.GraphicsDevice.SetRenderTarget(((SlotmachineGame)(manager.Game))._renderTarget);
                }
            }
        }

        /// <summary>
        /// Draws the captured texture through basicEffect using the active animation's matrix. The
        /// sprite origin places texture point (640, 385) or (640, 384) at world origin, so the
        /// matrix rotates and scales around that point.
        /// </summary>
        protected void DoPostRender(SpriteBatch spriteBatch, Matrix matrix, bool is3D)
        {
            Viewport virtualViewport = manager.GraphicsDevice.Viewport;

            // The 3D case uses the same camera as WinLineEffect: eye at z=480 looking at the
            // origin, 45-degree field of view, near 1, far 10000.
            if (is3D)
            {
                Matrix projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
                                    Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                                    virtualViewport.AspectRatio, 1, 10000);

                basicEffect.World = matrix;
                basicEffect.View = Matrix.CreateLookAt(new Vector3(0f, 0f, 480f),
                                                Vector3.Zero, Vector3.Up);
                basicEffect.Projection = projection;
                basicEffect.Texture = renderTarget;

                SpriteBatchExtension.Begin(spriteBatch,
                                  SpriteSortMode.Deferred,
                                  null,
                                  SamplerState.LinearClamp,
                                  DepthStencilState.None,
                                  RasterizerState.CullNone,
                                  basicEffect);

                spriteBatch.Draw(renderTarget,
                                new Vector2(0, 0),
                                null,
                                Color,
                                0,
                                new Vector2(640, 385),
                                1f,
                                SpriteEffects.None,
                                0);
                spriteBatch.End();

            }
            else
            {
                // ortho projection
                Matrix projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
                  Matrix.CreateOrthographicOffCenter(0, virtualViewport.Width,
                  virtualViewport.Height, 0, -1000, 500);

                basicEffect.World = matrix;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = projection;
                basicEffect.Texture = renderTarget;

                SpriteBatchExtension.Begin(spriteBatch,
                                  SpriteSortMode.Deferred,
                                  null,
                                  null,
                                  DepthStencilState.None,
                                  RasterizerState.CullNone,
                                  basicEffect);

                spriteBatch.Draw(renderTarget,
                               Vector2.Zero,
                               null,
                               Color,
                               0,
                               new Vector2(640f, 384f),
                               1f,
                               SpriteEffects.None,
                               0);
                spriteBatch.End();
            } 
        }

        public override void HandleInput(
            TouchCollection touchState,
            List<GestureSample> gestures)
        {
            base.HandleInput(touchState, gestures);
        }

        /// <summary>
        /// Fades are passed to each reel before the widget's own fade, since the reels are drawn by
        /// this widget rather than as visible children.
        /// </summary>
        public override void FadeInTransition(TimeSpan time)
        {
            foreach (SlotLine slot in slotLines)
            {
                slot.FadeInTransition(time);
            }

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            foreach (SlotLine slot in slotLines)
            {
                slot.FadeOutTransition(time);
            }

            base.FadeOutTransition(time);
        }

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
        }

        /// <summary>
        /// Reels start at x=76, y=41 and step right by ReelInfo.Width + 4; for example, reel 2 sits
        /// at x = 76 + 2 * (ReelInfo.Width + 4). They stay invisible because Draw renders them
        /// itself.
        /// </summary>
        protected void InitLines()
        {
            int start_y = 41;
            int start_x = 76;
             
            for (int i = 0; i < 5; i++)
            {
                SlotLine sl = new SlotLine(manager, this, i);
                sl.Position = new Vector2(start_x, start_y);
                sl.Visible = false;
                sl.OnStop += new EventHandler(DoOnSlotStop);
                slotLines.Add(sl);
                start_x += ReelInfo.Width + 4;
            }
        }

        /// <summary>
        /// Only acts when win content was loaded. It stops line and cell animations and sends an
        /// active reel win transform backwards so the reels return, then unloads the shared
        /// winanimation content and forces a collection to reclaim it.
        /// </summary>
        protected void UnloadWinAnimations()
        {
            if (animationLoaded)
            {
                winLines.StopAnimation();

                StopSlotAnimation();

                if (activeReelAnimation == aniReelWin)
                {
                    StartReelWinAnimation(-1);
                }

                wintextAnimation.UnLoadContent();
                winfieldAnimation.UnLoadContent();

                fireworks.UnLoadContent();

                manager.ContentByName("winanimation").Unload();
                System.GC.Collect();
            }
        }

        #region Public Interface
        /// <summary>
        /// Start rolling
        /// </summary>
        public void Start()
        {
            // canstop is cleared even when the call is ignored because the machine is not Ready.
            canstop = false;

            if (slotState == SlotMachineState.Ready)
            {
                totalWin = 0;

                payLines.Einsatz = Player.Logic.Einsatz;
                waitframes = 3;

                // In feature mode the snapshot is kept as it was when the feature began, so the
                // base-game symbols survive all free spins.
                if (!feature)
                {
                    stopValues.CopyTo(oldStopValues);
                }

                // The outcome is fixed and scored here, before the reels spin; the spin animation
                // only plays toward this result.
                stopValues.Generate(PARSheet, feature);
                payLines.Einsatz = Player.Logic.Einsatz;

                payLines.CalculateWinning(stopValues);

                totalWin = payLines.CalcTotalWin();
                teaserCount = payLines.TeaserCount;

                // The last argument tells the pay lines whether the spin is in feature mode when
                // building the slot map.
                payLines.ToSlotMap(ref animationMap, feature);

                // Start Spinning
                slotState = SlotMachineState.Starting;
                animationStarted = false;
                stopped = false;
                reelrunstopped = false;

                // decrease free spin counter, when in  feature mode
                if (feature)
                {
                    FeatureCount -= 1;
                }

                Player.ActionUpdateFreispiele();
            }
        }

        /// <summary>
        /// Stop rolling
        /// </summary>
        public void Stop()
        {
            // Ignored unless the reels are spinning and no stop was requested yet, so repeated
            // presses play the stop sound only once.
            if (slotState == SlotMachineState.Spinning && !stopped)
            {
                // stop slotmachine
                foreach (SlotLine slot in slotLines)
                {
                    slot.Stop();
                }
                   
                stopped = true;

                StopReelRunSound(true);
                manager.SoundManager.PlaySound("reelstop", false);
                manager.SoundManager.StopMusic("teaserreelrun");
            }
        }

        /// <summary>
        /// Covers reels 0 to 3 only; every cell not showing Diamond has its light switched off,
        /// while reel 4 is left as it is.
        /// </summary>
        public void SwitchTeaserLights()
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (slotLines[i].Symbol(j) != SlotSymbol.Diamond)
                    {
                        slotLines[i].SwitchLight(j, false);
                    }
                }
            }
        }

        public void StartWinlineTranslate()
        {
            winlineAnimation.Stop();
            winlineAnimation.Start();
        }

        public void StopWinLineTranslate()
        {
            winlineAnimation.Stop();
        }

        /// <summary>
        /// A single win counts everywhere. Otherwise the current win line is mapped and the cell
        /// tested; checkmap's first index is the reel, so line must be 0 to 4 and slot 0 to 2.
        /// </summary>
        public bool IsCurrentWinline(int slot, int line)
        {
            if (payLines.WinCount == 1)
                return true;

            if (winLines != null && winLines.CurrentLine != null)
            {
                int[,] checkmap = new int[5, 3];
                winLines.CurrentLine.ToSlotMap(ref checkmap, true, false);

                if (checkmap[line, slot] != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// The value passed to Spin grows from reel to reel: +1 per reel, plus 7 or 9 on reels with
        /// two or more scatters or inside the teaser range, plus 3 on the reel whose index equals
        /// teaserCount. For example, teaserCount 3 with no reel having two scatters gives 1, 2, 12,
        /// 20, 24.
        /// </summary>
        protected void StartSlotsSpinning()
        {
            int current_speed = 1;

            // set default index
            int firstscatter = stopValues.FirstScatterIndex;
            
            for (int i = 0; i < SlotLines.Count; i++)
            {
                int scattercount = stopValues.ScatterCountToReel(i);

                // move slot nearby scatter symbols and
                // modify reelruns, when teasercount > 1
                if (teaserCount >= 2)
                    firstscatter = 2;

                // Overrun covers reels 2 up to teaserCount; with teaserCount 3 that is reels 2 and
                // 3.
                bool overrun = teaserCount >= 2 && (i > 1) && (!(i > teaserCount));
                       
                // spin with current speed
                SlotLines[i].Spin(stopValues, 
                    current_speed,
                    stopValues.ScatterCountToLine(i) >= 2 || overrun);

                // speed up spin speed for slower reel stops
                if (i < SlotLines.Count - 1)
                {
                    current_speed += 1;
                }

                // recalculate toggle reel run sound
                if (scattercount >= 2
                    || (teaserCount >= 2 && i > 0 && i < teaserCount ))
                {
                    // lower reel for increased symbol matchup possibility
                    if (teaserCount >= 2)
                    {
                        if (i == firstscatter)
                        {
                            current_speed += 7;
                        }
                        else
                        {
                            current_speed += 9;
                        }
                    }
                    else 
                    {
                        if (i == firstscatter)
                        {
                            current_speed += 7;
                        }
                        else
                        {
                            current_speed += 9;
                        }
                    }
                 }

                 if (teaserCount >= 2)
                 {
                   if ( i == teaserCount )
	                {
                          current_speed += 3;
                    }
                }
            }

            // State changes only after every reel has been launched, so the Spinning check in
            // Update never sees a reel that has not started yet.
            slotState = SlotMachineState.Spinning;

            PlaySoundReelRun();
        }
        #endregion

        #region Reel Run Sound
        /// <summary>
        /// Free spins in feature mode run without the looping reel run music.
        /// </summary>
        protected void PlaySoundReelRun()
        {
            if (!feature)
            {
                manager.SoundManager.PlayMusic(reelrunAsset, true);
            }
        }

        internal void StopReelRunSound(bool force)
        {
            manager.SoundManager.StopMusic(reelrunAsset);
        }
        #endregion

        #region Win animation routine
        /// <summary>
        /// Marks loading as requested even when there is nothing to load, which lets Update move on
        /// to Finished straight away for losing spins.
        /// </summary>
        public void LoadSlotAnimations()
        {
            animationLoadingStarted = true;

            if (payLines.WinCount > 0)
            {
                animationLoaded = false;
                animationLoading = true;
                manager.InGameLoading = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadContent));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The completion flags are written last, after every load
        /// call, so Update only resumes the animations once all content is in place.
        /// </summary>
        protected void ThreadLoadContent(object stateInfo)
        {
            aniPlayer.AddFromPayLines(payLines,this);
            aniPlayer.StartLoading();
            winLines.StartLoading();

            // Big-win content all comes from the winanimation content manager, which
            // UnloadWinAnimations later unloads as a whole.
            if (payLines.WinAlert)
            {
                coins.ManualLoadContent(manager.ContentByName("winanimation"));

                glows.ManualLoadContent(manager.ContentByName("winanimation"));

                wintextAnimation.StartLoading();
                winfieldAnimation.LoadContent(manager.ContentByName("winanimation"));

                fireworks.ManualLoadContent(manager.ContentByName("winanimation"));
            }

            animationLoaded = true;
            animationLoading = false;
            manager.InGameLoading = false;
        }

        /// <summary>
        /// Uses the non-feature map. Each non-zero cell animates its symbol, passing true when the
        /// cell's value is above 1, and flags that cell on its reel as animating; the first index
        /// is the reel, the second the row.
        /// </summary>
        public void StartSlotAnimationByMap()
        {
            // unmodified animation map
            int[,] tempmap = new int[5, 3];
            payLines.ToAnimationMap(ref tempmap, false);
        
            for (int i = tempmap.GetLowerBound(0); i <= tempmap.GetUpperBound(0); i++)
            {
                for (int j = tempmap.GetLowerBound(1); j <= tempmap.GetUpperBound(1); j++)
                {
                    if (tempmap[i, j] != 0)
                    {
                        slotAnimations.Animate(
                               i, j,
                               stopValues.GetValues(i, j),
                               false,
                               tempmap[i, j] > 1);

                        slotLines[i].SetAnimation(j, true);
                    }
                }
            }

            slotAnimations.Enabled = true;
            animationEnabled = true;
        }

        /// <summary>
        /// Lights every cell of the combined win map and darkens the rest, so each of the fifteen
        /// cells is set either way.
        /// </summary>
        public void SwitchLightByMap()
        {
            int[,] tempmap = new int[5, 3];
            payLines.ToAnimationMap(ref tempmap, feature);

            for (int i = tempmap.GetLowerBound(0); i <= tempmap.GetUpperBound(0); i++)
            {
                for (int j = tempmap.GetLowerBound(1); j <= tempmap.GetUpperBound(1); j++)
                {
                    slotLines[i].SwitchLight(j, tempmap[i, j] != 0);
                }
            }
        }

        /// <summary>
        /// Same as SwitchLightByMap but for a single pay line, so only that line's cells stay lit.
        /// </summary>
        public void SwitchLightByLine(PayLine line, bool feature)
        {
            int[,] tempmap = new int[5, 3];
            line.ToAnimationMap(ref tempmap, true, feature);

            for (int i = tempmap.GetLowerBound(0); i <= tempmap.GetUpperBound(0); i++)
            {
                for (int j = tempmap.GetLowerBound(1); j <= tempmap.GetUpperBound(1); j++)
                {
                    slotLines[i].SwitchLight(j, tempmap[i, j] != 0);
                }
            }
        }

        public void StopWinLineAnimation()
        {
            winLines.StopAnimation();
        }

        /// <summary>
        /// Animates pay line index 10 and then stops every cell animation except those on Diamond
        /// symbols.
        /// </summary>
        public void StartScatterAnimation()
        {
            slotAnimations.Animate(payLines[10], false);
            StopAnimationExceptScatter();
        }

        /// <summary>
        /// Cells showing Diamond keep their animation; all other cells on every reel are stopped.
        /// </summary>
        public void StopAnimationExceptScatter()
        {
            slotAnimations.StopExceptScatter();
            foreach (var slot in slotLines)
            {
                for (int sl = 0; sl < 3; sl++)
                {
                    if (slot.Symbol(sl) != SlotSymbol.Diamond)
                        slot.SetAnimation(sl, false);
                }
            }
        }

        /// <summary>
        /// Start winning animation
        /// </summary>
        public void StartWinning()
        {
            // Skips the finished_wait delay and the win alert path. The Animation state then
            // starts the line animation on the next Update if animationStarted is still false.
            if (payLines.WinCount != 0)
            {
                DoWin();

                StartSlotAnimationByMap();
                slotState = SlotMachineState.Animation;
            }
            else
            {
                DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Puts every cell back to not animating and lit, releases the animation player's and win
        /// lines' loaded animations, stops all win effects and raises OnStopAnimation; repeated
        /// calls do nothing until animations start again.
        /// </summary>
        public void StopSlotAnimation()
        {
            if (animationEnabled)
            {
                foreach (var slot in slotLines)
                {
                    for (int sl = 0; sl < 3; sl++)
                    {
                        slot.SetAnimation(sl, false);
                        slot.SwitchLight(sl, true);
                    }
                }

                slotAnimations.Enabled = false;
                slotAnimations.Reset();

                aniPlayer.UnloadAnimations();

                winLines.UnLoadContent();

                coins.Stop();
                glows.Stop();

                wintextAnimation.Stop();
                winfieldAnimation.Stop();

                fireworks.Stop();

                if (OnStopAnimation != null)
                {
                    OnStopAnimation.Invoke(this, EventArgs.Empty);
                }

                animationEnabled = false;
            }
        }

        public void SwitchLight(bool value)
        {
            foreach (var slot in slotLines)
            {
                for (int sl = 0; sl < 3; sl++)
                    slot.SwitchLight(sl, value);
            }
        }

        public void StopWinAnimation()
        {
            UnloadWinAnimations();
        }

        /// <summary>
        /// Line animations are aborted only outside Finished; the win field is aborted in every
        /// state.
        /// </summary>
        public void AbortWinAnimation()
        {
            if (slotState != SlotMachineState.Finished)
                winLines.AbortAnimation(AutoStart);

            winfieldAnimation.Abort();
        }

        /// <summary>
        /// Tests a 4x4 box whose top-left corner is one pixel up and left of the point; for (10,
        /// 10) the box covers 9 to 13 on both axes.
        /// </summary>
        protected bool IntersectWith(Vector2 position, Rectangle bounds)
        {
            return bounds.Intersects(new Rectangle((int)position.X-1, (int)position.Y-1, 4, 4));
        }
        #endregion

        #region Events

        protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
        {
            DoLineWin(args);
        }

        /// <summary>
        /// OnFinished is raised before the state becomes Ready, so handlers still see Finished or
        /// Animation. A feature win with three or more scatters fades the song back in, matching
        /// the fade-out in DoWin.
        /// </summary>
        protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
        {
            if (OnFinished != null)
            {
                OnFinished.Invoke(this, EventArgs.Empty);
            }

            slotState = SlotMachineState.Ready;

            if (feature && (payLines.ScatterCount > 2))
            {
                manager.SoundManager.FadeInSong(
                    TimeSpan.FromMilliseconds(300)
                );
            }
        }

        /// <summary>
        /// Raised each time the win lines start another loop of their animation, after the first
        /// full pass.
        /// </summary>
        protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
        {
            if (AfterWin != null)
            {
                AfterWin.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// In feature mode with three or more scatters the background song is faded out over 400 ms
        /// before OnWin is raised.
        /// </summary>
        protected void DoWin()
        {
            if (feature && (payLines.ScatterCount > 2))
            {
                manager.SoundManager.FadeOutSong(
                    false, false,
                    0.6f,
                    TimeSpan.FromMilliseconds(400)
                );
            }
           
            if(OnWin != null)
            {
                OnWin.Invoke(this, EventArgs.Empty);
            }
        }

        protected void DoOnStartWinning()
        {
            if (OnStartWinning != null)
            {
                OnStartWinning.Invoke(this, EventArgs.Empty);
            }
        }

        protected void DoOnSlotStop(object sender, EventArgs args)
        {
        }

        protected void DoLineWin(WinLineEventArgs args)
        {
            if (OnLineWin != null)
            {
                OnLineWin.Invoke(this, args);
            }
        }

        protected void DoWinAlert()
        {
            if (OnWinAlert != null)
            {
                OnWinAlert.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion
        /// <summary>
        /// Pushes bonusStopValues onto every reel.
        /// </summary>
        public void Restore()
        {
            foreach (var slot in slotLines)
            {
                slot.Restore(bonusStopValues);
            }
        }

        #region Render State Objects
        /// <summary>
        /// The mask state writes reference 1 wherever anything is drawn; the texture state keeps
        /// the buffer and passes only pixels whose stencil equals 1.
        /// </summary>
        protected void InitRenderStateObjects()
        {
            stencilMask = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Replace,
                ReferenceStencil = 1,
            };

            stencilTexture = new DepthStencilState()
            {
                StencilEnable = true,
                StencilPass = StencilOperation.Keep,
                StencilFunction = CompareFunction.Equal,
                ReferenceStencil = 1,
            };

        }
        /// <summary>
        /// Checks null and IsDisposed first, so calling it twice or before InitRenderStateObjects
        /// does no harm.
        /// </summary>
        protected void ReleaseRenderStateObjects()
        {
            if (stencilMask != null && !stencilMask.IsDisposed)
                stencilMask.Dispose();

            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
                stencilTexture.Dispose();
         
            stencilTexture = null;
        }
        #endregion

        #region Reel Animations
        /// <summary>
        /// Finishing forward keeps post-render mode, so the reels stay transformed during the win;
        /// only the backward run ends the capture and clears the active animation.
        /// </summary>
        void aniReelWin_OnFinished(object sender, EventArgs e)
        {
            if (aniReelWin.Direction != 1)
            {
                PostRenderOnly = false;

                if (activeReelAnimation == sender)
                    activeReelAnimation = null;
            }
        }

        /// <summary>
        /// Makes this the active reel animation and turns on post-render capture; a reel win
        /// animation that was active is simply superseded.
        /// </summary>
        public void StartReelFeatureStart(int dir)
        {
            aniReelFeatureStart.Start(dir);
            activeReelAnimation = aniReelFeatureStart;

            PostRenderOnly = true;
        }

        public void StartReelWinAnimation(int dir)
        {
            aniReelWin.Start(dir);
            activeReelAnimation = aniReelWin;

            PostRenderOnly = true;
        }

        /// <summary>
        /// Shared by feature start and feature end. Start reinitialises the reels for the bonus at
        /// the rotation midpoint; end hides the dialog, restores the saved base-game symbols and
        /// plays the rotate sound.
        /// </summary>
        void aniReelFeatureStart_OnRotateSwitch(object sender, EventArgs e)
        {
            if (sender == aniReelFeatureStart)
            {
                foreach (var slot in slotLines)
                {
                    slot.Initialize();
                }
                bonusReels = true;
            }
            else
            {
                dlgBox.Hide(true);

                foreach (var slot in slotLines)
                {
                    slot.Restore(oldStopValues);
                }
                manager.SoundManager.PlaySound("reelsrotate", false);
                bonusReels = false;
            }
        }

        /// <summary>
        /// Like the reel win, only the backward run ends capture and raises
        /// AfterReelAnimationFeatureStart.
        /// </summary>
        void aniReelFeatureStart_OnFinished(object sender, EventArgs e)
        {
            if (aniReelFeatureStart.Direction != 1)
            {
                PostRenderOnly = false;

                if (activeReelAnimation == sender)
                    activeReelAnimation = null;

                if (AfterReelAnimationFeatureStart != null)
                {
                    AfterReelAnimationFeatureStart.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void StartReelFeatureEnd()
        {
            aniReelFeatureEnd.Start();
            activeReelAnimation = aniReelFeatureEnd;

            PostRenderOnly = true;
        }

        /// <summary>
        /// Feature end completes in one direction, so any finish ends capture and raises
        /// AfterReelAnimationFeatureEnd.
        /// </summary>
        void aniReelFeatureEnd_OnFinished(object sender, EventArgs e)
        {
            PostRenderOnly = false;

            if (activeReelAnimation == sender)
                activeReelAnimation = null;

            if (AfterReelAnimationFeatureEnd != null)
            {
                AfterReelAnimationFeatureEnd.Invoke(this, EventArgs.Empty);
            }
        }

        void aniReelFeatureEnd_OnRotate(object sender, EventArgs e)
        {
        }

        void aniReelFeatureEnd_OnRotateSwitch(object sender, EventArgs e)
        {
            if (OnReelAnimationFeatureEndRotateSwitch != null)
            {
                OnReelAnimationFeatureEndRotateSwitch.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Feature
        /// <summary>
        /// Feature assets come from a caller-supplied content manager, separate from LoadContent,
        /// and ReleaseFeatureContent unloads them again.
        /// </summary>
        public void LoadFeatureContent(ContentManager content)
        {
            dlgBox.ManualLoadContent(content);

            foreach (var slot in slotLines)
            {
                slot.LoadFeatureContent(content);
            }
        }

        public void ReleaseFeatureContent()
        {
            dlgBox.UnLoadContent();
            foreach (var slot in slotLines)
            {
                slot.UnLoadFeatureContent();
            }
        }

        /// <summary>
        /// line is the reel index 0 to 4; slot is passed to that reel.
        /// </summary>
        public int ScatterIntersects(int line, int slot)
        {
            return slotLines[line].ScatterIntersects(slot);
        }

        /// <summary>
        /// With win true, the reel win transform is ignored, so only a feature start or end counts
        /// as busy.
        /// </summary>
        public bool ReelInAnimation(bool win)
        {
            if (win)
                return activeReelAnimation != null && activeReelAnimation != aniReelWin;

            return activeReelAnimation != null;
        }
        #endregion
    }
}
