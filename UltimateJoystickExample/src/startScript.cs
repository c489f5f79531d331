using UnityEngine;
using UnityEngine.SceneManagement;

public class startScript : MonoBehaviour {

	bool load;

	// Use this for initialization
	void Start (){
		load = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (load)
        {
			SceneManager.LoadSceneAsync (SceneName);
			load = false;
		}
	}

	public string SceneName;
}
