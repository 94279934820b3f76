// The scenes lev2, Edit and uny and the prefabs, built in code as Unity's scene and prefab files would hold them:
// what each scene's scripts look up or name in their public fields, wired as the inspector would.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Stage
{
    public static void Register()
    {
        Engine.scenes["lev2"] = Lev2;
        Engine.scenes["Edit"] = Edit;
        Engine.scenes["uny"] = Uny;
        Prefab("Tochka", "krug").AddComponent<TochkaEdit>().transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        Prefab("LineM", "LineM");
        Prefab("VInoplanetos", "appl");
        Prefab("PO/exit", "exit");
        foreach (string po in new[] { "portal", "b0", "b1", "b2", "b3", "b4", "b5", "b6", "b7", "b8", "b9" })
            Prefab("PO/" + po, "PO").AddComponent<Rigidbody2D>();
    }

    static GameObject Prefab(string path, string tag)
    {
        GameObject prefab = Box(path.Split('/').Last(), null, 0, 0);
        prefab.tag = tag;
        Resources.prefabs[path] = Asset(prefab);
        return prefab;
    }

    /// <summary>Takes an object and its children out of the scene, as a prefab asset.</summary>
    static GameObject Asset(GameObject o)
    {
        Engine.objects.Remove(o);
        foreach (Transform child in o.transform) Asset(child.gameObject);
        return o;
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent?.transform);
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>An object with a unit square collider.</summary>
    static GameObject Box(string name, GameObject parent, float x, float y)
    {
        GameObject o = Make(name, parent, x, y);
        o.AddComponent<PolygonCollider2D>().SetPath(0, new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) });
        return o;
    }

    static GameObject Panel(string name, GameObject parent, bool active = true)
    {
        GameObject o = Make(name, parent);
        o.SetActive(active);
        return o;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Press(string name, GameObject parent)
    {
        GameObject o = Make(name, parent);
        o.AddComponent<Image>();
        return o.AddComponent<Button>();
    }

    static AudioClip Clip(string name) => new AudioClip { name = name, length = 0.5f };

    static Camera MainCamera(float z, float size)
    {
        GameObject o = Make("Main Camera", null, 0, 0, z);
        o.tag = "MainCamera";
        Camera camera = o.AddComponent<Camera>();
        camera.orthographicSize = size;
        return camera;
    }

    /// <summary>One ContentBut button per shipped level.</summary>
    static void LevelList(GameObject parent)
    {
        foreach (string file in Directory.GetFiles(Application.dataPath + "/StreamingAssets/Levels", "*.levj").OrderBy(f => f))
        {
            Button button = Press(Path.GetFileNameWithoutExtension(file), parent);
            ContentBut content = button.gameObject.AddComponent<ContentBut>();
            content.button = button;
            content.levname = Label("levname", button.gameObject, button.name);
        }
    }

    static (GameObject cart, GameObject telo, GameObject left, GameObject right) Cart(float x = 0, float y = 0)
    {
        GameObject cart = Make("Velik", null, x, y);
        GameObject telo = Box("telo", cart, 0, 0);
        telo.AddComponent<Rigidbody2D>();
        telo.AddComponent<AudioSource>();
        GameObject left = Make("koleso_l", cart, -0.6f, -0.5f), right = Make("koleso_r", cart, 0.6f, -0.5f);
        left.AddComponent<Rigidbody2D>().sharedMaterial = new PhysicsMaterial2D();
        right.AddComponent<Rigidbody2D>().sharedMaterial = new PhysicsMaterial2D();
        return (cart, telo, left, right);
    }

    static void Lev2()
    {
        Camera camera = MainCamera(-1, 5);
        GameObject bg = Make("bg");
        var (cart, telo, left, right) = Cart();
        cart.tag = "Velik";
        PlayerInGame player = telo.AddComponent<PlayerInGame>();
        player.aui = Clip("inoplanetos");

        GameObject canvas = Make("Canvas");
        GameObject levPanel = Panel("lev_panel", canvas), levSelCon = Panel("lev_sel_con", levPanel);
        LevelList(levSelCon);
        GameObject vperNaz2 = Panel("VperNaz2", canvas), besttime = Panel("besttime_panel", canvas, false);
        GameObject scroll = Panel("bt_scroll", besttime);

        GameObject row = Make("BestTimeItem");
        row.AddComponent<Image>();
        BestTimesLocalItem item = row.AddComponent<BestTimesLocalItem>();
        item.number = Label("number", row);
        item.btime = Label("btime", row);
        item.login = Label("login", row);
        item.img = Make("img", row);
        item.img.AddComponent<Image>();

        GameObject list = Make("BestTimeList", scroll);
        list.tag = "BestTimeList";
        RectTransform rect = list.AddComponent<RectTransform>();
        rect.rect = new Rect(0, 0, 400, 300);
        list.AddComponent<GridLayoutGroup>();
        BestTimesLocalShow show = list.AddComponent<BestTimesLocalShow>();
        show.but_prefab = Asset(row);
        show.contentpanel = rect;
        show.panel1 = rect;

        GameObject controller = Make("GameController");
        controller.tag = "GameController";
        controller.AddComponent<AudioSource>();
        GameInGame game = controller.AddComponent<GameInGame>();
        game.koleso_l = left;
        game.koleso_r = right;
        game.main_camera = camera.gameObject;
        game.bg = bg;
        game.telo = telo;
        game.lev_panel = levPanel;
        game.VperNaz = Panel("VperNaz", canvas);
        game.VperNaz2 = vperNaz2;
        game.besttime_panel = besttime;
        game.bt_scroll = scroll;
        game.lev_sel_con = levSelCon;
        game.restart = Press("restart", canvas);
        game.restart2 = Press("restart2", vperNaz2);
        game.btn_back2 = Press("btn_back2", vperNaz2);
        game.time_text = Label("time_text", vperNaz2);
        game.yourtime = Label("yourtime", besttime);
        game.btn_back = Press("btn_back", besttime);
        game.btn_again = Press("btn_again", besttime);
        game.bt_local = Press("bt_local", besttime);
        game.bt_myc = Press("bt_myc", besttime);
        game.bt_all = Press("bt_all", besttime);
        game.bt_loading = Label("bt_loading", besttime, "Loading...");
        game.yourname = Make("yourname", canvas).AddComponent<InputField>();
        game.au1 = Clip("au1");
        game.au2 = Clip("idle");
        game.au3 = Clip("start");
        game.au4 = Clip("drive");
    }

    static void Edit()
    {
        MainCamera(-10, 8);
        Box("Velik_Start", null, 0, 0).tag = "Start";
        GameObject canvas = Make("Canvas");
        EditController edit = Make("EditController").AddComponent<EditController>();
        edit.txt_lvl_name = Label("txt_lvl_name", canvas);
        edit.txt_instruction = Label("txt_instruction", canvas, "Инструкция...");
        foreach (string name in new[] { "btn_new", "btn_save", "btn_save_and_play", "btn_save_as", "btn_load", "btn_insert", "btn_insert_po", "btn_save_to_inet", "btn_load_from_inet" })
            typeof(EditController).GetField(name).SetValue(edit, Press(name, canvas));
        edit.load_lev_panel = Panel("load_lev_panel", canvas, false);
        LevelList(edit.load_lev_panel);
        edit.save_as_panel = Panel("save_as_panel", canvas, false);
        edit.save_as_name = Make("save_as_name", edit.save_as_panel).AddComponent<InputField>();
        edit.btn_save_as2 = Press("btn_save_as2", edit.save_as_panel);
        edit.del_panel = Panel("del_panel", canvas, false);
        edit.del_yes = Press("del_yes", edit.del_panel);
        edit.del_no = Press("del_no", edit.del_panel);
        edit.load_po_panel = Panel("load_po_panel", canvas, false);
        foreach (string path in Resources.prefabs.Keys.Where(p => p.StartsWith("PO/")))
            Press(path.Replace('/', '_'), edit.load_po_panel).onClick.AddListener(() => edit.insert_po_btn(path));
    }

    static void Uny()
    {
        Camera camera = MainCamera(-1, 5);
        var (cart, telo, left, right) = Cart(6, 4);
        GameObject canvas = Make("Canvas");
        Text log = Label("log", canvas);
        PlayerController player = telo.AddComponent<PlayerController>();
        player.log = log;
        camera.gameObject.AddComponent<CameraControll>().cameraPos = telo;

        GameObject controller = Make("GameController");
        controller.tag = "GameController";
        GameController game = controller.AddComponent<GameController>();
        game.koleso_l = left;
        game.koleso_r = right;
        game.main_camera = camera.gameObject;
        game.bg = Make("bg");
        game.telo = telo;
        game.restart = Press("restart", canvas);
        game.log = log;
        Press("load_lev1", canvas).onClick.AddListener(game.load_lev1);

        GameObject rotator = Box("Rotator", null, 10, 0);
        rotator.AddComponent<Rigidbody2D>();
        rotator.AddComponent<Rotate>();
        GameObject sound = Box("zvukoncol", null, 10, 8);
        sound.AddComponent<AudioSource>().clip = Clip("udar");
        sound.AddComponent<zvukoncol>();
        GameObject trigger = Box("zvukontrig", null, 9, 8);
        trigger.AddComponent<AudioSource>().clip = Clip("zvon");
        trigger.AddComponent<zvukontrig>();
        Box("lev1", null, 12, 4);
        GameObject mesh = Make("MeshS");
        mesh.AddComponent<MeshRenderS>();
        mesh.AddComponent<ThisM>();
        Box("rateus", null, 11, 7).AddComponent<rateus>();
    }
}
