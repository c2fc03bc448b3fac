/// <summary>
/// Set by WorkoutProcessor; Update counts down only while inprocess.
/// </summary>
public enum WorkoutProcessingState {
	stopped,
	inprocess,
	paused
}
