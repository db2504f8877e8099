/*
 * Runs the game on the XNA Game loop, with a single GameScreen inside a WidgetManager. Initialize
 * sets up localization, the store with an Activity, the player's login and the manager.
 * LoadContent then builds the sprite batch, an offscreen target of the virtual size and the
 * screen. Update hands each frame to the manager. Draw has the manager render into the offscreen
 * target, which is then stretched over the window.
 */
using Android.App;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Vellalia.Core;
using Vellalia.Core.Localization;
using Vellalia.Core.Logic;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Store;
using Vellalia.GameScreens;

namespace Vellalia
{
	public class SlotmachineGame : Game
	{
		private GraphicsDeviceManager graphics;
		private SpriteBatch spriteBatch;
		private WidgetManager manager;
		private GameScreen gameScreen;

		/// <summary>
		/// The frame is drawn into this target of the virtual size and presented scaled.
		/// </summary>
		public RenderTarget2D _renderTarget;

		/// <summary>
		/// The Android activity the game runs in; on the desktop the stand-in of stubs/.
		/// </summary>
		public static Activity Activity { get; private set; }

		public WidgetManager Manager
		{
			get { return manager; }
		}

		public GameScreen GameScreen
		{
			get { return gameScreen; }
		}

		public SlotmachineGame()
		{
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = SpriteBatchExtension.VirtualWidth;
			graphics.PreferredBackBufferHeight = SpriteBatchExtension.VirtualHeight;
			graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
			Content.RootDirectory = "Content";
			IsMouseVisible = true;
			// Resizing is allowed because Draw reads the viewport every frame and scales the
			// virtual frame to fit it.
			Window.AllowUserResizing = true;
		}

		protected override void Initialize()
		{
			MultiLanguageSupport.Initialize();

			Activity = new Activity();
			StoreManager.Initialize(Activity);

			PlayerAccount.Instance.Login();

			manager = new WidgetManager(this);

			// base.Initialize calls LoadContent, which uses manager, so manager must be created
			// before this call.
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			_renderTarget = new RenderTarget2D(GraphicsDevice,
				SpriteBatchExtension.VirtualWidth,
				SpriteBatchExtension.VirtualHeight,
				false,
				GraphicsDevice.PresentationParameters.BackBufferFormat,
				DepthFormat.Depth24Stencil8,
				0,
				RenderTargetUsage.PreserveContents);

			gameScreen = new GameScreen(manager, null);
			manager.AddWidget(gameScreen);
			gameScreen.Initialize();
			gameScreen.LoadContent(manager.ContentByName("default"));
		}

		protected override void Update(GameTime gameTime)
		{
			manager.Update(gameTime);
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.SetRenderTarget(_renderTarget);
			manager.PostRender(spriteBatch);

			// Set again so that Draw renders into the virtual target, whatever target PostRender
			// leaves set.
			GraphicsDevice.SetRenderTarget(_renderTarget);
			GraphicsDevice.Clear(Color.Black);
			manager.Draw(spriteBatch);

			GraphicsDevice.SetRenderTarget(null);
			GraphicsDevice.Clear(Color.Black);
			// The whole frame is stretched to the viewport, so its aspect ratio follows the window
			// when the user resizes it.
			SpriteBatchExtension.Viewport = GraphicsDevice.Viewport.Bounds;
			// Opaque blending copies the frame as it is, and LinearClamp smooths the scaling.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, null, null);
			spriteBatch.Draw(_renderTarget, SpriteBatchExtension.Viewport, Color.White);
			spriteBatch.End();

			base.Draw(gameTime);
		}
	}
}
