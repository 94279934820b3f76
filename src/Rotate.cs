using UnityEngine;

public class Rotate : MonoBehaviour
{
    private Rigidbody2D rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Sets 150 degrees per second once, and physics may change the spin afterwards.
        rb.angularVelocity = 150;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
