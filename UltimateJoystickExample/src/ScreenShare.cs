/*
 * Captures the screen, shows it as a preview, saves it as a JPEG and shares it through an Android
 * chooser, all driven by the state field polled in Update. ScreenSavePhoto and SharePhoto only set
 * the state; Update then runs one step per frame, and the capture coroutine sets the state to 5
 * when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using UnityEngine;

public class ScreenShare : MonoBehaviour {


	public string shareText = string.Empty;
	public int state = -1; //-1 - build in state0 or 3
	//0 - make shot
	//1 - start coroutin
	//2 - finish coroutin
	//3 - screen is ready for share on nativeshare
	//4 - remove native share done
	//5 - preview control
	public AudioClip shootSound;

	string filename;
	Texture2D photo;
	byte[] jpg;
	ShareHelper shareHelper;
	AudioSource audioSrc;


	// Use this for initialization
	void Start () {
		// A dedicated AudioSource plays the shutter sound.
		audioSrc = gameObject.AddComponent<AudioSource>();
		shareHelper = GetComponent<ShareHelper>();
    }
	
	// Update is called once per frame
	void Update () {
		switch (state)
		{
			case 0:
				if (shootSound != null)
				{
					audioSrc.PlayOneShot(shootSound);
				}
				// The sound starts one frame before the capture coroutine.
				state = 1;
				break;
			case 1:
				StartCoroutine(GetScreen());
				// State 2 idles so only one capture coroutine starts; GetScreen moves the state on
				// to 5.
				state = 2;
				break;
			case 2:
                break;
			case 3:
                SharePhotoNative();
                state = 4;
				break;
			// CloseShare runs on the frame after the chooser was launched.
			case 4:
				shareHelper.CloseShare();
				state = 5;
				break;
			default:
				break;
		}
	}

	private IEnumerator GetScreen (){
		// ReadPixels must run after rendering finishes so the captured frame is complete.
		yield return new WaitForEndOfFrame();
		// The previous capture's texture is destroyed before it is replaced.
		if (photo != null)
			Destroy(photo);
		photo = new Texture2D(Screen.width, Screen.height );
		photo.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		photo.Apply();
		shareHelper.ScreenImage.GetComponent<RawImage>().texture = photo;
		shareHelper.ScreenImage.SetActive(true);
		shareHelper.ButtonShare.SetActive(true);
		shareHelper.ButtonClose.SetActive(true);
		shareHelper.BackgroundPlane.GetComponent<MeshRenderer>().enabled = false;
		SaveScreen();
		state = 5;
	}

	private void SaveScreen()
	{
		// The same file name is overwritten by each capture.
		string file = "shoot.jpg";
		filename = Application.persistentDataPath + "/" + file;
		jpg = photo.EncodeToJPG();
		File.WriteAllBytes(filename, jpg);
		jpg = null;
	}

	public void SharePhotoNative()
	{
		AndroidJavaClass sharingIntentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sharingIntent = new AndroidJavaObject("android.content.Intent");
		sharingIntent.Call<AndroidJavaObject>("setAction", sharingIntentClass.GetStatic<string>("ACTION_SEND"));

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filename);
		sharingIntent.Call<AndroidJavaObject>("putExtra", sharingIntentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

		sharingIntent.Call<AndroidJavaObject>("setType", "image/jpeg");

		sharingIntent.Call<AndroidJavaObject>("putExtra", sharingIntentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject chooser = sharingIntentClass.CallStatic<AndroidJavaObject>("createChooser", sharingIntent, "Share your photo");
		currentActivity.Call("startActivity", chooser);
	}

	public void ScreenSavePhoto(){
		state = 0;
	}

	public void SharePhoto(){
		state = 3;
	}

}
