/*
 * Builds a mesh of four vertices and two triangles on this object at startup and lets the user
 * reshape it. A first click spawns one Tochka prefab at each vertex's world position and gives
 * each TochkaEdit its vertex index and this object. A second click destroys every object tagged
 * krug. While a handle is dragged it calls ChangeVert, which writes the vertex back in local
 * space.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshRenderS : MonoBehaviour
{
    private MeshFilter mf;
    /// <summary>
    /// Toggle flag that starts at 0. OnMouseDown sets it to 1 when it spawns the handles and back
    /// to 0 when it clears them.
    /// </summary>
    private int red;

    private void Start()
    {
        // The collider is what lets OnMouseDown receive clicks on this object.
        gameObject.AddComponent<PolygonCollider2D>();
        MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
        mf = gameObject.AddComponent<MeshFilter>();

        // The vertices are (0,0), (5,0), (0,5) and (10,2.5) in local XY.
        List<Vector3> newVertices = new List<Vector3>();
        newVertices.Add(new Vector3(0, 0, 0));
        newVertices.Add(new Vector3(5.0f, 0, 0));
        newVertices.Add(new Vector3(0, 5.0f, 0));
        newVertices.Add(new Vector3(10.0f, 2.5f, 0));
        Vector2[] newUV = {
            new Vector2 (0, 256),
            new Vector2 (256, 256),
            new Vector2 (256, 0),
            new Vector2 (256, 0),
        };
        // Triangles (2,1,0) and (1,2,3) share the edge from vertex 1 to vertex 2, which makes the
        // quadrilateral 0-1-3-2. Both triangles wind clockwise in XY.
        int[] newTriangles = { 2, 1, 0, 1, 2, 3};
        // Vertices are assigned before triangles because Unity checks the triangle indices 0 to 3
        // against the vertex count that is already set.
        mf.mesh.vertices = newVertices.ToArray();
        mf.mesh.uv = newUV;
        mf.mesh.triangles = newTriangles;
    }

    private void Update()
    {
        if ((red == 1)&& Input.GetMouseButtonDown(0))
        {

        }
    }
    public void ChangeVert(int i, Vector3 v3)
    {
        // mesh.vertices returns a copy, so the array is edited and then assigned back, and i must
        // be 0 to 3. v3 is the handle's world position, so the object's position is taken off it,
        // as OnMouseDown added it when it placed the handle.
        Vector3[] vert_array = mf.mesh.vertices;
        Debug.Log("MF: " + i + " X:" + v3.x + " Y:" + v3.y);
        vert_array[i] = v3 - gameObject.transform.position;
        mf.mesh.vertices = vert_array;
        // Bounds are recomputed so that the renderer's bounding box follows the moved vertex.
        mf.mesh.RecalculateBounds();
        mf.mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mf.mesh;
    }

    private void OnMouseDown()
	{
        if (red == 0)
        {
            MeshFilter mf = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
            // The current vertices are read here, so the handles appear where earlier drags left
            // the vertices.
            Vector3[] v3 = mf.mesh.vertices;
            GameObject tochka = (GameObject)Resources.Load("Tochka");
            for (int a = 0; a < v3.Length; a++)
            {
                // Handle position is the local vertex plus the object's position, with no rotation
                // or scale applied. For example, an object at (2,1,0) puts the handle for vertex 1
                // (5,0,0) at (7,1,0).
                GameObject krug = Instantiate(tochka, new Vector3(v3[a].x + gameObject.transform.position.x, v3[a].y + gameObject.transform.position.y, v3[a].z + gameObject.transform.position.z), Quaternion.identity);
                TochkaEdit te = (TochkaEdit)krug.GetComponent(typeof(TochkaEdit));
                // ChangeVert uses this index to know which vertex to overwrite.
                te.vert_number = a;
                te.thi = gameObject;
            }
            red = 1;
        }
        else
        {
            GameObject[] to_killall = GameObject.FindGameObjectsWithTag("krug");
            for (int a = 0; a < to_killall.Length; a++)
            {
                Destroy(to_killall[a]);
            }
            red = 0;
        }
       
    }
}
