/*
 * Plays its AudioSource's clip on collisions, and faster impacts play louder.
 */
using UnityEngine;

public class zvukoncol : MonoBehaviour
{
    AudioClip auc;
    // Start is called before the first frame update
    void Start()
    {
        auc = gameObject.GetComponent<AudioSource>().clip;
    }
    private void OnCollisionEnter2D(Collision2D zvonok)
    {
        // Volume is 5% of the relative speed, so only impacts faster than 10 play. A speed of 14
        // gives a volume of 0.7.
        float volumegromk = (zvonok.relativeVelocity.magnitude) * 0.05f;

        if (volumegromk > 0.5)
        {
            gameObject.GetComponent<AudioSource>().PlayOneShot(auc, volumegromk);
        }
    }
}
