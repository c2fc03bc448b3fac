// a session with the options it runs with
public class Workout {
	public WorkoutSession session;
	public WorkoutOptions options;
}
