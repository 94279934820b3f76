/*
 * Plays its AudioSource whenever any collider enters its trigger.
 */
using UnityEngine;

public class zvukontrig : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D l)
    {
        GetComponent<AudioSource>().Play();
    }
}
