/*
 * Checks Poly2Mesh directly, and opens each scene through Play to confirm that it starts without
 * exceptions and that an unknown scene is reported.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The build's stand-ins as the game uses them, and the example opening each scene.</summary>
public class StartTests
{
    [Fact]
    public void ConcaveOutlineOfFivePointsMakesThreeTrianglesOverItsVertices()
    {
        var outline = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 4, 0), new Vector3(2, 1, 0), new Vector3(0, 4, 0) };
        Mesh mesh = Poly2Mesh.CreateMesh(new Poly2Mesh.Polygon { outside = outline });
        Assert.Equal(outline, mesh.vertices);
        // Nine indices make three triangles. The outline stays as the vertex list, and all five
        // points are used.
        Assert.Equal(9, mesh.triangles.Length);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, mesh.triangles.Distinct().OrderBy(i => i));
    }

    [Fact]
    public void EachSceneOpensWithItsScriptsStartedAndAnotherIsReported()
    {
        Fresh();
        string output = Start("");
        Assert.DoesNotContain("Exception", output);
        Assert.Equal("Player", Get<UnityEngine.UI.InputField>("yourname").text);
        // Exactly two ContentBut buttons exist, in the order lev1 then start.
        Assert.Equal(new[] { "lev1", "start" }, Engine.objects.Where(o => o.GetComponent<ContentBut>() != null).Select(o => o.name));
        Run("scene Edit");
        Assert.Equal("Level Name: ", Text("txt_lvl_name"));
        Run("scene uny");
        Assert.Equal("Ширина экрана: 400", Text("log"));
        // An unknown scene is reported in the output.
        Assert.Contains("'nowhere' couldn't be loaded", Run("scene nowhere"));
    }
}
