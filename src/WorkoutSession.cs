using System.Collections.Generic;

// the exercises of one session, in order
public class WorkoutSession {
	public string scratchName;
	public List<WorkoutExercise> exercises = new List<WorkoutExercise>();
}
