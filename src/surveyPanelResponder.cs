using UnityEngine;

// the survey panel: the first answer of the run is the one before the workout, the next after it
public class surveyPanelResponder : MonoBehaviour {
	public ApplicationController applicationController;

	bool answeredBefore_ = false;

	public void setUpSurvey(int answerNumber, string question) {
		Debug.Log(question + " (1-" + answerNumber + ")");
	}

	public void answerWasSelected(int answer) {
		gameObject.SetActive(false);
		if(answeredBefore_) {
			applicationController.surveyAfterDidFinish(answer);
		}
		else {
			answeredBefore_ = true;
			applicationController.surveyBeforeDidFinish(answer);
		}
	}

	public void workoutStopped() {
		gameObject.SetActive(false);
	}
}
