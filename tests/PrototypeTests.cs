/*
 * Exercises scene uny through Play's Fresh, Start and Run, reading rigidbodies, the camera,
 * meshes, printed output and tagged objects. Mouse presses on the right of the screen spin both
 * wheels at -100, and presses at the middle spin them at 100. Keyboard axis input leaves the
 * wheels Static.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The first prototype, scene uny: its jobs and the rules they rest on.</summary>
public class PrototypeTests
{
    /// <summary>
    /// koleso_r is read fresh on each use, because a restart reloads the scene.
    /// </summary>
    static Rigidbody2D Wheel => Get<Rigidbody2D>("koleso_r");

    [Fact]
    public void HeldHalfFreesAndSpinsTheWheelsTheViewWidensAndRestartReloads()
    {
        Fresh();
        // A press at x 700 frees both wheels and spins them at -100.
        Start("", "scene uny", "mouse 700 300", "down 0", "frames 3");
        Assert.Equal(RigidbodyType2D.Dynamic, Wheel.bodyType);
        Assert.Equal(-100f, Wheel.angularVelocity);
        Assert.Equal(-100f, Get<Rigidbody2D>("koleso_l").angularVelocity);
        Run("move telo 9 4", "frames");
        // With telo moved to (9, 4), the camera size becomes 8.
        Assert.Equal(8f, Get<Camera>("Main Camera").orthographicSize);
        Run("up 0", "button restart", "frames 2");
        Assert.Equal(RigidbodyType2D.Static, Wheel.bodyType);
        // After the restart, axis input leaves the wheels Static, and load_lev1 reports that it
        // can't load 'lev1'.
        Assert.Contains("'lev1' couldn't be loaded", Run("axis Horizontal 1", "frames", "axis Horizontal 0", "button load_lev1", "frames"));
        Assert.Equal(RigidbodyType2D.Static, Wheel.bodyType);
    }

    [Fact]
    public void WheelsStayStaticUntilInputAndThePointerOnTheMiddleCountsAsLeft()
    {
        Fresh();
        Start("", "scene uny", "frames 5");
        Assert.Equal(RigidbodyType2D.Static, Wheel.bodyType);
        // A press at x 400 spins the wheel at 100, the opposite way to the press at x 700.
        Run("mouse 400 300", "down 0", "frames 3");
        Assert.Equal(100f, Wheel.angularVelocity);
    }

    [Fact]
    public void LevelTriggerOpensTheGameOnTheNamedLevel()
    {
        Fresh();
        Start("", "scene uny", "trigger telo lev1", "frames 2");
        Assert.Equal("lev1", Scenes.getParam("lvl"));
        Assert.NotNull(GameObject.Find("portal"));
    }

    [Fact]
    public void CameraFollowsItsTargetAndTheBodySpins()
    {
        Fresh();
        Start("", "scene uny");
        Run("move telo -3 2", "frames");
        // The camera takes its target's x and y and keeps z at -1.
        Assert.Equal(new Vector3(-3, 2, -1), Obj("Main Camera").transform.position);
        Assert.Equal(150f, Get<Rigidbody2D>("Rotator").angularVelocity);
    }

    [Fact]
    public void ImpactsFasterThanTenAndTriggersPlayTheirSounds()
    {
        Fresh();
        Start("", "scene uny");
        // A collision at speed 10 plays nothing, and one at 12 plays udar at 0.6, so only speeds
        // above 10 sound.
        Assert.DoesNotContain("udar", Run("collide zvukoncol Rotator 10"));
        Assert.Contains("[audio] zvukoncol plays udar once at 0.6", Run("collide zvukoncol Rotator 12"));
        Run("trigger zvukontrig Rotator");
        Assert.True(Get<AudioSource>("zvukontrig").isPlaying);
    }

    [Fact]
    public void ClickingTheMeshShowsHandlesThatMoveItsVertices()
    {
        Fresh();
        string output = Start("", "scene uny", "click 0 40 60");
        // Clicking the mesh prints its vertices and adds four krug handles.
        Assert.Contains("PI  N0 x:0 y:256", output);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("krug").Length);
        // Dragging a handle from (340, 60) to (400, 120) moves vertex 1 to (6, 1).
        Run("mouse 340 60", "down 0", "frames", "mouse 400 120", "frames", "up 0", "frames");
        Assert.Equal(new Vector3(6, 1, 0), Get<MeshFilter>("MeshS").mesh.vertices[1], new VectorComparer());
        // A second click removes all the handles.
        Run("click 0 60 60");
        Assert.Empty(GameObject.FindGameObjectsWithTag("krug"));
        // After MeshS is moved by 1, the handles are placed at the mesh again, and a drag moves
        // vertex 1 to (7, 2).
        Run("move MeshS 1 0", "click 0 100 60", "mouse 460 120", "down 0", "frames", "mouse 520 180", "frames", "up 0", "frames");
        Assert.Equal(new Vector3(7, 2, 0), Get<MeshFilter>("MeshS").mesh.vertices[1], new VectorComparer());
    }

    [Fact]
    public void RateOpensTheRatingPage()
    {
        Fresh();
        Assert.Contains("[open url] http://games.example/rate.php", Start("", "scene uny", "click 0 700 480"));
    }

    class VectorComparer : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        /// <summary>
        /// Only x and y are compared, with a squared distance below 1e-6 counting as equal.
        /// </summary>
        public bool Equals(Vector3 a, Vector3 b) => (a - b).x * (a - b).x + (a - b).y * (a - b).y < 1e-6;
        /// <summary>
        /// A constant hash makes every comparison fall through to Equals.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
