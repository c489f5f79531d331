/*
 * Quits the app on two back-button taps less than two seconds apart, counting taps and timing them
 * against Time.time.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationQuitScript : MonoBehaviour {

	private float prevBackTapTime;
	private int taps;  

	void Start () {
		// AppQuit becomes the back-button handler, and UpdateInput is polled every frame in
		// Update.
		InputController.BackButtonTapped = AppQuit;
	}

	void Update () {
		InputController.UpdateInput ();

		// A tap pending for more than two seconds is discarded, so the next tap counts as a first
		// tap again.
		if (Time.time - prevBackTapTime > 2) {
			this.taps = 0;
		}
	}
	  
	void AppQuit () {
		prevBackTapTime = Time.time;
		if (this.taps == 0) {
			this.taps++;
		} else {
			this.Quit();
		}
	}

	public void Quit(){
		// The calls on ga run only when it is set; Application.Quit runs either way.
		if (GameManager.Instance.ga) {
			GameManager.Instance.ga.LogEvent("Application", "Quit", "DoubleBackButtonTapped", 1);	
		}
		if (GameManager.Instance.ga) {
			GameManager.Instance.ga.StopSession ();
		}
		Application.Quit ();
	}
}
