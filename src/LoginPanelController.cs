using UnityEngine;
using System.Collections;

// the sign-in panel
public class LoginPanelController : MonoBehaviour {
	public ClientServerAPI clientServerAPI;
	public GameObject hider;

	public void login(string username, string password) {
		StartCoroutine(signIn(username, password));
	}

	// refused or no answer: the error shows and the panel can be used again
	IEnumerator signIn(string username, string password) {
		WWW www = clientServerAPI.login(username, password);
		yield return www;
		if(clientServerAPI.didLogin(www, username, password)) {
			GameObject.Find("bootstrap").SendMessage("goToApp", null, SendMessageOptions.DontRequireReceiver);
		}
		else {
			transform.FindChild("errorText").gameObject.SetActive(true);
			hider.SetActive(false);
		}
	}
}
