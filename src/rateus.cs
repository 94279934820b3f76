using UnityEngine;

public class rateus : MonoBehaviour 
{	private void OnMouseDown() 
	{
		// this object was clicked - do something
		Debug.Log("MouseDown");
		// Runs only when this object has a collider to receive the click, and opens the rating
		// page in the system browser.
		Application.OpenURL("http://games.example/rate.php");
	}
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
