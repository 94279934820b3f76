/*
 * Tests of the level editor scene, driven through Play's scripted commands. Each test starts from
 * Fresh, opens the scene with Start and later steps with Run, then checks the objects in the
 * scene, the files on disk and the saved levels that Level reads back. Screen points come from At,
 * so every step is written in world units. Run returns the output text, which some tests search
 * for messages.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The level editor, scene Edit: its jobs and the rules they rest on.</summary>
public class EditorTests
{
    /// <summary>The screen point of a world point while the camera stands at the origin with size 8.</summary>
    static string At(float x, float y) => $"{400 + 37.5f * x} {300 + 37.5f * y}";

    /// <summary>
    /// Four left clicks place the corners (2,2), (6,2), (6,-2) and (2,-2), and a right click on the
    /// last corner closes the outline. For example, At(2,2) gives "475 337.5", and the stub camera
    /// maps it back with k = 2·8/600: (475−400)·k = 2 and (337.5−300)·k = 1... more exactly 37.5·k
    /// = 1 per unit, so 75 pixels become 2 units and 37.5 pixels become 1 unit.
    /// </summary>
    static readonly string[] Square = { "click 0 " + At(2, 2), "click 0 " + At(6, 2), "click 0 " + At(6, -2), "click 0 " + At(2, -2), "click 1 " + At(2, -2) };

    /// <summary>
    /// Fills the save-as field, presses both save-as buttons and then lets frames run before the
    /// test checks anything.
    /// </summary>
    static string[] SaveAs(string name) => new[] { "type save_as_name " + name, "button btn_save_as", "button btn_save_as2", "frames" };

    /// <summary>
    /// Single throws if the saved level has no outline or more than one, so those cases fail the
    /// test as well.
    /// </summary>
    static Vector2[] Points(string level) =>
        Level(level).polys.Single().polyspositions.Select(p => new Vector2(p.x1, p.y1)).ToArray();

    /// <summary>
    /// Each step is followed by frames, so the press, the move and the release reach the editor on
    /// separate frames. The stub's button edges last only one frame.
    /// </summary>
    static string[] Drag(float x, float y, float toX, float toY) =>
        new[] { "mouse " + At(x, y), "down 0", "frames", "mouse " + At(toX, toY), "frames", "up 0", "frames" };

    /// <summary>Delete pressed while the left button holds what is at that point.</summary>
    static string[] DeleteHeld(float x, float y) =>
        new[] { "mouse " + At(x, y), "down 0", "frames", "key delete", "frames", "up 0", "frames" };

    [Fact]
    public void ClicksDrawAnOutlineThatSaveAsWrites()
    {
        Fresh();
        Start("", new[] { "scene Edit" }.Concat(Square).Concat(SaveAs("square")).ToArray());
        Assert.Equal(new[] { new Vector2(2, 2), new Vector2(6, 2), new Vector2(6, -2), new Vector2(2, -2) }, Points("square"));
        // Four corners give four objects tagged krug and four tagged LineM.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("krug").Length);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("LineM").Length);
    }

    [Fact]
    public void ClosingWithOnePointDropsTheOutlineAndShortNamesAreRefused()
    {
        Fresh();
        Start("", new[] { "scene Edit", "click 0 " + At(2, 2), "click 1 " + At(2, 2) }.Concat(SaveAs("abc")).ToArray());
        // With a single point, no NMesh outline is left. The name abc is refused, so no file is
        // written and the save-as panel stays open.
        Assert.Empty(GameObject.FindGameObjectsWithTag("NMesh"));
        Assert.False(File.Exists(Data + "/StreamingAssets/Levels/abc.levj"));
        Assert.True(Obj("save_as_panel").activeSelf);
    }

    [Fact]
    public void HandlesMoveInsertAndDeleteVertices()
    {
        Fresh();
        // Steps: (6,2) is dragged to (8,3), a click at (4,-2) on the lower edge adds a vertex, and
        // (2,2) is dragged to (1,1). Then Delete is held on (4,-2) and on (1,1), and the last two
        // clicks come before the save.
        Start("", new[] { "scene Edit" }.Concat(Square).Concat(Drag(6, 2, 8, 3)).Append("click 0 " + At(4, -2)).Concat(Drag(2, 2, 1, 1))
            .Concat(DeleteHeld(4, -2)).Concat(DeleteHeld(1, 1))
            .Concat(new[] { "click 0 " + At(-4, 4), "click 0 " + At(4, 0) }).Concat(SaveAs("edited")).ToArray());
        // The added vertex is gone again. (1,1) is still the first vertex, because Delete on the
        // first vertex does not remove it (see the next test).
        Assert.Equal(new[] { new Vector2(1, 1), new Vector2(8, 3), new Vector2(6, -2), new Vector2(2, -2) }, Points("edited"));
        // The line has one more point than the outline: its fifth point repeats the first and
        // closes the loop.
        Assert.Equal(new Vector3(1, 1, 0), Get<LineRenderer>("Mesh_0").GetPosition(4));
    }

    [Fact]
    public void DeleteOnTheFirstVertexOpensTheDeletePanel()
    {
        Fresh();
        Start("", new[] { "scene Edit" }.Concat(Square).Concat(new[] { "click 0 " + At(-4, 4), "key delete", "frames", "button del_yes", "frames" }).ToArray());
        // Delete after a click on empty ground, even when confirmed, still leaves the single
        // outline.
        Assert.Single(GameObject.FindGameObjectsWithTag("NMesh"));
        Run(new[] { "click 0 " + At(4, 0) }.Concat(DeleteHeld(2, 2)).ToArray());
        Assert.True(Obj("del_panel").activeSelf);
        // While the panel is open, the outline is untouched: four vertices plus the closing point.
        Assert.Equal(5, Get<LineRenderer>("Mesh_0").positionCount);
        Run("button del_no", "frames");
        Assert.False(Obj("del_panel").activeSelf);
        // A second Delete confirmed with del_yes removes the outline together with its vertex
        // handles.
        Run("key delete", "frames", "button del_yes", "frames");
        Assert.Empty(GameObject.FindGameObjectsWithTag("NMesh"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("krug"));
    }

    [Fact]
    public void AliensAndObjectsArePlacedDraggedTurnedDeletedAndSaved()
    {
        Fresh();
        // Aliens go in at (2,2) and (-2,-2), and b3 at (-4,2). The alien at (2,2) is dragged to
        // (3,3), and b3 is held with Horizontal at 1 for four frames. The alien at (-2,-2) is
        // deleted, then the level is saved and reopened.
        Start("", new[] { "scene Edit", "button btn_insert", "click 0 " + At(2, 2), "click 0 " + At(-2, -2), "click 1 " + At(0, 4),
            "button btn_insert_po", "button PO_b3", "click 0 " + At(-4, 2), "click 1 " + At(0, 4) }
            .Concat(Drag(2, 2, 3, 3))
            .Concat(new[] { "mouse " + At(-4, 2), "down 0", "frames", "axis Horizontal 1", "frames 4", "axis Horizontal 0", "up 0", "frames" })
            .Concat(DeleteHeld(-2, -2))
            .Concat(SaveAs("objects")).Append("scene Edit objects").ToArray());
        Assert.Equal(new Vector3(3, 3, 0), GameObject.FindGameObjectWithTag("appl").transform.position);
        Assert.Single(GameObject.FindGameObjectsWithTag("appl"));
        GameObject b3 = GameObject.Find("b3");
        Assert.Equal(new Vector3(-4, 2, 0), b3.transform.position);
        // The four frames with the axis held at 1 leave b3 turned to 2 degrees after the reload.
        Assert.Equal(2f, b3.transform.eulerAngles.z);
    }

    [Fact]
    public void StartIsDraggedTheViewPansAndZoomsWithLinesFollowing()
    {
        Fresh();
        // Start is dragged from (0,0) to (1,-1). A middle-button drag from At(1,0) to At(0,0) pans
        // the view. The scroll wheel at -0.1 runs for two frames.
        Start("", new[] { "scene Edit" }.Concat(Square).Concat(Drag(0, 0, 1, -1))
            .Concat(new[] { "mouse " + At(1, 0), "down 2", "frames", "mouse " + At(0, 0), "frames 2", "up 2", "frames" })
            .Concat(new[] { "axis Mouse ScrollWheel -0.1", "frames 2", "axis Mouse ScrollWheel 0" }).ToArray());
        Assert.Equal(new Vector3(1, -1, 0), GameObject.FindGameObjectWithTag("Start").transform.position);
        // The mouse moved 1 unit left, so the camera moved 1 unit right and kept its z of -10.
        Assert.Equal(new Vector3(1, 0, -10), Obj("Main Camera").transform.position);
        Assert.Equal(10f, Get<Camera>("Main Camera").orthographicSize);
        // Widths scale with the camera size: 0.05·10/8 = 0.0625 for the lines and 0.3·10/8 = 0.375
        // for the handles.
        Assert.Equal(10 * 0.05f / 8, Get<LineRenderer>("Mesh_0").startWidth);
        Assert.Equal(10 * 0.3f / 8, GameObject.FindGameObjectWithTag("krug").transform.localScale.x);
    }

    [Fact]
    public void NewClearsSaveWritesTheNamedLevelAndSaveAndPlayOpensTheGame()
    {
        Fresh();
        Start("", "scene Edit", "button btn_save", "frames");
        // Save on a level with no name opens the save-as panel instead of writing.
        Assert.True(Obj("save_as_panel").activeSelf);
        Run("scene Edit start", "button btn_save", "frames");
        Assert.Contains(Level("start").po, p => p.name == "exit" && p.x1 == -10);
        Run("button btn_new", "frames");
        Assert.Empty(GameObject.FindGameObjectsWithTag("exit"));
        Run("scene Edit lev1", "button btn_new", "frames");
        Assert.Empty(GameObject.FindGameObjectsWithTag("appl"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("NMesh"));
        Run("scene Edit lev1", "button btn_insert", "click 0 " + At(4, 4), "button btn_save", "frames");
        // lev1 loads with two aliens (see the load test), so the one added here makes three.
        Assert.Equal(3, Level("lev1").inopas.Length);
        Run("button btn_save_and_play", "frames 2");
        // Save and play switches to the game with lvl set to lev1, three aliens and a
        // GameController.
        Assert.Equal("lev1", Scenes.getParam("lvl"));
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("appl").Length);
        Assert.NotNull(GameObject.FindGameObjectWithTag("GameController"));
        Run(new[] { "scene Edit", "click 0 " + At(-4, 4), "button btn_new", "frames" }.Concat(Square).ToArray());
        // A click at (-4,4) and New come first, so the Square drawn afterwards is the only
        // outline: four points plus the closing one.
        Assert.Equal(5, Get<LineRenderer>("Mesh_0").positionCount);
        Run("button btn_new", "frames");
        Assert.Empty(GameObject.FindGameObjectsWithTag("krug"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("LineM"));
    }

    [Fact]
    public void LoadReadsJsonOrTheOlderTextFormatAndReportsAMissingFile()
    {
        Fresh();
        // Level and object files in the older bar-separated text format. The asserts below check
        // what the editor reads from them.
        Write("Levels/old.lev", "1|2|2|1|0|2|0|2|8|1|3|3|3|2|4|3|4|1|0|3|0|2|4|3|0|2|4|3|-4");
        Write("Levels/old.levpo", "b3|2|-4|2|2|2|30|1|portal|2|5|2|5|2|0");
        Start("", "scene Edit", "button btn_load", "frames", "button lev1", "frames 2");
        Assert.Equal("Level Name: lev1", Text("txt_lvl_name"));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("appl").Length);
        Assert.False(Obj("load_lev_panel").activeSelf);
        Run("scene Edit old");
        Assert.Equal(new Vector3(1, 2, 0), GameObject.FindGameObjectWithTag("Start").transform.position);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("appl").Length);
        Assert.Equal(4, Get<LineRenderer>("Mesh_0").positionCount);
        Assert.Equal(30f, GameObject.Find("b3").transform.eulerAngles.z);
        Assert.NotNull(GameObject.Find("portal"));
        // Opening a level with no file writes a message to the output instead of failing.
        Assert.Contains("File not found", Run("scene Edit nothing"));
    }

    [Fact]
    public void UploadAndDownloadBringALevelBackAndSkipNamesOutsideLevels()
    {
        Fresh();
        Start("", "scene Edit", "button btn_save_to_inet", "frames");
        // Upload before any save leaves only this instruction text.
        Assert.Equal("Сначала сохрани на ПК!", Text("txt_instruction"));
        Run(new[] { "scene Edit" }.Concat(Square).Concat(SaveAs("uploaded")).Append("button btn_save_to_inet").Append("frames").ToArray());
        Assert.Equal("Сохранено", Text("txt_instruction"));
        // The name ../up saves outside Levels, into StreamingAssets/up.levj, and that level is
        // uploaded too.
        Run(SaveAs("../up").Append("button btn_save_to_inet").Append("frames").ToArray());
        // The local copy is deleted, so only the download can bring uploaded back.
        File.Delete(Data + "/StreamingAssets/Levels/uploaded.levj");
        string output = Run("button btn_load_from_inet", "frames");
        Assert.Equal("Загружено!!!", Text("txt_instruction"));
        Assert.Equal(4, Points("uploaded").Length);
        Assert.Contains("Skip level: ../up", output);
        // The skipped ../up level is not written into Levels, yet uploaded.levj equals up.levj,
        // because both saves held the same square.
        Assert.Equal(File.ReadAllText(Data + "/StreamingAssets/up.levj"), Read("Levels/uploaded.levj"));
        Online(false);
        // With the server offline, the download shows the offline instruction text.
        Run("button btn_load_from_inet", "frames");
        Assert.Equal("Нет инетааа...", Text("txt_instruction"));
    }
}
