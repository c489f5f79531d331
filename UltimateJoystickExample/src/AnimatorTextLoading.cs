/*
 * Cycles the Text on this object through a loading message followed by zero to three dots, one
 * step every half second, restarting the loop each time the object is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimatorTextLoading : MonoBehaviour {

	private bool isAnimated;
	private Text textUI;

	void Awake()
	{
		textUI = GetComponent<Text>();
	}

	void OnEnable () {
		this.isAnimated = true;
		this.StartCoroutine(this.AnimateText());
	}
	
	
	IEnumerator AnimateText()
	{
		// Each pass takes two seconds: the base message, then one, two and three dots, each shown
		// for 0.5 s before the text resets.
		while(this.isAnimated)
		{
			this.textUI.text = "ИДЕТ ЗАГРУЗКА";
			yield return new WaitForSeconds(0.5f);
			this.textUI.text +='.';
			yield return new WaitForSeconds(0.5f);
			this.textUI.text +='.';
			yield return new WaitForSeconds(0.5f);
			this.textUI.text +='.';
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void OnDisable()
	{
		this.isAnimated = false;
	}
	
	
}
