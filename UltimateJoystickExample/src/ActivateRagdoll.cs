/*
 * Keeps a character's child rigidbodies frozen (kinematic, no gravity) while its Animator moves
 * it, then ActivateDoll hands them to physics using the array cached in Start.
 */
using UnityEngine;

public class ActivateRagdoll : MonoBehaviour
{
	Rigidbody[] rigidbodies;
	public bool deactivateRagdollOnStart = true;
	
	void  Start (){
		rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		if (deactivateRagdollOnStart){
			for (int i = 0;i < rigidbodies.Length;i++){
				rigidbodies[i].isKinematic = true;
				rigidbodies[i].useGravity = false;
			}
		}
	}
	
	void  ActivateDoll (){
		gameObject.GetComponent<Animator>().enabled = false;
		for (int i = 0;i < rigidbodies.Length;i++){
			// Velocities are zeroed so each body starts falling from rest.
			rigidbodies[i].velocity = new Vector3(0, 0, 0);
			rigidbodies[i].isKinematic = false;
			rigidbodies[i].useGravity = true;
		}
	}	
}
