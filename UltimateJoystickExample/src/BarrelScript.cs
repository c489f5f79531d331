/*
 * Gives a barrel an exploded state: exploding turns it black and plays its sound once, and
 * resetting restores its starting mesh and a white colour.
 */
using UnityEngine;

public class BarrelScript : MonoBehaviour {
	private Mesh mesh_def;
	public bool explosed;

	// Use this for initialization
	void Start () {
		// The child mesh is saved at Start so that ResetBarrel can put it back.
		this.mesh_def = this.gameObject.GetComponentInChildren<MeshFilter> ().mesh;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Returns 1 only on the first call after a reset and 0 after that, so callers can add up the
	/// results as a count.
	/// </summary>
	public int Explose(){
		if (!this.explosed) {
			this.explosed = true;
			this.GetComponent<Renderer> ().material.color = Color.black;
			this.GetComponent<AudioSource> ().Play ();
			return 1;
		} else {
			return 0;
		}
	}

	public void ResetBarrel(){
		this.explosed = false;	
		this.gameObject.GetComponentInChildren<MeshFilter> ().mesh = this.mesh_def;
		this.GetComponent<Renderer> ().material.color = Color.white;
	}

}
