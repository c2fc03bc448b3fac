// makes workouts
public class WorkoutManager {
	/// <summary>
	/// Created when the class is first used.
	/// </summary>
	static WorkoutManager sharedManager_ = new WorkoutManager();
	public static WorkoutManager sharedManager {get{return sharedManager_;}}

	public Workout createWorkout(WorkoutSession session, WorkoutOptions options) {
		// Both are kept by reference, unchecked, even when null.
		return new Workout { session = session, options = options };
	}
}
