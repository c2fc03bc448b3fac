// the start: does the Unity player's part. builds the two scenes as the editor holds them, turns
// typed lines into UI events and runs one second of frames after each line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Player {
	public static void Main() {
		run(Console.In);
	}

	/// <summary>
	/// Reads one command a line until the input ends or quitting is set. A line that throws, even
	/// an empty one, prints "? " and its message, and its frames still run.
	/// </summary>
	public static void run(TextReader input) {
		// Index 0 is the login scene and 1 the app scene; scene 0 is built before any line is
		// read.
		Application.levels = new Action[] { bootstrapLevel, appLevel };
		Application.quitting = false;
		Application.LoadLevel(0);
		string line;
		while(!Application.quitting && (line = input.ReadLine()) != null) {
			// Each line runs at least one second: "wait 2.5" gives 3.5 seconds, which is 210
			// frames in the loop below.
			float seconds = 1;
			try {
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if(w[0] == "wait") {
					seconds += float.Parse(w[1], CultureInfo.InvariantCulture);
				}
				else if(w[0] == "Input") {
					// An unknown field gives null and throws. frame() clears touchCount and key
					// after every frame, so a key set here lasts one frame.
					FieldInfo f = typeof(Input).GetField(w[1]);
					f.SetValue(null, convert(w[2], f.FieldType));
				}
				else {
					// Find skips inactive objects, so a hidden or missing name gives null and
					// throws here.
					send(GameObject.Find(w[0]), w);
				}
			}
			catch(Exception x) {
				Console.WriteLine("? " + x.Message);
			}
			for(int i = 0; i < seconds * 60 && !Application.quitting; i++) MonoBehaviour.frame();
		}
	}

	/// <summary>
	/// Enums parse by member name and the rest with the invariant culture, so "0.5" parses on any
	/// locale.
	/// </summary>
	static object convert(string s, Type t) {
		return t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// the method of that name on the object's components, as a UI event reaches it
	static void send(GameObject g, string[] w) {
		foreach(MonoBehaviour c in g.components) {
			MethodInfo m = c.GetType().GetMethod(w[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null) {
				int k = 2;
				// Class-typed parameters other than string get null and use no word. The rest take
				// w[2], w[3] and so on in order, and too few words throw before the call.
				c.invoke(m, m.GetParameters().Select(p => p.ParameterType.IsClass && p.ParameterType != typeof(string) ? null : convert(w[k++], p.ParameterType)).ToArray());
				return;
			}
		}
		Console.WriteLine("? no " + w[1] + " on " + w[0]);
	}

	static void bootstrapLevel() {
		GameObject loginPanel = new GameObject("loginPanel");
		new GameObject("errorText").transform.parent = loginPanel.transform;
		GameObject remoteMessaging = new GameObject("remoteMessaging");
		remoteMessaging.SetActive(false);
		ClientServerAPI api = new GameObject("clientServerAPI").AddComponent<ClientServerAPI>();
		LoginPanelController login = loginPanel.AddComponent<LoginPanelController>();
		login.clientServerAPI = api;
		login.hider = new GameObject("hider");
		Bootstrap bootstrap = new GameObject("bootstrap").AddComponent<Bootstrap>();
		bootstrap.remoteMessaging = remoteMessaging;
		bootstrap.loginPanel = loginPanel;
		bootstrap.clientServerAPI = api;
	}

	static void appLevel() {
		ApplicationController app = new GameObject("app").AddComponent<ApplicationController>();
		app.notificationTarget = new GameObject("notificationTarget");
		app.surveyPanel = new GameObject("surveyPanel");
		// surveyPanel and eventManager sit under notificationTarget, so its broadcasts reach them.
		app.surveyPanel.transform.parent = app.notificationTarget.transform;
		app.surveyPanel.AddComponent<surveyPanelResponder>().applicationController = app;
		// Hidden at start, so a "surveyPanel" line finds it only once it is shown.
		app.surveyPanel.SetActive(false);
		app.eventManager = new GameObject("eventManager").AddComponent<ServerEventController>();
		app.eventManager.transform.parent = app.notificationTarget.transform;
		app.eventManager.applicationController = app;
		app.clientServerAPI = new GameObject("clientServerAPI").AddComponent<ClientServerAPI>();
		app.warningPopupMessage = new GameObject("warningPopupMessage");
		app.warningPopupMessage.SetActive(false);
		app.skins = new[] { new AppSkin { skinName = "light" }, new AppSkin { skinName = "dark" } };
		app.languages = new[] { new LanguagePack { languageName = "English" }, new LanguagePack { languageName = "Spanish" } };
		app.soundPacks = new[] { new SoundPack { packName = "calm" }, new SoundPack { packName = "upbeat" } };
	}
}
