using UnityEngine;

public class ThisM : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnMouseDown()
    {
        Mesh m = gameObject.GetComponent<MeshFilter>().mesh;
        string er = string.Empty;
        // Each m.uv access returns a fresh copy, so every iteration copies the whole UV array.
        for(int i=0;i< m.uv.Length;i++)
        {
            er = er + " N" + i + " x:" + m.uv[i].x + " y:" + m.uv[i].y;
        }
        Debug.Log("PI " + er);
    }
}
