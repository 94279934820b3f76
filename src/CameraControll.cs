/*
 * Each frame moves this object to cameraPos's x and y while holding z at -1, and Start does the
 * same so the first frame is placed.
 */
using UnityEngine;

public class CameraControll : MonoBehaviour {
	public GameObject cameraPos;
	void Start ()
	{
		transform.position = new Vector3(cameraPos.transform.position.x,cameraPos.transform.position.y, -1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position = new Vector3(cameraPos.transform.position.x,cameraPos.transform.position.y, -1f);
		
	}
}
