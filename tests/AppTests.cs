/*
 * Tests that drive the whole app through Host. Each launches the Player with a saved login, feeds
 * it UI lines, and checks the printed screen log, the ApplicationController left in the app scene,
 * and the saved settings. The constructor empties PlayerPrefs before each test. Scene, clock and
 * prefs are static, so these tests depend on Host turning off parallel runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AppTests {
	public AppTests() { Host.reset(); }

	/// <summary>
	/// Reads the scene the last run left behind, since the static scene outlives Player.run.
	/// </summary>
	static ApplicationController app {get{return GameObject.Find("app").GetComponent<ApplicationController>();}}

	[Fact]
	public void startBroadcastsTheSettingsAndWarnsOnTheFirstRunOnly() {
		string first = Host.app("app didCloseWarningPopupMessage");
		Assert.Contains("notificationTarget skinDidChange", first);
		Assert.Contains("notificationTarget foregroundVolumeDidChange 1", first);
		Assert.Contains("warningPopupMessage shown\nnotificationTarget appIsReady", first);
		Assert.Contains("warningPopupMessage destroyed", first);
		// The second launch keeps the prefs of the first, and the warning does not come back.
		Assert.DoesNotContain("warningPopupMessage shown", Host.app());
	}

	[Fact]
	public void aWorkoutRunsInGameTimeAndPausesSkipsAndStops() {
		// Poses last 20 seconds here (difficulty 0, delay 0). skipPrev restarts Mountain, and its
		// line plus "wait 19" give 21 seconds, so Chair begins about a second before the pause.
		// The 31 paused seconds pass without Chair ending, and skipNext then starts Warrior II.
		string s = Host.app("app beginButtonWasSelected", "surveyPanel answerWasSelected 3", "app beginButtonWasSelected", "app skipPrevButtonWasSelected", "wait 19",
			"app pauseButtonWasSelected", "wait 30", "app resumeButtonWasSelected", "app skipNextButtonWasSelected", "app stopButtonWasSelected");
		// Keeps only the log lines that are exactly a pose name.
		string[] poses = s.Split('\n').Where(l => l.StartsWith("log: ") && WorkoutSessionLibrary.sharedManager.poses.Contains(l.Substring(5))).ToArray();
		Assert.Equal(new[] { "log: Mountain", "log: Mountain", "log: Chair", "log: Warrior II" }, poses);
		Assert.Contains("notificationTarget preWorkoutSurveyComplete 3", s);
		Assert.Contains("notificationTarget workoutDidStop Workout\nsurveyPanel hidden\napp workoutDidEnd", s);
	}

	[Fact]
	public void settingsAreSavedAndRebuildTheSessionFromTheBreathingDifficulty() {
		Host.app("app foregroundVolumeDidChange 0.5", "app chimeAtEndOfWorkoutDidChange false", "app chimeBetweenExerciseDidChange false", "app voiceBetweenExerciseDidChange false",
			"app musicStyleDidChange upbeat", "app languageDidChange Spanish", "app poseModeDidChangeForExerciseAtIndex 1 0", "app breathingDifficultyDidChange 2",
			"app workoutLevelDidChange 3", "app workoutPattern_CourseDidChange 1", "app workoutTiming_CourseDidChange 2", "app workoutDuration_CourseDidChange 3",
			"app anatomicalOpacityDidChange 0.5", "app backgroundVolumeDidChange 0.25", "app delayDidChange 5");
		Assert.DoesNotContain(app.activeSession.exercises, e => e.name == "Chair");
		// Difficulty 2 and delay 5 give 20 + 10*2 + 5 = 45 seconds a pose; Chair, at index 1, had
		// mode 0.
		Assert.All(app.activeSession.exercises, e => Assert.Equal(20 + 10 * 2 + 5, e.length));
		string next = Host.app();
		Assert.Contains("notificationTarget foregroundVolumeDidChange 0.5\nnotificationTarget backgroundVolumeDidChange 0.25\nnotificationTarget musicStyleDidChange", next);
		Assert.Equal("Spanish", app.activeLanguage.languageName);
		UserOptionsManager o = UserOptionsManager.sharedManager;
		// Boxed elements are compared with Equals, so 0.5f must be a float and the int settings
		// must be ints.
		Assert.Equal(new object[] { "upbeat", 0, 0, false, 3, 1, 2, 3, 0.5f, 5 }, new object[] { o.musicStyle, o.chimeAtEndOfWorkout, o.chimeBetweenExercise, o.voiceOverEnabled,
			o.workoutLevel, o.workoutPattern_course, o.workoutTiming_course, o.workoutDuration_course, o.anatomicalOpacity, o.delay });
	}

	[Fact]
	public void anUnknownLanguageIsIgnoredOrFallsBackToTheDefaultAndAnUnknownMusicStyleToTheFirstPack() {
		string s = Host.app("app languageDidChange Klingon", "app musicStyleDidChange polka");
		Assert.DoesNotContain("notificationTarget languageDidChange", s);
		Assert.Equal("English", UserOptionsManager.sharedManager.language);
		Assert.Contains("log: calm", s);
		// Written straight to the prefs, past the change handler, to check that startup falls
		// back.
		PlayerPrefs.SetString("language", "Klingon");
		s = Host.app();
		Assert.Contains("notificationTarget appIsReady", s);
		Assert.DoesNotContain("Exception", s);
		Assert.Equal("English", app.activeLanguage.languageName);
	}

	[Fact]
	public void relaysReachTheNotificationTarget() {
		string s = Host.app("app didSelectCameraLeft", "app didSelectCameraRight", "app didSelectCameraReset", "app poseInfoWillAppear", "app poseInfoDidAppear Cobra",
			"app poseInfoWillDisappear", "app poseInfoDidDisappear", "app detailDifficultyWasChange 2");
		foreach(string relay in new[] { "cameraAngleWasDecremented", "cameraAngleWasIncremented", "cameraAngleWasReset", "poseInfoWillAppear\nnotificationTarget workoutDidStop",
			"poseInfoDidAppear Cobra\nnotificationTarget poseInfoWillShowPose Cobra", "poseInfoWillDisappear", "poseInfoDidDisappear", "detailDifficultyWasChanged 2" }) {
			Assert.Contains("notificationTarget " + relay, s);
		}
		// Only the last mode is on, so just Bridge, at index 6, is kept.
		app.StartCoroutine(app.activateSession(WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode(0, new[] { 0, 0, 0, 0, 0, 0, 1 })));
		Assert.Equal("Bridge", app.activeSession.exercises.Single().name);
		Assert.Equal("ann@example.com", app.getEmail());
	}

	[Fact]
	public void landscapeIsFollowedAndEscapeQuits() {
		// Escape sets quitting, so the camera line is never read, which the last assertion checks.
		string s = Host.app("Input deviceOrientation LandscapeRight", "Input key Escape", "app didSelectCameraLeft");
		Assert.Contains("screen orientation LandscapeRight", s);
		Assert.DoesNotContain("cameraAngleWasDecremented", s);
	}
}
