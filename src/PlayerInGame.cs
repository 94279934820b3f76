/*
 * Player component that reacts to what it touches. Colliding with an object named exit saves the
 * start position through GameInGame and quits three seconds later. A trigger named VInoplanetos
 * plays aui, calls el_inop and is destroyed, and a trigger named portal calls end_game. obnul
 * zeroes angular velocity.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInGame : MonoBehaviour {

	private Rigidbody2D rb;

	private GameInGame gameController;
    public AudioClip aui;
    private AudioSource source;
	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody2D>();
		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
		if (gameControllerObject != null)
		{
			gameController = gameControllerObject.GetComponent<GameInGame>();
		}
	}
	void OnCollisionEnter2D(Collision2D collision)
    {
		if(collision.gameObject.name == "exit")
        {
			GameObject gameControl = GameObject.FindGameObjectWithTag("GameController");
			gameControl.GetComponent<GameInGame>().save_start_pos();
			// Invoke finds AExit by its name string, so renaming AExit means it is no longer
			// called after the 3-second delay. The return skips nothing, since no code follows it.
			Invoke("AExit", 3f);
			return;
        }
	}
	void AExit()
    {
		Application.Quit();
    }
	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.name == "VInoplanetos")
		{
            // The AudioSource is looked up on each hit, so it must be on this object by then.
            source = GetComponent<AudioSource>();
            source.PlayOneShot(aui, 1f);
            gameController.el_inop();
			Destroy(collision.gameObject);

		}
		if (collision.name == "portal")
		{
			gameController.end_game();
		}
	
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
