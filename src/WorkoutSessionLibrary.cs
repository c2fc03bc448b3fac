using UnityEngine;

// holds the poses of the weight-loss yoga routine and builds sessions from them
public class WorkoutSessionLibrary {
	static WorkoutSessionLibrary sharedManager_ = new WorkoutSessionLibrary();
	public static WorkoutSessionLibrary sharedManager {get{return sharedManager_;}}

	string[] poses_ = { "Mountain", "Chair", "Warrior II", "Triangle", "Plank", "Cobra", "Bridge" };
	public string[] poses {get{return poses_;}}

	// a pose whose mode is 0 is left out; harder breathing holds each pose longer, and the saved
	// delay adds its rest
	public WorkoutSession sessionWithDifficultyAndExerciseMode(int difficulty, int[] modes) {
		WorkoutSession session = new WorkoutSession { scratchName = "weightloss " + difficulty };
		for(int i = 0; i < poses_.Length; i++) {
			if(modes[i] != 0) {
				session.exercises.Add(new WorkoutExercise { name = poses_[i], mode = modes[i], length = 20 + 10 * difficulty + UserOptionsManager.sharedManager.delay });
			}
		}
		return session;
	}

	public WorkoutSession getLastPerformedSession() {
		UserOptionsManager uS = UserOptionsManager.sharedManager;
		return sessionWithDifficultyAndExerciseMode(uS.breathingDifficulty, uS.exerciseModes);
	}
}
