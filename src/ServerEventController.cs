using UnityEngine;
using System.Collections;

// gets the day's survey from the server and sends the survey results up
public class ServerEventController : MonoBehaviour {
	public ApplicationController applicationController;

	public void getPreferencesFromServer() {
		StartCoroutine(loadPreferences());
	}

	// no survey from the server skips both surveys, and the app still finishes starting
	IEnumerator loadPreferences() {
		WWW www = applicationController.clientServerAPI.getSurvey();
		yield return www;
		string[] lines = (www.text + "\n").Split('\n');
		int answers;
		if(www.error != null || !int.TryParse(lines[0], out answers)) {
			answers = -1;
		}
		applicationController.gameObject.SendMessage("loadSurveyAnswers", answers, SendMessageOptions.DontRequireReceiver);
		applicationController.gameObject.SendMessage("loadSurveyQuestion", lines[1], SendMessageOptions.DontRequireReceiver);
		applicationController.StartCoroutine(applicationController.finishStartingApplication());
	}

	void postWorkoutSurveyComplete(int result) {
		ApplicationController app = applicationController;
		app.clientServerAPI.sendResults(app.guid, app.getEmail(), app.version, app.preWorkoutSurveyResult, result);
	}
}
