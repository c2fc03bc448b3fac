using UnityEngine;
using System;

// the client of the vendor's web service; the signed-in user's login is kept in "login_info"
public class ClientServerAPI : MonoBehaviour {
	public string serverURL = "http://www.vendor.example/mobile/weightloss/";

	string username_;

	string savedLogin(int part) {
		return PlayerPrefs.GetString("login_info", "\n").Split('\n')[part];
	}

	public string getUsername() {
		return savedLogin(0);
	}

	public string getPassword() {
		return savedLogin(1);
	}

	// loads the saved login for the requests that follow
	public void setUpInformation() {
		username_ = getUsername();
	}

	WWW request(string query) {
		return new WWW(serverURL + query);
	}

	public WWW login(string username, string password) {
		return request("login?email=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password));
	}

	// keeps the login when the service accepted it
	public bool didLogin(WWW www, string username, string password) {
		bool accepted = www.error == null && www.text == "accepted";
		if(accepted) {
			PlayerPrefs.SetString("login_info", username + "\n" + password);
		}
		return accepted;
	}

	// the day's survey: its number of answers, then its question
	public WWW getSurvey() {
		return request("survey?email=" + Uri.EscapeDataString(username_));
	}

	public void sendResults(string guid, string email, string version, int before, int after) {
		request("results?guid=" + guid + "&email=" + Uri.EscapeDataString(email) + "&version=" + version + "&before=" + before + "&after=" + after);
	}
}
