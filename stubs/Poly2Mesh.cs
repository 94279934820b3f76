// Replacement for the Poly2Mesh helper: turns an outline into a Mesh whose vertices are the outline's points and
// whose triangles come from NetTopologySuite's PolygonTriangulator.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate.Polygon;
using UnityEngine;
using Mesh = UnityEngine.Mesh;

public static class Poly2Mesh
{
    public class Polygon
    {
        public List<Vector3> outside;
    }

    public static Mesh CreateMesh(Polygon polygon)
    {
        List<Coordinate> ring = polygon.outside.Select(p => new Coordinate(p.x, p.y)).ToList();
        ring.Add(ring[0]);
        Geometry triangles = PolygonTriangulator.Triangulate(new GeometryFactory().CreatePolygon(ring.ToArray()));
        var indices = new List<int>();
        for (int i = 0; i < triangles.NumGeometries; i++)
            indices.AddRange(triangles.GetGeometryN(i).Coordinates.Take(3).Select(c => ring.IndexOf(c)));
        Mesh mesh = new Mesh();
        mesh.vertices = polygon.outside.ToArray();
        mesh.triangles = indices.ToArray();
        return mesh;
    }
}
