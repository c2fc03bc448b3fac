/*
 * Runs the exercises of a workout in order on game time. begin marks it inprocess and starts the
 * given index, and each Update subtracts Time.deltaTime from the current exercise's time, starting
 * the next exercise at zero. Passing the last index stops it with workoutDidComplete, and end
 * stops it with workoutDidEnd; both go to this object's own components. Pause, resume and the
 * skips share the state and index, and progress is broadcast to notificationTarget and its
 * children.
 */
using UnityEngine;
using System;

// runs a workout: each exercise lasts its length in game time
public class WorkoutProcessor : MonoBehaviour {
	public GameObject notificationTarget;

	Workout workout_;
	int exerciseIndex_;
	float timeLeft_;
	WorkoutProcessingState processingState_ = WorkoutProcessingState.stopped;

	public WorkoutProcessingState processingState {get{return processingState_;}}

	public void begin(Workout workout, int index) {
		workout_ = workout;
		processingState_ = WorkoutProcessingState.inprocess;
		notificationTarget.BroadcastMessage("workoutDidBegin", workout_, SendMessageOptions.DontRequireReceiver);
		beginExercise(index);
	}

	// past the last exercise the workout is complete
	void beginExercise(int index) {
		if(index >= workout_.session.exercises.Count) {
			processingState_ = WorkoutProcessingState.stopped;
			gameObject.SendMessage("workoutDidComplete", workout_, SendMessageOptions.DontRequireReceiver);
			return;
		}
		exerciseIndex_ = index;
		WorkoutExercise exercise = workout_.session.exercises[index];
		timeLeft_ = exercise.length;
		Debug.Log(exercise.name);
		notificationTarget.BroadcastMessage("exerciseDidBegin", exercise, SendMessageOptions.DontRequireReceiver);
	}

	void Update() {
		if(processingState_ == WorkoutProcessingState.inprocess) {
			// A 20-second exercise at 1/60 s a frame ends after about 1200 frames; any time
			// overshot past zero is dropped.
			timeLeft_ -= Time.deltaTime;
			if(timeLeft_ <= 0) beginExercise(exerciseIndex_ + 1);
		}
	}

	public void pause() {
		processingState_ = WorkoutProcessingState.paused;
		notificationTarget.BroadcastMessage("workoutDidPause", workout_, SendMessageOptions.DontRequireReceiver);
	}

	public void resume() {
		processingState_ = WorkoutProcessingState.inprocess;
		notificationTarget.BroadcastMessage("workoutDidResume", workout_, SendMessageOptions.DontRequireReceiver);
	}

	public void end() {
		processingState_ = WorkoutProcessingState.stopped;
		gameObject.SendMessage("workoutDidEnd", workout_, SendMessageOptions.DontRequireReceiver);
	}

	public void skipNextExercise() {
		if(processingState_ != WorkoutProcessingState.stopped) beginExercise(exerciseIndex_ + 1);
	}

	// there is no step before the first exercise
	public void skipPrevExercise() {
		// On index 0 this restarts the first exercise with its full length.
		if(processingState_ != WorkoutProcessingState.stopped) beginExercise(Math.Max(exerciseIndex_ - 1, 0));
	}
}
