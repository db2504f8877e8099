using System;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Vellalia.Core.Localization;
using Vellalia.Core.RNG;
using Vellalia.Core.SpriteBatchExt;
using Vellalia.Core.Timer;
using Xunit;

namespace Slotmachine.Tests
{
	public class CoreTests
	{
		[Fact]
		public void TimersRunOnceExpireOnceAndCanBeSetOrStopped()
		{
			TimerController timers = new TimerController();
			timers.AddTimer("t", TimeSpan.FromMilliseconds(100));
			Assert.True(timers.CheckTimer("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.StartTimer("t");
			timers.Update(TestGame.Frame(60));
			timers.StartTimer("t", TimeSpan.FromSeconds(5));
			Assert.False(timers.CheckTimer("t"));
			Assert.Equal(TimeSpan.FromMilliseconds(40), timers.TimerTimeLeft("t"));
			timers.Update(TestGame.Frame(60));
			Assert.True(timers.CheckTimerState("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.StartTimer("t");
			timers.StopTimer("t");
			timers.SetTimerState("t");
			Assert.False(timers.CheckTimerState("t"));
			timers.ResetTimerState("t");
			Assert.True(timers.CheckTimer("t"));
		}

		[Fact]
		public void RandomNumbersStayBelowTheUpperBound()
		{
			int[] cards = Enumerable.Range(0, 2000).Select(i => CasinoRNG.GetNumber(0, 52)).ToArray();
			Assert.Equal(0, cards.Min());
			Assert.Equal(51, cards.Max());
			int[] shakes = Enumerable.Range(0, 2000).Select(i => CasinoRNG.GetNumberRange(-6, 6)).ToArray();
			Assert.Equal(-6, shakes.Min());
			Assert.Equal(5, shakes.Max());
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
				Assert.Equal("en", MultiLanguageSupport.CurrentCultureName);
				Assert.Equal(new[] { "Thank you!", "The full version", "is unlocked." }, MultiLanguageSupport.GetLocalizedStringList("menu_purchase_complete"));
				Assert.Equal("Back", MultiLanguageSupport.GetLocalizedString("Back"));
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
