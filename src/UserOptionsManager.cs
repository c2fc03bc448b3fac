/*
 * Typed properties over PlayerPrefs with no cached copy: each getter reads its key on every call
 * and returns its default while the key is absent, and each setter writes at once. One instance,
 * made when the class is first used, is reached through sharedManager. exerciseModes is kept as a
 * comma-joined string and, while unset, is sized from the pose library.
 */
using UnityEngine;
using System;
using System.Linq;

// the user's saved settings, each read from and written to PlayerPrefs at once
public class UserOptionsManager {
	static UserOptionsManager sharedManager_ = new UserOptionsManager();
	public static UserOptionsManager sharedManager {get{return sharedManager_;}}

	public string language {get{return PlayerPrefs.GetString("language", "English");} set{PlayerPrefs.SetString("language", value);}}
	public string musicStyle {get{return PlayerPrefs.GetString("musicStyle", string.Empty);} set{PlayerPrefs.SetString("musicStyle", value);}}
	public int primaryVisualCue {get{return PlayerPrefs.GetInt("primaryVisualCue", 0);} set{PlayerPrefs.SetInt("primaryVisualCue", value);}}
	public int audioTheme {get{return PlayerPrefs.GetInt("audioTheme", 0);} set{PlayerPrefs.SetInt("audioTheme", value);}}
	public float foregroundVolume {get{return PlayerPrefs.GetFloat("foregroundVolume", 1f);} set{PlayerPrefs.SetFloat("foregroundVolume", value);}}
	public float backgroundVolume {get{return PlayerPrefs.GetFloat("backgroundVolume", 1f);} set{PlayerPrefs.SetFloat("backgroundVolume", value);}}
	public float anatomicalOpacity {get{return PlayerPrefs.GetFloat("anatomicalOpacity", 1f);} set{PlayerPrefs.SetFloat("anatomicalOpacity", value);}}
	public int chimeAtEndOfWorkout {get{return PlayerPrefs.GetInt("chimeAtEndOfWorkout", 1);} set{PlayerPrefs.SetInt("chimeAtEndOfWorkout", value);}}
	public int chimeBetweenExercise {get{return PlayerPrefs.GetInt("chimeBetweenExercise", 1);} set{PlayerPrefs.SetInt("chimeBetweenExercise", value);}}
	/// <summary>
	/// Stored as 1 or 0; any stored number other than 1 reads as false.
	/// </summary>
	public bool voiceOverEnabled {get{return PlayerPrefs.GetInt("voiceOverEnabled", 1) == 1;} set{PlayerPrefs.SetInt("voiceOverEnabled", value ? 1 : 0);}}
	public int breathingDifficulty {get{return PlayerPrefs.GetInt("breathingDifficulty", 0);} set{PlayerPrefs.SetInt("breathingDifficulty", value);}}
	public int workoutLevel {get{return PlayerPrefs.GetInt("workoutLevel", 0);} set{PlayerPrefs.SetInt("workoutLevel", value);}}
	public int workoutPattern_course {get{return PlayerPrefs.GetInt("workoutPattern_course", 0);} set{PlayerPrefs.SetInt("workoutPattern_course", value);}}
	public int workoutTiming_course {get{return PlayerPrefs.GetInt("workoutTiming_course", 0);} set{PlayerPrefs.SetInt("workoutTiming_course", value);}}
	public int workoutDuration_course {get{return PlayerPrefs.GetInt("workoutDuration_course", 0);} set{PlayerPrefs.SetInt("workoutDuration_course", value);}}
	/// <summary>
	/// WorkoutSessionLibrary adds this to the length of every pose, in seconds.
	/// </summary>
	public int delay {get{return PlayerPrefs.GetInt("delay", 0);} set{PlayerPrefs.SetInt("delay", value);}}

	// one mode a pose of the library, all on at first; the getter hands out a copy
	public int[] exerciseModes {
		get {
			string modes = PlayerPrefs.GetString("exerciseModes", string.Empty);
			if(modes == string.Empty) {
				// Seven poses give {1,1,1,1,1,1,1}; changing an element saves nothing until the
				// array is assigned back.
				return Enumerable.Repeat(1, WorkoutSessionLibrary.sharedManager.poses.Length).ToArray();
			}
			// "1,0,1" reads as {1,0,1}; a part that is not a number throws FormatException.
			return Array.ConvertAll(modes.Split(','), int.Parse);
		}
		set {
			// {1,0,1} is stored as "1,0,1". An empty array stores the empty string, which reads
			// back as all poses on.
			PlayerPrefs.SetString("exerciseModes", string.Join(",", value));
		}
	}
}
