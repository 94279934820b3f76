/*
 * Player component. When it enters any trigger, it calls Scenes.Load with "lev2", "lvl" and the
 * trigger's name, then destroys the trigger. obnul zeroes its spin.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {

	private Rigidbody2D rb;

//	Get labels
	public Text log;
	private GameController gameController;


	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody2D>();
		// gameController stays null when no object is tagged GameController.
		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
		if (gameControllerObject != null)
		{
			gameController = gameControllerObject.GetComponent<GameController>();
		}

	}
	void OnTriggerEnter2D(Collider2D collision)
	{
		Scenes.Load("lev2","lvl",collision.name);
		Destroy (collision.gameObject);
	}

	void FixedUpdate () {
	}

	public void obnul() {
		rb.angularVelocity = 0;
	}
	// Update is called once per frame
	void Update () {

	}
}
