/*
 * Coordinates the app's workout, appearance and settings state and relays every change to
 * notificationTarget through BroadcastMessage; listeners may ignore a message because each call
 * uses DontRequireReceiver. Start assigns ids, the skin and the language, applies the stored sound
 * settings, creates the WorkoutProcessor and asks the server for setup data.
 * finishStartingApplication then builds the first workout from the last performed session and
 * broadcasts appIsReady. Settings handlers write to UserOptionsManager.sharedManager before
 * broadcasting, and several of them rebuild the active session. The askedFirst and askedSecond
 * flags make the pre-workout and post-workout surveys appear at most once each per run.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

// handles all of the business logic for the application
// also manages which resources are active
public class ApplicationController : MonoBehaviour
{
	const string app_name = "weightloss_yoga";

	// manages / instances our workouts
	public GameObject notificationTarget;

	// we have several colors that can be switched into any of our scenes
	public AppSkin[] skins;
	/// <summary>
	/// Index into skins used by Start, so it must be within the array.
	/// </summary>
	public int defaultSkinIndex;

	// same goes for languages
	public LanguagePack[] languages;
	/// <summary>
	/// Fallback when the stored language name matches no entry in languages.
	/// </summary>
	public int defaultLanguageIndex;
	LanguagePack activeLanguage_;
	

	// no real action with the skin manager (ie. one skin for now)
	AppSkin activeSkin_;
	
	// available sound packs
	public SoundPack[] soundPacks;
	/// <summary>
	/// Chosen by soundPackIndexFromName, which falls back to index 0, so soundPacks must not be
	/// empty.
	/// </summary>
	SoundPack activeSoundPack_;

	/// <summary>
	/// Shown on first launch by finishStartingApplication and destroyed by
	/// didCloseWarningPopupMessage.
	/// </summary>
	public GameObject warningPopupMessage;

	// strings for the panel the warning panel....
	public TextAsset strings;

	public GameObject surveyPanel;

	

	public ClientServerAPI clientServerAPI;

	public ServerEventController eventManager;

	
	// manages our workout sessions
	WorkoutProcessor workoutProcessor_;

	Workout activeWorkout_;
	GameObject activeScene_;
	

	/// <summary>
	/// Kept across launches in PlayerPrefs, while instance_app_id is regenerated on every Start.
	/// </summary>
	string guid_;

	// these variables are used to tell the email we are sending up what answers were given to the two daily surveys
	int preWorkoutSurveyResult_;
	int postWorkoutSurveyResult_;
	
	/// <summary>
	/// Set by loadSurveyAnswers and loadSurveyQuestion, and passed to the survey panel each time
	/// bringUpSurvey shows it.
	/// </summary>
	int answerNumber;
	string question;

	// requires the user sees the surveys for the workouts
	bool askedFirst = false;
	/// <summary>
	/// Reset in Start and set once the matching survey has been requested.
	/// </summary>
	bool askedSecond = false;

	/// <summary>
	/// Static, so the mode and the version are shared by every instance and are set before any
	/// scene loads.
	/// </summary>
	public static AppFeatureMode appFeatureMode_ = AppFeatureMode.full;
	public static string version_ = "1.1";
	
	public string instance_app_id="";



	public int preWorkoutSurveyResult {get{return preWorkoutSurveyResult_;}}
	public int postWorkoutSurveyResult {get{return postWorkoutSurveyResult_;}}
	
	

	void Awake() {
		
	
		// load the last selected language
		int langIndex = languageIndexFromName(UserOptionsManager.sharedManager.language);
		// A -1 index means the stored name was not found, so the default language is used instead.
		activeLanguage_ = languages[ langIndex != -1 ? langIndex : defaultLanguageIndex];

	}
	
	/// <summary>
	/// Follows the device only between the two landscape orientations; portrait, face-up and
	/// unknown readings leave the screen unchanged.
	/// </summary>
	void FixedUpdate() {

			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft) {
			  if(Screen.orientation != ScreenOrientation.LandscapeLeft) {
				 Screen.orientation = ScreenOrientation.LandscapeLeft;
			  }
		    }

		    if(Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
			  if(Screen.orientation != ScreenOrientation.LandscapeRight) {
				 Screen.orientation = ScreenOrientation.LandscapeRight;
			  }
		    }
	}
	
	void Update () {
		
		// On Android the back key arrives as Escape, so it quits the app.
		if (Input.GetKeyDown(KeyCode.Escape)) { 
			Application.Quit(); 
		} 
	}
	
	public AppFeatureMode appFeatureMode {get{return appFeatureMode_;}}

	public string version { get { return version_ ; } }
	public string guid {get{return guid_;}}

	// emits a message to our notification target to relay skin changes
	public AppSkin activeSkin {
		get {
			return activeSkin_;
		}
		set {
			activeSkin_ = value;
			// Every listener under notificationTarget receives the new skin, including on the
			// first assignment in Start.
			notificationTarget.BroadcastMessage("skinDidChange", activeSkin_,SendMessageOptions.DontRequireReceiver);
		}
	}


	/* provided soley to keep things organized. changing available skins is implemented
	in the skin manager, the applicationController will respond accordingly
	(in theory, this doesn't actually do anything...) */
	public AppSkin[] availableSkins {
		get {
			return skins;
		}
	}

	// do the same as with skins for LanguagePack
	public LanguagePack activeLanguage {
		get
		{
			return activeLanguage_;
		}
		set
		{
			activeLanguage_ = value;
		}
	}
	
	// this relays a message from the the workoutProcessor
	void workoutDidComplete(Workout workout) {
		// When both surveys have already been shown, the stored post-workout result is sent again
		// through surveyAfterDidFinish. Otherwise the post-workout survey is shown and askedSecond
		// is set.
		if(askedFirst && askedSecond) {
			Debug.Log("done asking");
			notificationTarget.BroadcastMessage("workoutDidComplete", workout ,SendMessageOptions.DontRequireReceiver);
			//workout end reset
			surveyAfterDidFinish(postWorkoutSurveyResult_);
		}
		else {
			bringUpSurvey(false);
			notificationTarget.BroadcastMessage("workoutDidComplete", workout ,SendMessageOptions.DontRequireReceiver);	
		}
		
		
	}
	
	public Workout activeWorkout {
		get {
			return activeWorkout_;
		}
		
		set {
			// Reads value.session before anything else, so the value must be non-null and have a
			// session.
			Debug.Log("aw:" + value.session.scratchName);
			// As grouped, the null check only covers the in-process case, and the paused case is
			// tested on its own. Either way, listeners get workoutDidStop before the processor is
			// ended and the workout replaced.
			if(activeWorkout_ != null && (workoutProcessor_.processingState == WorkoutProcessingState.inprocess) || workoutProcessor_.processingState == WorkoutProcessingState.paused )	{
				workoutDidStop(activeWorkout_);
				workoutProcessor_.end();
			}
			activeWorkout_ = value;
			// this multicast to appScene, appPreviewScene
			// prevents message being sent from 'improperly initialized' workout
			if(activeWorkout_.session.exercises.Count > 0) {
				// Only a session with at least one exercise announces workoutDidChange.
				notificationTarget.BroadcastMessage("workoutDidChange", activeWorkout_ ,SendMessageOptions.DontRequireReceiver);	
			}
		}
	}
	
	public WorkoutSession activeSession {
		get {
			// Reads through activeWorkout_, so a workout has to be assigned first.
			return activeWorkout_.session;
		}
		set {
			if(activeWorkout_ != null) {
				activeWorkout_.session = value;
			}
			// Assigns the workout to itself so that the activeWorkout setter runs its stop and
			// broadcast logic for the new session.
			activeWorkout = activeWorkout_;
		}
	}
	
	/// <summary>
	/// Applies the session, then yields one frame before the coroutine ends.
	/// </summary>
	public IEnumerator activateSession(WorkoutSession s) {
		activeSession = s;
		
		yield return 0;


	}
	
	void didCloseWarningPopupMessage() {
		Destroy(warningPopupMessage);
	}
	
	WorkoutOptions workoutOptionsFromUserOptions() {
		UserOptionsManager usO = UserOptionsManager.sharedManager;
		return new WorkoutOptions 
			{
				primaryVisualCue = usO.primaryVisualCue,
				audioTheme = usO.audioTheme
			}
		;
	}
	
	private string getAppUniqueId() {
		// The first run has no key, so the new GUID is returned and saved. Later runs read the
		// saved value.
		string uniqueId = PlayerPrefs.GetString("instanceid",System.Guid.NewGuid().ToString());
		PlayerPrefs.SetString("instanceid",uniqueId);
		
		return uniqueId;
		
	}

	public IEnumerator Start() {
		
		askedFirst = false;
		askedSecond = false;
		instance_app_id = System.Guid.NewGuid().ToString();
		
		guid_ = getAppUniqueId();
		
		// The setter broadcasts skinDidChange right away.
		activeSkin = skins[defaultSkinIndex];
		// Default language first; initApplicationSettings then replaces it with the stored
		// language if that name is found.
		activeLanguage = languages[defaultLanguageIndex];	
		initApplicationSettings();

		// create and initialize the processor
		workoutProcessor_ = gameObject.AddComponent("WorkoutProcessor") as WorkoutProcessor;
		workoutProcessor_.notificationTarget = notificationTarget;
		
		clientServerAPI.setUpInformation();
		eventManager.GetComponent<ServerEventController>().getPreferencesFromServer();
		
		
		yield return 0;
	}

	

	public IEnumerator finishStartingApplication() {
				
		// Waits a frame before building the workout from the last performed session and the
		// current user options.
		yield return 1;	
		
		WorkoutOptions options = workoutOptionsFromUserOptions( );
		WorkoutSession session = WorkoutSessionLibrary.sharedManager.getLastPerformedSession();
		activeWorkout = WorkoutManager.sharedManager.createWorkout(session,  options);	

		yield return 1; // let things settle for a moment...

		// Defaults to 1, so the popup appears on the first launch only and the flag is cleared at
		// once.
		if(PlayerPrefs.GetInt("first_time_run", 1) == 1)	{
			PlayerPrefs.SetInt("first_time_run", 0);
			
			warningPopupMessage.SetActiveRecursively(true);
		}
		
		notificationTarget.BroadcastMessage("appIsReady", null, SendMessageOptions.DontRequireReceiver);
		notificationTarget.BroadcastMessage("activateSetters", SendMessageOptions.DontRequireReceiver);
		yield return 0;
	}
	
	public void initApplicationSettings() {
		// broadcast some of our default values...
		
		UserOptionsManager uS = UserOptionsManager.sharedManager;
		 // An unknown music style falls back to pack 0.
		 activeSoundPack_ = soundPacks[soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle)];
		 int langIndex = languageIndexFromName(UserOptionsManager.sharedManager.language);
		 activeLanguage_ = languages[ langIndex != -1 ? langIndex : defaultLanguageIndex];

		// Sends the stored volumes and sound pack so listeners start with the saved settings.
		notificationTarget.BroadcastMessage("foregroundVolumeDidChange", uS.foregroundVolume, SendMessageOptions.DontRequireReceiver);
		notificationTarget.BroadcastMessage("backgroundVolumeDidChange", uS.backgroundVolume, SendMessageOptions.DontRequireReceiver);
		notificationTarget.BroadcastMessage("musicStyleDidChange", activeSoundPack_, SendMessageOptions.DontRequireReceiver);
	}
	
	public void workoutDidEnd(Workout workout) {
		// Relays activeWorkout_ and not the argument.
		notificationTarget.BroadcastMessage("workoutDidEnd", activeWorkout_, SendMessageOptions.DontRequireReceiver);
	}
	
	void workoutDidStop(Workout workout) {
		notificationTarget.BroadcastMessage("workoutDidStop", activeWorkout_, SendMessageOptions.DontRequireReceiver);	
		// Tells the survey panel the workout stopped, so the panel needs a surveyPanelResponder.
		surveyPanel.GetComponent<surveyPanelResponder>().workoutStopped();
	}
	
	// not currently implemented
	void loadCamerasFromString(string cameraSettingsString) {
		
	}
	
	// this is to start the manipulation of the 'cards'
	void didSelectCameraLeft() {
		notificationTarget.BroadcastMessage("cameraAngleWasDecremented" , null, SendMessageOptions.DontRequireReceiver);
	}
	
	void didSelectCameraRight() {
		notificationTarget.BroadcastMessage("cameraAngleWasIncremented", null, SendMessageOptions.DontRequireReceiver);
	}

	void didSelectCameraReset() {
		notificationTarget.BroadcastMessage("cameraAngleWasReset", null, SendMessageOptions.DontRequireReceiver);
	}
	
	
	void skipPrevButtonWasSelected() {
		// Skipping is handed to the processor, which needs Start to have run first.
		workoutProcessor_.skipPrevExercise();
	}
	
	void skipNextButtonWasSelected() {
		workoutProcessor_.skipNextExercise();
	}
	
	/// <summary>
	/// Returns the last matching index, or 0 when nothing matches; for example, with packs "calm"
	/// and "upbeat", the name "jazz" gives 0.
	/// </summary>
	int soundPackIndexFromName(string nm) {
		int ret = 0;
		for(int i = 0; i < soundPacks.Length; i++) {
			if( soundPacks[i].packName == nm)
			{
				ret = i;
			}
		}
		
		Debug.Log(ret);
		
		return ret; 
	}
	
	/// <summary>
	/// Returns the first matching index, or -1; the loop ends as soon as a match is found.
	/// </summary>
	int languageIndexFromName(string nm) {
		int ret = -1;
		for(int i = 0; ret == -1 && i < languages.Length; i++) {
			if(languages[i].languageName == nm)
			{
				ret = i;
			}
		}
		return ret;
	}
	
	public void languageDidChange(string lang) {
		int langIndex = languageIndexFromName(lang);
		//should not happen
		if(langIndex != -1) {
			activeLanguage = languages[langIndex];
			UserOptionsManager.sharedManager.language = lang;
			notificationTarget.BroadcastMessage("languageDidChange", activeLanguage_ , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void startWorkout() {
		if(activeWorkout != null) {
			workoutProcessor_.begin(activeWorkout, 0);
		}
	}
	
	// this is the start button!
	public void beginButtonWasSelected() {
		// First press: askedFirst is false, so only the pre-workout survey is shown and the flag
		// is set. A later press starts the workout.
		if(askedFirst) startWorkout();
		bringUpSurvey(true);
	}
	
	public void pauseButtonWasSelected() {
		if(activeWorkout != null && workoutProcessor_.processingState == WorkoutProcessingState.inprocess)	{
			workoutProcessor_.pause();
		}
	}
	
	public void resumeButtonWasSelected() {
		if(activeWorkout != null && workoutProcessor_.processingState == WorkoutProcessingState.paused )	{
			workoutProcessor_.resume();
		}
	}
	
	public void stopButtonWasSelected() {
		if(activeWorkout != null)	{
			workoutDidStop(activeWorkout);
			workoutProcessor_.end();
		}
	}
	
	public void bringUpSurvey(bool preSurvey) {
		// The panel opens only for a survey not yet requested, but the flag is set either way.
		if((preSurvey && !askedFirst) || (!preSurvey && !askedSecond)) {
			surveyPanel.SetActiveRecursively(true);
			surveyPanel.GetComponent<surveyPanelResponder>().setUpSurvey(answerNumber, question);
		}
		if(preSurvey) {
			askedFirst = true;
		}
		else {
			askedSecond = true;
		}
	}
	
	public void surveyAfterDidFinish(int result) {
		postWorkoutSurveyResult_ = result;
		notificationTarget.BroadcastMessage("postWorkoutSurveyComplete", result, SendMessageOptions.DontRequireReceiver);
		// Also set here, so a later completion reuses this result and does not ask again.
		askedSecond = true;
	}
	
	public void surveyBeforeDidFinish(int result) {
		// Stores the answer and broadcasts it; the workout is not started here.
		preWorkoutSurveyResult_ = result;
		notificationTarget.BroadcastMessage("preWorkoutSurveyComplete", result, SendMessageOptions.DontRequireReceiver);
	}
	
	public void foregroundVolumeDidChange(float level) {
		UserOptionsManager.sharedManager.foregroundVolume = level;
		notificationTarget.BroadcastMessage("foregroundVolumeDidChange", level, SendMessageOptions.DontRequireReceiver);
	}
				
	public void backgroundVolumeDidChange(float level)	{
		UserOptionsManager.sharedManager.backgroundVolume = level;
		notificationTarget.BroadcastMessage("backgroundVolumeDidChange", level, SendMessageOptions.DontRequireReceiver);
	}
				
	public void chimeAtEndOfWorkoutDidChange(bool shouldChime) {
		// Stored as an int, 1 or 0.
		UserOptionsManager.sharedManager.chimeAtEndOfWorkout = shouldChime ? 1 : 0;
		notificationTarget.BroadcastMessage("chimeAtEndOfWorkoutDidChange", shouldChime, SendMessageOptions.DontRequireReceiver);
	}

	public void chimeBetweenExerciseDidChange(bool shouldChime)	{
		UserOptionsManager.sharedManager.chimeBetweenExercise = shouldChime ? 1 : 0;
		notificationTarget.BroadcastMessage("chimeBetweenExerciseDidChange", shouldChime, SendMessageOptions.DontRequireReceiver);
	}
	
	
	public void voiceBetweenExerciseDidChange(bool cue) {
				UserOptionsManager.sharedManager.voiceOverEnabled = cue;
				notificationTarget.BroadcastMessage("voiceOverDidChange", cue, SendMessageOptions.DontRequireReceiver);
	}

	public void musicStyleDidChange(string style) {
	
		UserOptionsManager.sharedManager.musicStyle = style;
		// The style is saved first, and the pack is then looked up from the saved value.
		activeSoundPack_ = soundPacks[soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle)];
		Debug.Log(activeSoundPack_.packName);
		notificationTarget.BroadcastMessage("musicStyleDidChange", activeSoundPack_, SendMessageOptions.DontRequireReceiver);

	}
	
	public void poseModeDidChangeForExerciseAtIndex(WorkoutExercise ex, int index, int mode) {

		
		UserOptionsManager uS = UserOptionsManager.sharedManager;
		
		// The array is changed and assigned back through the property so its setter sees the new
		// mode; index must lie within the array.
		int[] ms = uS.exerciseModes;
		ms[index] = mode;
		uS.exerciseModes = ms;

		// Rebuilds the session from the current difficulty and modes; the activeSession setter
		// then stops any running workout and broadcasts workoutDidChange.
		activeSession =  WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode(UserOptionsManager.sharedManager.breathingDifficulty, uS.exerciseModes);
		
		// make sure calendar / other items are in sync
		notificationTarget.BroadcastMessage("posesDidChange", SendMessageOptions.DontRequireReceiver);
	}
	
	
	public void breathingDifficultyDidChange(int level) {
		
		UserOptionsManager uS = UserOptionsManager.sharedManager;

		uS.breathingDifficulty = level;
		// Same rebuild as for a pose mode change, using the new level.
		activeSession = WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode(level, uS.exerciseModes);
		
		
		notificationTarget.BroadcastMessage("breathingDifficultyDidChange", level, SendMessageOptions.DontRequireReceiver);
	}
	

	public void workoutLevelDidChange(int level) {
		
		// Only saved; nothing is broadcast and the session is not rebuilt.
		UserOptionsManager.sharedManager.workoutLevel = level;
	}
		
	public void workoutPattern_CourseDidChange(int pattern) {
		UserOptionsManager.sharedManager.workoutPattern_course = pattern;
	}
		
	public void workoutTiming_CourseDidChange(int timing) {
		UserOptionsManager.sharedManager.workoutTiming_course = timing;
	}

	public void workoutDuration_CourseDidChange(int duration) {
		UserOptionsManager.sharedManager.workoutDuration_course = duration;
	}
	
	public void anatomicalOpacityDidChange(float opacity) {
		UserOptionsManager.sharedManager.anatomicalOpacity = opacity;
	}
	
	public void poseInfoWillAppear(){
		notificationTarget.BroadcastMessage("poseInfoWillAppear", SendMessageOptions.DontRequireReceiver);
		// Opening pose info stops a running workout; with no active workout the stop does nothing.
		stopButtonWasSelected();
	}
	
	public void poseInfoDidAppear(string name){
		notificationTarget.BroadcastMessage("poseInfoDidAppear", name, SendMessageOptions.DontRequireReceiver);
		notificationTarget.BroadcastMessage("poseInfoWillShowPose", name, SendMessageOptions.DontRequireReceiver);
		
	}
	public void poseInfoWillDisappear()	{
		// Stops first so listeners see workoutDidStop before poseInfoWillDisappear.
		stopButtonWasSelected();
		notificationTarget.BroadcastMessage("poseInfoWillDisappear" , SendMessageOptions.DontRequireReceiver);
	}
	
	public void poseInfoDidDisappear(){
		notificationTarget.BroadcastMessage("poseInfoDidDisappear", SendMessageOptions.DontRequireReceiver);
	}
	
	public void detailDifficultyWasChange(int index) {
		notificationTarget.BroadcastMessage("detailDifficultyWasChanged", index, SendMessageOptions.DontRequireReceiver);
	}
	
	public void delayDidChange(int index) {
		UserOptionsManager uS = UserOptionsManager.sharedManager;
		
		uS.delay = index;
		
		notificationTarget.BroadcastMessage("delayDidChange", index , SendMessageOptions.DontRequireReceiver);
		
		// Listeners get delayDidChange before the session is rebuilt and workoutDidChange is sent.
		activeSession = WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode(UserOptionsManager.sharedManager.breathingDifficulty, uS.exerciseModes);
	}
	
	void loadSurveyAnswers(int num) {
		
		answerNumber = num;

		
		// A negative answer number turns off both surveys for this run and marks both results as
		// -1.
		if(answerNumber < 0) {
			askedFirst = true;
			askedSecond = true;
			preWorkoutSurveyResult_ = -1;
			postWorkoutSurveyResult_ = -1;
		}
	}
	
	void loadSurveyQuestion(string question_) {
		question = question_;
	}
	
	public string getEmail() {
		// Returns the username that clientServerAPI holds.
		return clientServerAPI.getUsername();
	}
}
