/*
 * Drag handle for one mesh vertex. After a press on the handle, and while the button is held, it
 * follows the cursor and passes its position to the MeshRenderS on thi.
 */
using UnityEngine;

public class TochkaEdit : MonoBehaviour
{
    public int vert_number;
    public  GameObject thi;
    private int red;
    MeshRenderS mr;
    // Start is called before the first frame update
    void Start()
    {
        // MeshRenderS sets thi right after Instantiate, which is before Start runs.
        mr=thi.GetComponent(typeof(MeshRenderS)) as MeshRenderS;
    }

    // Update is called once per frame
    void Update()
    {
        if((Input.GetMouseButton(0))&(red==1))
        {
            // Only x and y follow the cursor, and z keeps the handle's own depth.
            gameObject.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, gameObject.transform.position.z);
            mr.ChangeVert(vert_number, gameObject.transform.position);
        }
    }
    void OnMouseDown()
    {
        red = 1;
    }
	void OnMouseUp()
	{
        red = 0;
	}
}
