/*
 * Each test drives the app through Host, which replays scripted events and returns a transcript of
 * what was shown, hidden, logged, opened or loaded; the test then asserts on substrings of that
 * transcript. Host.reset runs in the constructor, which xUnit calls once per test. The tests cover
 * when the promo appears, when a bad promo image is skipped, how a login carries over to later
 * launches, and the survey answers sent before and after a workout.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SignInTests {
	public SignInTests() { Host.reset(); }

	[Fact]
	public void promoShowsOnTheFirstRunTwoDaysLaterOrWithTwoFingers() {
		string first = Host.play("wait 3", "bootstrap didSelectSplash");
		Assert.Contains("hider hidden\nerrorText hidden", first);
		Assert.Contains("remoteMessaging shown\ntexture 64x48", first);
		// Searching only after "texture" checks that the promo is hidden after it was shown, not
		// before.
		Assert.Contains("remoteMessaging hidden", first.Substring(first.IndexOf("texture")));
		Assert.Contains("open http://Ez.com/h77d", first);
		// the next launch in another locale reads the saved date
		CultureInfo culture = CultureInfo.CurrentCulture;
		// ar-SA defaults to a non-Gregorian calendar, so the saved date must still be read
		// correctly under it.
		CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
		string later;
		try {
			later = Host.play("wait 3");
		}
		finally {
			// Restoring the culture in finally keeps other tests unaffected even if play throws.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Contains("hider hidden", later);
		Assert.DoesNotContain("remoteMessaging shown", later);
		Assert.Contains("remoteMessaging shown", Host.play("Input touchCount 2"));
		// Backdating the last run by two days makes the next launch due for the promo again.
		PlayerPrefs.SetString("last_run_date_yoga-weightloss", DateTime.UtcNow.AddDays(-2).ToString(CultureInfo.InvariantCulture));
		Assert.Contains("remoteMessaging shown", Host.play("wait 0"));
	}

	[Theory]
	[InlineData(null)]
	[InlineData("<html>moved</html>")]
	[InlineData("no image")]
	public void promoIsSkippedWhenTheImageIsMissingHtmlOrUndecodable(string body) {
		byte[] image = File.ReadAllBytes(Host.promo);
		// With null the image file is removed; otherwise it is replaced by text that won't decode
		// as an image.
		if(body == null) File.Delete(Host.promo);
		else File.WriteAllText(Host.promo, body);
		try {
			Assert.DoesNotContain("remoteMessaging shown", Host.play("wait 0"));
		}
		finally {
			// The original bytes are put back so later tests see the real image.
			File.WriteAllBytes(Host.promo, image);
		}
	}

	[Fact]
	public void aWrongPasswordStaysAndTheRightOneIsSavedForLaterLaunches() {
		string wrong = Host.play("wait 0", "loginPanel login ann@example.com nope");
		Assert.Contains("errorText shown", wrong);
		Assert.DoesNotContain("level 1", wrong);
		Assert.Contains("level 1 loaded", Host.play("wait 0", "loginPanel login ann@example.com yoga"));
		// A launch without logging in still loads level 1, so the correct password was saved.
		Assert.Contains("level 1 loaded", Host.play("wait 0"));
	}

	[Fact]
	public void theDaysSurveyIsAskedAndANegativeCountSkipsBoth() {
		Assert.Contains("surveyPanel shown\nlog: How hungry do you feel right now? (1-5)", Host.app("app beginButtonWasSelected"));
		// Loading -1 before beginning skips the panel, and -1 is still posted after the wait.
		string skipped = Host.app("app loadSurveyAnswers -1", "app beginButtonWasSelected", "wait 150");
		Assert.DoesNotContain("surveyPanel shown", skipped);
		Assert.Contains("notificationTarget postWorkoutSurveyComplete -1", skipped);
	}

	[Fact]
	public void theHostReceivesBothAnswers() {
		Host.app("app beginButtonWasSelected", "surveyPanel answerWasSelected 3", "app beginButtonWasSelected", "wait 150", "surveyPanel answerWasSelected 4");
		// The expected results line must carry the instance id that the run stored in prefs.
		string guid = PlayerPrefs.GetString("instanceid", "");
		Assert.True(Host.said("results guid=" + guid + " email=ann@example.com version=1.1 before=3 after=4"));
	}
}
