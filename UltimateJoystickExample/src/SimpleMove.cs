/*
 * Drops an object along y while its MeshRenderer is enabled: each time the renderer turns on, y
 * resets to 0, then it moves at moveSpeed per second until y reaches positionFromTo.y; e.g. the
 * defaults sink it 1 unit per second from 0 to -10.
 */
using UnityEngine;

public class SimpleMove : MonoBehaviour {

    bool status;
    bool lastStatus;

	public Vector2 positionFromTo = new Vector2(0, -10);
	public float moveSpeed = -1;
	
    // Update is called once per frame
	void Update () {

        status = gameObject.GetComponent<MeshRenderer>().enabled;

        if(lastStatus != status)
        {
            lastStatus = status;

            if(status)
            {
                Vector3 gameobjectPosition = transform.position;
                gameobjectPosition.y = 0;
                transform.position = gameobjectPosition;
            }
        }

        if (status)
        {
            if (transform.position.y > positionFromTo.y)
            {
                transform.position += new Vector3(0, 1, 0) * moveSpeed * Time.deltaTime;
            }
        }
    }
}
