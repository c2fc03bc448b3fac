using UnityEngine;
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class Bootstrap : MonoBehaviour {
	const string appName = "yoga-weightloss";
	public GameObject remoteMessaging;
	public GameObject loginPanel;
	public ClientServerAPI clientServerAPI;
	
	bool IS_FREE_VERSION = false;
	
	bool isGenuine_ = true;
	bool licenseCheck_ = false;
	
	bool timeOutWWW = false;
	float timeSpentOnWWW = 0.0f;
	WWW www = null;
	
	
	// attach this to an always on GameObject to do start up like tasks
	void Awake() {	
	}
	
	void Start( ) {
		Application.targetFrameRate = 60;	
		
		// A press with two or more fingers touching at launch forces the promo image regardless of
		// when it last ran.
		StartCoroutine(startApp(1 < Input.touchCount));
		
	}
	
	void FixedUpdate() {
			// Only the two landscape orientations are followed; portrait and face up/down leave
			// the screen as it is.
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft) {
			  if(Screen.orientation != ScreenOrientation.LandscapeLeft) {
				 Screen.orientation = ScreenOrientation.LandscapeLeft;
			  }
		    }

		    if(Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
			  if(Screen.orientation != ScreenOrientation.LandscapeRight) {
				 Screen.orientation = ScreenOrientation.LandscapeRight;
			  }
		    }
	}
	
	IEnumerator startApp(bool forceAd) {
		DateTime now = DateTime.UtcNow;
		// The date is kept in the invariant culture, so a change of locale still reads it, and a first
		// run always counts as more than two days ago, so the promo shows.
		DateTime last = DateTime.Parse(PlayerPrefs.GetString("last_run_date_" + appName, "1/1/2011"), CultureInfo.InvariantCulture);
		
		

		TimeSpan span = now - last;
		
		
		// can't tell them to hide the damn login dialog because it needs to be loaded in ApplicationController.cs before it will be created....
		if(PlayerPrefs.GetString("login_info", string.Empty) != string.Empty) {
			loginPanel.GetComponent<LoginPanelController>().login(clientServerAPI.getUsername() , clientServerAPI.getPassword()); 
		}
		else {
			GameObject.Find("hider").SetActive(false);
			loginPanel.transform.FindChild("errorText").gameObject.SetActiveRecursively(false);
		}
		
		if(forceAd || span.TotalDays >= 2) {
			// show the ad!
			string url ;
			if(IS_FREE_VERSION) {
				url =  "http://www.vendor.example/mobile/ads/universalpranayama/pc/pclite.jpg?cachebuster=" + now.Ticks;
			}
			else {
				url =  "http://www.vendor.example/mobile/ads/weightloss/pc/pcpaid.jpg?cachebuster=" + now.Ticks;
			}
			
			if(url.Length > 0) {
				
				www = new WWW(url);	
				float time = 0f;
				// The download gets about two seconds of frame time; a slow response simply skips
				// the promo.
				while(time < 2f && !www.isDone){
					time+= Time.deltaTime;
					yield return 1;
				}	
				
				// A page served as HTML or Unity's 8x8 placeholder texture means the image failed,
				// so nothing is shown.
				if(time < 1.99f && www.isDone && www.error == null && www.text.Contains("<html>") == false && Bootstrap.isErrorImage(www.texture) == false ) {
					remoteMessaging.SetActiveRecursively(true);
					remoteMessaging.renderer.material.mainTexture = www.texture;
					yield return new WaitForSeconds(3);
					remoteMessaging.SetActiveRecursively(false);		
				}
				
			}
			
		}
		
		// Written after the promo step, so a run that quits during the three-second display
		// doesn't reset the two-day timer.
		PlayerPrefs.SetString("last_run_date_" + appName, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
	}
	

	
	public void goToApp() {
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Unity hands back an unnamed 8x8 texture when image data can't be decoded; this matches that
	/// shape.
	/// </summary>
	public static bool isErrorImage(Texture tex) {
		return tex && tex.name == string.Empty  && tex.height == 8 && tex.width == 8;
	}
	
 	public void didSelectSplash( ) {
		if(IS_FREE_VERSION) {
			Application.OpenURL("http://Ez.com/we8d");
		}
		else {
			Application.OpenURL("http://Ez.com/h77d");
		}
	}
  
}
