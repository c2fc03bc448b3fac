// how a workout is cued
public class WorkoutOptions {
	public int primaryVisualCue;
	public int audioTheme;
}
