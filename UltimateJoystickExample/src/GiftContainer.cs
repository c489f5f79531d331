/*
 * Fills a gift entry's child text, image and button target from its GiftSerialized data, then
 * opens that URL on demand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GiftContainer : MonoBehaviour {

	private Image image;
	private Text text;
	private string urlButton;
	private Button button;

	public Sprite[] spriteImageButton;

	private GiftSerialized giftSerialized;

	/// <summary>
	/// This must be set before Start runs, because UpdateContainer reads it there.
	/// </summary>
	public GiftSerialized GiftSerialized
	{
		get{return giftSerialized;}
		set{giftSerialized = value;}
	}
	// Use this for initialization
	void Start () {
		this.image = GetComponentInChildren<Image>();
		this.text = GetComponentInChildren<Text>();
		this.button = GetComponentInChildren<Button>();
		UpdateContainer();
	}

	void UpdateContainer()
	{
		this.text.text = this.GiftSerialized.alias;
		this.urlButton = this.GiftSerialized.url;
		// A type of exactly "left" picks sprite index 1 and any other value picks index 0, so the
		// array needs two sprites.
		if(this.GiftSerialized.type == "left")
		{
			this.image.sprite = spriteImageButton[1];
		}
		else
		{
			this.image.sprite = spriteImageButton[0];
		}

	}

	public void toUrl()
	{
		Application.OpenURL(urlButton);
	}
	
}
