/*
 * Tests the core helpers one at a time: named and simple timers, fades, particles, stored time
 * spans, text measuring, wrapping and aligned drawing, widget texture sharing and exits, the
 * random bounds, localisation and the transform from window to virtual screen. The drawing tests
 * run inside TestGame.Play. They measure the pixels a drawing covers through Drawn, which renders
 * off screen and then restores the previous targets. Culture, viewport and language state are
 * static, so the tests that change them restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Vellalia.Core.Localization;
using Vellalia.Core.Particles;
using Vellalia.Core.RNG;
using Vellalia.Core.Serialization;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Vellalia.Core.UI;
using Vellalia.Core.Widgets;
using Vellalia.UI;
using Vellalia.UI.Menu;
using Xunit;
using CheckBox = Vellalia.Core.UI2.CheckBox;
using TextHelper = Vellalia.Core.UI.TextHelper;
using TextHelper2 = Vellalia.Core.UI2.TextHelper;

namespace Slotmachine.Tests
{
	public class CoreTests
	{
		[Fact]
		public void TimersRunOnceExpireOnceAndCanBeSetOrStopped()
		{
			TimerController timers = new TimerController();
			timers.AddTimer("t", TimeSpan.FromMilliseconds(100));
			// A timer that was only added is not running and has no finished state to report.
			Assert.True(timers.CheckTimer("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.StartTimer("t");
			timers.Update(TestGame.Frame(60));
			// Starting a running timer does not restart it: 100 − 60 = 40 ms are left, not the new
			// 5 s.
			timers.StartTimer("t", TimeSpan.FromSeconds(5));
			Assert.False(timers.CheckTimer("t"));
			Assert.Equal(TimeSpan.FromMilliseconds(40), timers.TimerTimeLeft("t"));
			timers.Update(TestGame.Frame(60));
			// Reading the finished state clears it, so only the first check after expiry returns
			// true.
			Assert.True(timers.CheckTimerState("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.StartTimer("t");
			timers.StopTimer("t");
			timers.SetTimerState("t");
			// After StopTimer, SetTimerState does not make CheckTimerState report true; after
			// ResetTimerState, CheckTimer is true again.
			Assert.False(timers.CheckTimerState("t"));
			timers.ResetTimerState("t");
			Assert.True(timers.CheckTimer("t"));

			// a simple timer started again when it finishes runs again
			SimpleTimer timer = new SimpleTimer();
			timer.OnFinished += (s, e) => timer.Start(TimeSpan.FromMilliseconds(100));
			timer.Start(TimeSpan.FromMilliseconds(100));
			timer.Update(TestGame.Frame(100));
			// The OnFinished handler restarts the timer after the first 100 ms, so 50 ms later it
			// is running with no finished flag.
			timer.Update(TestGame.Frame(50));
			Assert.True(timer.Enabled);
			Assert.False(timer.Finished);
		}

		[Fact]
		public void FadesEndFullyInOrOutAlsoWithoutTime()
		{
			Widget2FadeTransition fade = new Widget2FadeTransition();
			fade.FadeIn(TimeSpan.Zero);
			// A zero-length fade ends fully in after one frame; a 150 ms frame ends a 100 ms fade
			// out at exactly 0.
			fade.Update(TestGame.Frame(16));
			Assert.False(fade.Active);
			Assert.Equal(1f, fade.TransitionPosition);
			fade.FadeOut(TimeSpan.FromMilliseconds(100));
			fade.Update(TestGame.Frame(150));
			Assert.False(fade.Active);
			Assert.Equal(0f, fade.TransitionPosition);
		}

		[Fact]
		public void ParticlesWaitTheirDelayAndKeepTheirSpeed()
		{
			ParticleGlowEffect glow = new ParticleGlowEffect();
			glow.Start(Vector2.Zero, null, 2);
			glow.Update(TestGame.Frame(1000));
			glow.Update(TestGame.Frame(1000));
			Assert.True(glow.Enabled);

			ParticleStar star = new ParticleStar();
			star.Speed = 6;
			star.Start();
			// One 16 ms frame takes the star's speed from 6 to 5.9, compared to three decimals.
			star.Update(TestGame.Frame(16));
			Assert.Equal(5.9f, star.Speed, 3);
		}

		[Fact]
		public void StoredTimeSpansFallBackToTheDefault()
		{
			PersistentContainer values = new PersistentContainer();
			// A missing key gives zero, and a stored value that does not parse gives the default.
			Assert.Equal(TimeSpan.Zero, values.AsTimeSpan("Wait"));
			Assert.Equal(TimeSpan.FromSeconds(30), values.AsTimeSpanDef("Wait", TimeSpan.FromSeconds(30)));
			values.AsString("Wait", "soon");
			Assert.Equal(TimeSpan.FromSeconds(30), values.AsTimeSpanDef("Wait", TimeSpan.FromSeconds(30)));
		}

		[Fact]
		public void TextsMeasureTheirLinesAndWrapAtTheirLength()
		{
			// Font gives glyphs 10 wide and 20 high. The widest line is 3 × 10 = 30 wide, and a
			// height of 50 matches two 20-high lines plus the 10 passed, counted once.
			Assert.Equal(new Vector2(30, 50), TextHelper.MeasureString(new[] { "a", "abc" }, 10, Font("abc")));

			// A line that fits keeps a trailing space; longer text splits into lines of at most 10
			// characters that join back into the text.
			Assert.Equal(new[] { "short " }, TextHelper2.textWrap("short", 10));
			string[] lines = TextHelper2.textWrap("aaaa bbbb cccc dddd eeee ffff", 10);
			Assert.All(lines, line => Assert.True(line.Length <= 10, line));
			Assert.Equal("aaaa bbbb cccc dddd eeee ffff", string.Concat(lines).Trim());
		}

		// the box of the pixels that a drawing covers
		static Rectangle Drawn(TestGame game, Action<SpriteBatch> draw)
		{
			GraphicsDevice device = game.GraphicsDevice;
			// Renders into a 640 × 384 target cleared to transparent, then binds the targets that
			// were bound before.
			using (RenderTarget2D target = new RenderTarget2D(device, 640, 384))
			using (SpriteBatch batch = new SpriteBatch(device))
			{
				RenderTargetBinding[] bound = device.GetRenderTargets();
				device.SetRenderTarget(target);
				device.Clear(Color.Transparent);
				batch.Begin();
				draw(batch);
				batch.End();
				device.SetRenderTargets(bound);
				Color[] pixels = new Color[640 * 384];
				target.GetData(pixels);
				// Index i is pixel x = i % 640, y = i / 640, so index 1285 is x 5, y 2. The box
				// ends one past the last covered pixel, and a drawing that covers nothing makes
				// Min throw.
				int[] drawn = Enumerable.Range(0, pixels.Length).Where(i => pixels[i].A > 0).ToArray();
				int left = drawn.Min(i => i % 640), top = drawn.Min(i => i / 640);
				return new Rectangle(left, top, drawn.Max(i => i % 640) + 1 - left, drawn.Max(i => i / 640) + 1 - top);
			}
		}

		[Fact]
		public void TextsDrawAtTheirAlignedPlaceAtAnyScale()
		{
			TestGame.Play(game =>
			{
				ContentManager content = game.Manager.ContentByName("default");
				SpriteFont font = content.Load<SpriteFont>("Menu/fontMenu");
				Vector2 p = new Vector2(400, 100);
				foreach (float scale in new[] { 1f, 2f })
				{
					// Right-aligned at x 400, the drawn right edge must lie between 388 and 400 at
					// both scales, and all four helpers must end at the same edge.
					int right = Drawn(game, b => TextHelper.DrawText(b, font, "WM", p, Vellalia.Core.UI.TextAlignment.taRight, scale, Color.White)).Right;
					Assert.InRange(right, 388, 400);
					Assert.Equal(right, Drawn(game, b => TextHelper.DrawLine(b, font, "WM", ref p, Vellalia.Core.UI.TextAlignment.taRight, scale, Color.White, 0)).Right);
					Assert.Equal(right, Drawn(game, b => TextHelper2.DrawText(b, font, "WM", p, Vellalia.Core.UI2.TextAlignment.taRight, scale, Color.White)).Right);
					Assert.Equal(right, Drawn(game, b => TextHelper2.DrawLine(b, font, "WM", ref p, Vellalia.Core.UI2.TextAlignment.taRight, scale, Color.White, 0)).Right);
				}

				// lines a font's line apart at the scale
				int one = Drawn(game, b => TextHelper2.DrawTextMultiline(b, font, new[] { "W" }, 0, p, Vellalia.Core.UI2.TextAlignment.taLeft, 2, Color.White)).Bottom;
				int two = Drawn(game, b => TextHelper2.DrawTextMultiline(b, font, new[] { "W", "W" }, 0, p, Vellalia.Core.UI2.TextAlignment.taLeft, 2, Color.White)).Bottom;
				// At scale 2, a second line adds twice the font's LineSpacing.
				Assert.Equal(font.LineSpacing * 2, two - one);

				// a score moved after its content loaded draws at its new place
				ScoreText score = new ScoreText(game.Manager, null, "FontWhite");
				score.Position = new Vector2(200, 100);
				score.LoadContent(content);
				score.Text = "123";
				int left = Drawn(game, score.DrawTo).Left;
				score.X = 300;
				// Moving X by 100 after LoadContent moves the drawn text by 100.
				Assert.Equal(left + 100, Drawn(game, score.DrawTo).Left);
			});
		}

		[Fact]
		public void WidgetsLeaveTheTexturesTheyShareAndTakeACaptionBeforeTheirContent()
		{
			TestGame.Play(game =>
			{
				ContentManager content = game.Manager.ContentByName("default");
				CheckButton check = new CheckButton(game.Manager, null, "Menu/chkBtnMenu");
				check.LoadContent(content);
				check.UnLoadContent();
				// The ContentManager hands out one cached texture per asset, so a widget that
				// unloads must not dispose it.
				Assert.False(content.Load<Texture2D>("Menu/chkBtnMenu").IsDisposed);
				ScoreText score = new ScoreText(game.Manager, null, "FontWhite");
				score.LoadContent(content);
				score.UnLoadContent();
				Assert.False(content.Load<Texture2D>("FontWhiteL").IsDisposed);

				MultiLanguageSupport.Initialize();
				CheckBox box = new CheckBox(game.Manager, null, "Menu/chkBtnMenu");
				// The caption is set before LoadContent; the test passes if setting it and the
				// position does not throw.
				box.Caption = "menu_on";
				box.TopLeft = new Vector2(10, 10);
			});
		}

		[Fact]
		public void WidgetsExitOnceAlsoWhenHiddenOrFading()
		{
			TestGame.Play(Exits);
		}

		static IEnumerable<Func<bool>> Exits(TestGame game)
		{
			yield return () => game.GameScreen.Idle;

			// a widget leaving without a fade leaves once
			int exits = 0;
			Notifier notifier = new Notifier(game.Manager, null);
			notifier.OnExitWidget += (s, e) => exits++;
			// Two updates after an exit with no time still raise OnExitWidget only once.
			notifier.ExitWidget(false, false, TimeSpan.Zero);
			notifier.Update(TestGame.Frame(16));
			notifier.Update(TestGame.Frame(16));
			Assert.Equal(1, exits);

			// a dialog leaves when hidden, and while it fades in
			MenuDialogSettings settings = game.GameScreen.settings;
			int dialogExits = 0;
			settings.OnExitWidget += (s, e) => dialogExits++;
			settings.ExitWidget(false);
			Assert.Equal(1, dialogExits);
			settings.BeginShow();
			// The second exit comes while the dialog is still fading in after BeginShow.
			yield return () => settings.InTransition;
			settings.ExitWidget(false);
			yield return () => dialogExits == 2;
		}

		[Fact]
		public void RandomNumbersStayBelowTheUpperBound()
		{
			int[] cards = Enumerable.Range(0, 2000).Select(i => CasinoRNG.GetNumber(0, 52)).ToArray();
			// 2000 draws reach both ends, and the upper bound is never drawn: 52 gives at most 51,
			// and 6 gives at most 5.
			Assert.Equal(0, cards.Min());
			Assert.Equal(51, cards.Max());
			int[] shakes = Enumerable.Range(0, 2000).Select(i => CasinoRNG.GetNumberRange(-6, 6)).ToArray();
			Assert.Equal(-6, shakes.Min());
			Assert.Equal(5, shakes.Max());
		}

		// a font of the characters, each 10 wide, lines 20 high
		static SpriteFont Font(string characters)
		{
			List<Rectangle> glyphs = characters.Select(c => new Rectangle(0, 0, 10, 20)).ToList();
			// A null texture is enough for measuring. Each kerning (0, 10, 0) gives a 10-wide
			// advance, and 20 is the line spacing.
			return new SpriteFont(null, glyphs, glyphs, characters.ToList(), 20, 0, characters.Select(c => new Vector3(0, 10, 0)).ToList(), null);
		}

		[Fact]
		public void TextsFollowTheCultureFallBackToEnglishAndKeepUnknownNames()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			MultiLanguageSupport.Initialize();
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal("Zurück", MultiLanguageSupport.GetLocalizedString("menu_back"));
				Assert.Equal("Moon/de/Textures/Feature/featuretext", MultiLanguageSupport.FormatLocalizedTexture("Moon", "Textures/Feature/featuretext"));

				CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
				// A culture without texts falls back to English, and an unknown name comes back
				// unchanged.
				Assert.Equal("en", MultiLanguageSupport.CurrentCultureName);
				Assert.Equal(new[] { "Thank you!", "The full version", "is unlocked." }, MultiLanguageSupport.GetLocalizedStringList("menu_purchase_complete"));
				Assert.Equal("Back", MultiLanguageSupport.GetLocalizedString("Back"));

				// a font without the separators: they become points, even the point itself
				string number = null;
				// Runs on a task with a 5 s limit, so a hang fails the test instead of blocking
				// it.
				Assert.True(Task.Run(() => number = MultiLanguageSupport.FormatNumber(1234567, Font("0123456789"), "N0")).Wait(5000));
				Assert.Equal("1.234.567", number);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void WindowPointsMapOntoTheVirtualScreen()
		{
			Rectangle viewport = SpriteBatchExtension.Viewport;
			try
			{
				SpriteBatchExtension.Viewport = new Rectangle(0, 0, 2560, 1536);
				// Points scale by 1280 over the viewport's width and 768 over its height: 1280 ×
				// 1280 / 2560 = 640, and 640 × 1280 / 640 = 1280.
				Assert.Equal(new Vector2(640, 384), new Vector2(1280, 768).Transform());
				SpriteBatchExtension.Viewport = new Rectangle(0, 0, 640, 384);
				Assert.Equal(new Vector2(1280, 768), SpriteBatchExtension.Transform(new Vector2(640, 384)));
			}
			finally
			{
				SpriteBatchExtension.Viewport = viewport;
			}
		}
	}
}
