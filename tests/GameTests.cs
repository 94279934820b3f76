using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The game, scene lev2: its jobs and the rules they rest on.</summary>
public class GameTests
{
    /// <summary>Level 1 opened and played to the end: both aliens, then the portal.</summary>
    static readonly string[] Finish = { "scene lev2 lev1", "axis Horizontal 1", "frames 2", "axis Horizontal 0", "trigger telo VInoplanetos", "frames",
        "trigger telo VInoplanetos", "frames", "trigger telo portal", "frames" };

    /// <summary>
    /// The lazy match stops at the first closing bracket, so only flat best-time objects are
    /// replaced whole. For example, passing {"bt":1} leaves "besttimes":[{"bt":1}], and an empty
    /// string leaves an empty list.
    /// </summary>
    static void Times(string times) =>
        Write("Levels/lev1.levj", System.Text.RegularExpressions.Regex.Replace(Read("Levels/lev1.levj"), @"""besttimes"":\[.*?\]", @"""besttimes"":[" + times + "]"));

    /// <summary>
    /// The hub starts at 1.5 and reads 13 after telo is moved to x 64, so this size tells the two
    /// views apart.
    /// </summary>
    static float CameraSize => Get<Camera>("Main Camera").orthographicSize;

    [Fact]
    public void HubWidensTheViewShowsTheLevelPanelAndSavesTheCartAtTheExit()
    {
        Fresh();
        // HTTP_PROXY now points at a port where nothing listens, so the hub runs with no server.
        Online(false);
        Start("");
        Assert.Equal(1.5f, CameraSize);
        Run("move telo 64 1", "frames");
        Assert.Equal(13f, CameraSize);
        Assert.Equal(0.6f, Obj("lev_panel").transform.localScale.x, 3);
        // Exit does not quit at once: after 140 frames Engine.quit is still false, and "[quit]"
        // shows up only within the next 20 frames.
        Run("collide telo exit", "frames 140");
        Assert.False(Engine.quit);
        Assert.Contains("[quit]", Run("frames 20"));
        // st_x holds 64, the x that telo was moved to before the exit.
        Assert.Equal(64f, Settings().st_x);
        UserSettings turned = Settings();
        turned.angle = 30;
        // angle is changed in the file between runs, so the check below shows that the second
        // start reads options.opt and keeps it through another save.
        Write("options.opt", JsonUtility.ToJson(turned));
        Start("", "collide telo exit", "frames 140");
        // The restarted hub places Velik at the saved st_x.
        Assert.Equal(64f, Obj("Velik").transform.position.x);
        Assert.Equal(30f, Settings().angle);
    }

    [Fact]
    public void LevelListOpensTheEditorOnTheDesktopAndTheGameOnAndroid()
    {
        Fresh();
        // Empty options leave Start's LinuxEditor platform, so lev1 opens in the editor.
        Start("", "button lev1", "frames 2");
        Assert.Equal("Level Name: lev1", Text("txt_lvl_name"));
        // This --platform comes after the LinuxEditor one that Start adds, and the game scene with
        // its portal opens, so the later flag wins.
        Start("--platform Android", "button lev1", "frames 2");
        Assert.NotNull(Obj("portal"));
        Assert.Equal("lev1", Scenes.getParam("lvl"));
    }

    [Fact]
    public void PlayLoadsTheLevelAndSpinsTheWheelsUpToTheirCaps()
    {
        Fresh();
        Start("", "scene lev2 lev1");
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("appl").Length);
        // Single throws unless lev1 has exactly one object with a MeshFilter. Four collider points
        // and six triangle indices make two triangles.
        GameObject ground = Engine.objects.Single(o => o.GetComponent<MeshFilter>() != null);
        Assert.Equal(4, ground.GetComponent<PolygonCollider2D>().points.Length);
        Assert.Equal(6, ground.GetComponent<MeshFilter>().mesh.triangles.Length);
        // The wheels stay Static until there is input.
        Assert.Equal(RigidbodyType2D.Static, Get<Rigidbody2D>("koleso_l").bodyType);
        Run("axis Horizontal 1", "frames 100");
        Assert.Equal(RigidbodyType2D.Dynamic, Get<Rigidbody2D>("koleso_l").bodyType);
        Assert.Equal(-5000f, Get<Rigidbody2D>("koleso_r").angularVelocity);
        Assert.Equal(150f, Get<Rigidbody2D>("telo").angularVelocity);
        Assert.Equal("drive", Get<AudioSource>("GameController").clip.name);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", Text("time_text"));
        Run("axis Horizontal 0", "frames");
        Assert.Equal("idle", Get<AudioSource>("GameController").clip.name);
        // A touch gives koleso_r a different speed (-4500) than the held axis (-5000).
        Run("touch Began 100 300", "frames 2");
        Assert.Equal(-4500f, Get<Rigidbody2D>("koleso_r").angularVelocity);
    }

    [Fact]
    public void PortalDoesNothingWhileAliensRemain()
    {
        Fresh();
        // Only one VInoplanetos trigger is sent, so one appl object remains and the portal leaves
        // besttime_panel hidden.
        Start("", "scene lev2 lev1", "trigger telo VInoplanetos", "frames", "trigger telo portal", "frames");
        Assert.Single(GameObject.FindGameObjectsWithTag("appl"));
        Assert.False(Obj("besttime_panel").activeSelf);
    }

    [Fact]
    public void FinishShowsTheTimeMarksTheLevelAndKeepsItLocallyAndOnTheServer()
    {
        Fresh();
        string output = Start("", Finish);
        Assert.Contains("[ads] show interstitial", output);
        Assert.StartsWith("Your time: ", Text("yourtime"));
        Assert.Equal(RigidbodyType2D.Static, Get<Rigidbody2D>("telo").bodyType);
        // Finishing sets lvlst[0].t to 1 and stores the run in lev1's best times.
        Assert.Equal(1, Settings().lvlst[0].t);
        Assert.Single(Level("lev1").besttimes);
        Assert.Equal("Player", Text("login"));
        Assert.Equal(new Color(0.3f, 0.4f, 0.6f, 0.3f), Get<Image>("BestTimeItem(Clone)").color);
        string uid = Settings().id.ToString();
        Assert.Contains("\"uid\":" + uid + "}", Ask("dui=x&get_by_allc=1&lvlname=lev1"));
    }

    [Fact]
    public void BestTimeTabsListTheServersTimesAndAreRemembered()
    {
        Fresh();
        Start("", Finish);
        Run("button bt_myc", "frames");
        // The chosen tab is written to options.opt as bt_type.
        Assert.Equal(1, Settings().bt_type);
        Assert.Contains(Engine.objects, o => o.name == "BestTimeItem(Clone)" && o.GetComponent<Image>().color.a == 0.3f);
        Assert.False(Get<Text>("bt_loading").enabled);
        Online(false);
        Run("button bt_all", "frames");
        // With no server, the all tab shows this text but is still stored as bt_type 2.
        Assert.Equal("Sorry! No Internet...", Text("bt_loading"));
        Assert.Equal(2, Settings().bt_type);
        string output = Run(Finish);
        // Replaying with bt_type 2 requests get_by_allc=1, the stored tab.
        Assert.Contains("get_by_allc=1", output);
        Assert.DoesNotContain("cannot run", Run("button bt_local", "frames"));
        Assert.True(Obj("bt_scroll").activeSelf);
    }

    [Fact]
    public void TopTwentyKeepsOrderDropsTheTwentyFirstAndSendsOnlyAFirstOrBestTime()
    {
        Fresh();
        // One better time of 1 already exists. The new finish is slower, so it is added second and
        // no btime= is sent.
        Times("{\"bt\":1}");
        string output = Start("", Finish);
        Assert.Equal(2, Level("lev1").besttimes.Length);
        Assert.Equal(1f, Level("lev1").besttimes[0].bt);
        Assert.DoesNotContain("btime=", output);

        // Twenty equal large times fill the list. The new, lower time goes first, one old time is
        // dropped so 20 remain, and btime= is sent.
        string twenty = string.Join(",", Enumerable.Repeat("{\"bt\":754300000}", 20));
        Times(twenty);
        output = Run(Finish);
        float[] times = Level("lev1").besttimes.Select(b => b.bt).ToArray();
        Assert.Equal(20, times.Length);
        Assert.True(times[0] < 754300000 && times.Skip(1).All(t => t == 754300000));
        Assert.Contains("btime=", output);
        Assert.Contains(Engine.objects, o => o.name == "btime" && o.GetComponent<Text>().text == "01:15:43");
    }

    [Fact]
    public void PlayerSettingsAreResetForAnotherDeviceRegisteredAndRenamed()
    {
        // These settings belong to another device id and have a nonzero kod.
        const string other = "{\"id\":5,\"dui\":\"other\",\"lvlst\":[],\"name\":\"Old\",\"bt_type\":1,\"kod\":12345}";
        Fresh();
        Online(false);
        Write("options.opt", other);
        // Offline, the other device's file is kept, and finishing still marks lvlst[0].
        Start("", Finish);
        Start("", "collide telo exit", "frames 140");
        Assert.Equal(1, Settings().lvlst[0].t);
        Online(true);
        Write("options.opt", other);
        // Online, the start replaces the settings for this Device: 30 lvlst entries, kod 0, and a
        // new id registered as "id|Player".
        Start("");
        UserSettings settings = Settings();
        Assert.Equal(Device, settings.dui);
        Assert.Equal(30, settings.lvlst.Length);
        Assert.Equal(0, settings.kod);
        Assert.Equal(Ask("dui=" + Device), settings.id + "|Player");
        // Typing a name renames the player both in options.opt and on the server.
        Run("type yourname Vasya", "frames");
        Assert.Equal("Vasya", Settings().name);
        Assert.Equal(settings.id + "|Vasya", Ask("dui=" + Device));
    }

    [Fact]
    public void LevelTenShowsTheDigitsOfTheCodeFetchedOnce()
    {
        Fresh();
        string bs = string.Join(",", Enumerable.Range(1, 5).Select(i => "{\"x1\":" + i * 2 + ",\"y1\":0,\"angle\":0,\"name\":\"b" + i + "\"}"));
        // Five objects, b1 to b5 at x 2, 4, 6, 8 and 10, take the portal's place in a copy of lev1
        // saved as lev10.
        Write("Levels/lev10.levj", Read("Levels/lev1.levj").Replace("{\"x1\":40,\"y1\":0.5,\"angle\":0,\"name\":\"portal\"}", bs));
        Start("", "scene lev2 lev10", "frames");
        string code = Settings().kod.ToString();
        Assert.Equal(5, code.Length);
        // No object keeps its own name. Each x gets a clone named for a digit of kod instead: x 2
        // gets "b" plus code[0], and so on.
        Assert.Null(GameObject.Find("b1"));
        for (int i = 1; i <= 5; i++)
            Assert.Contains(Engine.objects, o => o.name == "b" + code[i - 1] + "(Clone)" && o.transform.position.x == i * 2);
        // Entering lev10 again prints no get_kod request.
        Assert.DoesNotContain("get_kod", Run("scene lev2 lev10"));
    }

    [Fact]
    public void AgainReloadsTheLevelAndBackOpensTheHub()
    {
        Fresh();
        Start("", Finish);
        Run("button btn_again", "frames 2");
        // "Again" restores both appl objects.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("appl").Length);
        Run("button btn_back2", "frames 2");
        Assert.Equal(1.5f, CameraSize);
        Assert.NotNull(GameObject.Find("exit"));
    }

    [Fact]
    public void AndroidKeepsSettingsInPersistentDataAndReadsPackagedLevelsWithNoBestTimes()
    {
        Fresh();
        Times("{\"bt\":1}");
        // The best time of 1 is written into Data, but the level saved under Persistent ends up
        // with only the new run's time.
        Start("--platform Android", Finish);
        Assert.NotNull(Settings(Persistent));
        LevelData saved = JsonUtility.FromJson<LevelData>(System.IO.File.ReadAllText(Persistent + "/StreamingAssets/Levels/lev1.levj"));
        Assert.Single(saved.besttimes);
        Assert.NotEqual(1f, saved.besttimes[0].bt);
        Fresh();
        Start("--platform IPhonePlayer", Finish);
        // IPhonePlayer also keeps its settings under Persistent.
        Assert.Equal(1, Settings(Persistent).lvlst[0].t);
    }
}
