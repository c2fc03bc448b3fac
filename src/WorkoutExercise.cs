// one pose of a session: its mode and its length in seconds
public class WorkoutExercise {
	public string name;
	public int mode;
	public float length;
}
