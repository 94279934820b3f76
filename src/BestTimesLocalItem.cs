/*
 * Holds references to one best-times row's text fields and flag image, which BestTimesLocalShow
 * fills.
 */
using UnityEngine;
using UnityEngine.UI;


public class BestTimesLocalItem : MonoBehaviour {

	public Text number;
	public Text btime;
	public Text login;
	public GameObject img;

	// Use this for initialization
	void Start () {
		
	}
}
