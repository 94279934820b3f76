/*
 * Runs one level in a Unity scene. Start resolves the data folder, loads or creates this device's
 * settings, builds the level named by the scene parameter from its JSON file, and counts the
 * objects tagged appl. Update keeps the camera and background on telo and turns touches into a
 * left or right input. FixedUpdate applies that input as spin on rb_telo, rb_kl and rb_kr, starts
 * the timer on the first input and swaps the looping sounds. Once el_inop has brought the count to
 * zero, end_game stops the run, ranks the time and rewrites the level file. Every server request
 * goes through the Upload coroutine, which picks how to handle the reply from a type string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Linq;

public class GameInGame : MonoBehaviour {

    private GoogleMobileAds.Api.BannerView bannerg;
    /// <summary>
    /// Created and loaded by LoadInt during Start, then shown by end_game.
    /// </summary>
    private GoogleMobileAds.Api.InterstitialAd interstitial;

    public GameObject koleso_l;
    public GameObject koleso_r;
    public GameObject main_camera;

    public GameObject bg;
    public GameObject telo;
    public GameObject lev_panel;
    public GameObject VperNaz;
    public GameObject VperNaz2;
    public GameObject besttime_panel;

    public GameObject bt_scroll;
    public GameObject lev_sel_con;

    public Button restart;
    public Button btn_back;
    public Button btn_again;

    public Button bt_local;
    public Button bt_myc;
    public Button bt_all;

    public Button restart2;
    public Button btn_back2;

    Rigidbody2D rb_kl;
    Rigidbody2D rb_kr;
    Rigidbody2D rb_telo;
    Rigidbody2D rb_astro;

    Camera cam;
    string folderPath;

    /// <summary>
    /// 0 while waiting for the first input or after a finish, 1 while the run is timed. FixedUpdate
    /// sets it to 1; end_game and load_lev1 set it back to 0.
    /// </summary>
    int play = 0;
    int kuda_edem = 1;


    /// <summary>
    /// 1 while the driving loop is set up, 0 while the idle loop is. It starts at 0, so the first
    /// input of a run always plays the start-up sound.
    /// </summary>
    int edem;

    /// <summary>
    /// Spin added to both wheels each physics step, in degrees per second. FixedUpdate multiplies
    /// it by ten below a 400 threshold, and the maximum clamps it in both directions.
    /// </summary>
    float kol_velocity = 50;
    float max_kol_velocity = 5000;
    /// <summary>
    /// Added to rb_telo's angular velocity each step while input is held. The result is clamped to
    /// plus or minus max_telo_velocity.
    /// </summary>
    float telo_velocity = 120;
    float max_telo_velocity = 150;
    /// <summary>
    /// Touch input: 0 for none, 1 for the left half of the screen, 2 for the right half.
    /// FixedUpdate turns it into -1 or 1 and lets it override the keyboard axis.
    /// </summary>
    int pdown = 0;

    float start_x;
    float ort_size;
    int apple;

    public Text time_text;
    public Text yourtime;
    public Text bt_loading;

    /// <summary>
    /// Objects still to collect. Start sets it from the number of appl-tagged objects, and el_inop
    /// lowers it by one.
    /// </summary>
    int kol_inopl;

    string lvl;
    GameObject inoplantos;
    GameObject velik1;

    public InputField yourname;
    PhysicsMaterial2D mat_gr;

    //Настройки трения и упругости
    float koleso_tren = 5;
    float zemlya_tren = 10;
    float koleso_uprug = 0;
    float zemlya_uprug = 0;
    float koleso_massa = 3;
    float telo_massa = 5;

    float start_velik = 0;
    float start_velik_y = 0;

    /// <summary>
    /// Elapsed DateTime ticks (100 ns each) at the finish. start_time holds the ticks at the first
    /// input.
    /// </summary>
    float game_time;
    private long start_time;

    public AudioClip au1;
    public AudioClip au2;
    public AudioClip au3;
    public AudioClip au4;
    private AudioSource source;

    /// <summary>
    /// end_game sets this to 1. After that the finish is not handled again, and FixedUpdate cannot
    /// start a new run.
    /// </summary>
    int endgame;

    /// <summary>
    /// Filled by load_lev. end_game adds the new time to its besttimes and writes it back to disk.
    /// </summary>
    LevelData ld;

    public UserSettings uset;

    /// <summary>
    /// Sent with every request. It is also stored in the settings, where get_settings uses it to
    /// spot a file saved on another device.
    /// </summary>
    private string dui;
    private void Start()
    {
        bt_loading.enabled = false;
        velik1 = GameObject.FindGameObjectWithTag("Velik");
        dui = SystemInfo.deviceUniqueIdentifier;
        yourname.onEndEdit.AddListener(delegate { EndName(yourname); });

        // folderPath must be set before get_settings and load_lev, because both build their file
        // paths from it.
        if (mobile_platform())
        {
            folderPath = Application.persistentDataPath;
        }
        else
        {
            folderPath = Application.dataPath;
        }

        //Если запуск с андроида или айфона создаем
        if (mobile_platform())
        {
            // Creates StreamingAssets/Levels under the persistent folder so that save_settings and
            // end_game have somewhere to write.
            string folderPath1 = folderPath + "/StreamingAssets/";

            if (!Directory.Exists(folderPath1))
                Directory.CreateDirectory(folderPath1);

            folderPath1 = folderPath + "/StreamingAssets/Levels/";

            if (!Directory.Exists(folderPath1))
                Directory.CreateDirectory(folderPath1);
        }

        // uset must be loaded before anything reads it: the selector height, the saved pose and
        // the lev10 code all come from it.
        get_settings();
        
        // An id of 0 means none has been assigned yet. The "user" reply in Upload stores the id
        // and the name.
        if (uset.id == 0)
        {
            StartCoroutine(Upload("user", "dui=" + dui, "user"));
        }

        lev_sel_con.transform.position = new Vector3(lev_sel_con.transform.position.x, uset.sel_lev1, lev_sel_con.transform.position.z);

        source = GetComponent<AudioSource>();
        rb_kl = koleso_l.GetComponent<Rigidbody2D>();
        rb_kr = koleso_r.GetComponent<Rigidbody2D>();
        rb_telo = telo.GetComponent<Rigidbody2D>();

        // The ground material must be loaded before set_options changes it and load_lev assigns it
        // to each outline.
        mat_gr = Resources.Load<PhysicsMaterial2D>("Ground");

        set_options();

        // An empty parameter, such as the one back passes, falls back to the start level.
        lvl = Scenes.getParam("lvl");
        if (lvl == string.Empty)
        {
            lvl = "start";
        }

        // load_lev places this prefab at every inopas point, so it has to be loaded first.
        inoplantos = Resources.Load<GameObject>("Vinoplanetos");

        load_lev(lvl);
        
        // The start level zooms in and hides the in-level buttons. Any other level wires up the
        // result panel buttons and hides lev_panel.
        if (lvl == "start")
        {
            main_camera.GetComponent<Camera>().orthographicSize = 1.5f;
            VperNaz2.SetActive(false);
            restart2.enabled = false;
            btn_back2.enabled = false;
        }
        else
        {
            btn_again.onClick.AddListener(again);
            btn_back.onClick.AddListener(back);
            lev_panel.SetActive(false);
        }

        // Restores the pose saved by save_start_pos. It runs after load_lev, so it overrides the
        // level's start point. While the saved x is 23 or less, including the default 0, the
        // level's own start is kept.
        if (lvl == "start" && uset.st_x > 23)
        {
            velik1.transform.position = new Vector3(uset.st_x,uset.st_y,velik1.transform.position.z);
            velik1.transform.eulerAngles = new Vector3(velik1.transform.eulerAngles.x, velik1.transform.eulerAngles.y, uset.angle);
        }

        bt_local.onClick.AddListener(btf_local);
        bt_myc.onClick.AddListener(btf_myc);
        bt_all.onClick.AddListener(btf_all);

        GoogleMobileAds.Api.MobileAds.Initialize("YOUR_ADMOB_APP_ID");
        // The interstitial is loaded here so that end_game can show it.
        LoadInt();

        btn_back2.onClick.AddListener(back);
        restart.onClick.AddListener(again);
        restart2.onClick.AddListener(again);

        cam = main_camera.GetComponent<Camera>();
        ort_size = cam.orthographicSize;

        // The wheels stay static until FixedUpdate sees the first input, which is also when the
        // timer starts.
        rb_kl.bodyType = RigidbodyType2D.Static;
        rb_kr.bodyType = RigidbodyType2D.Static;

        start_x = telo.transform.position.x;

        // Counted after load_lev has placed the level's objects, so any instantiated object
        // carrying this tag is included.
        GameObject[] apples = GameObject.FindGameObjectsWithTag("appl");
        kol_inopl = apples.Length;
}

    

    /// <summary>Android and iPhone keep settings and levels in the persistent folder.</summary>
    bool mobile_platform()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

    private void NewGame()
    {
        Scenes.Load("Edit",
                       "lvl", lvl);
    }

  

    /// <summary>
    /// Formats a tick count as minutes:seconds:hundredths, padding each part to two digits.
    /// Example: 754,300,000 ticks gives total_hun 7543, total_sec 75, hun 43, minutes 1 and sec 15,
    /// which prints "01:15:43". Minutes have no cap, so 100 minutes or more print three digits.
    /// </summary>
    string lvltime(float rtime)
    {
        float total_hun = Mathf.Floor(rtime / 100000f);
        float total_sec = Mathf.Floor(rtime / 10000000f);

        float hun = total_hun - total_sec * 100f;

        float minutes = Mathf.Floor(total_sec / 60f);
        float sec = total_sec - minutes * 60f;

        string seconds = string.Empty;
        string mins = string.Empty;
        string hunsec = string.Empty;

        if (sec == 0)
        {
            seconds = "00";
        }
        else if (sec < 10)
        {
            seconds = "0" + sec.ToString();
        }
        else
        {
            seconds = sec.ToString();
        }

        if (minutes == 0)
        {
            mins = "00";
        }
        else if (minutes < 10)
        {
            mins = "0" + minutes.ToString();
        }
        else
        {
            mins = minutes.ToString();
        }

        if (hun == 0)
        {
            hunsec = "00";
        }
        else if (hun < 10)
        {
            hunsec = "0" + hun.ToString();
        }
        else
        {
            hunsec = hun.ToString();
        }

        return mins + ":" + seconds + ":" + hunsec;
    }

    /// <summary>
    /// Returns a new list in ascending order with time added, at most 20 long. The time goes in
    /// front of the first old entry it does not exceed, and every later entry moves down one place.
    /// With 20 old entries the last one drops off, and a time slower than all 20 is not kept.
    /// Example: old 10, 20, 30 with time 15 gives 10, 15, 20, 30.
    /// </summary>
    LevelDBestTimes[] get_best(LevelDBestTimes[] lvbtold, float time)
    {
        int l;
        if (lvbtold == null) l = 0; else l = lvbtold.Length;
        LevelDBestTimes[] lbt;
        if (l < 20)
        {
            lbt = new LevelDBestTimes[l + 1];
        }
        else
        {
            lbt = new LevelDBestTimes[20];
        }
        int add = 0;
        if (l == 0) //Если нет предыдущих
        {
            // A first or fastest local time is also sent to the server. It is sent as ticks
            // divided by 1000 and rounded, which is tenths of a millisecond.
            StartCoroutine(Upload("besttime", "dui=" + dui + "&lvlname=" + lvl + "&btime=" + Math.Round(time/1000).ToString("F0"), "user"));
            lbt[0] = new LevelDBestTimes();
            lbt[0].bt = time;
        }
        else
        {
            for (int i = 0; i < lvbtold.Length; i++)
            {
                if (time <= lvbtold[i].bt && add == 0)
                {
                    if (i == 0)
                    {
                       StartCoroutine(Upload("besttime", "dui=" + dui + "&lvlname=" + lvl + "&btime=" + Math.Round(time/1000).ToString("F0"), "user"));
                    }
                    lbt[i] = new LevelDBestTimes();
                    lbt[i].bt = time;
                    add = 1;
                }
                // h is the old entry's new slot: the same index before the inserted time, one
                // further after it.
                int h = i + add;
                if (h < 20)
                {
                    lbt[h] = new LevelDBestTimes();
                    lbt[h].bt = lvbtold[i].bt;
                }
            }
            //Если конец цикла и не записано и новый масив не самый заполнен
            if (add == 0 && l < 20)
            {
                lbt[lbt.Length - 1] = new LevelDBestTimes();
                lbt[lbt.Length - 1].bt = time;
            }
        }

        return lbt;
    }

   

    /// <summary>
    /// Runs only once, and only when nothing is left to collect. It freezes rb_telo, shows the
    /// interstitial, stops the timer, marks the level done in uset, ranks the time and redraws
    /// whichever best-time tab is chosen.
    /// </summary>
    public void end_game()
    {
        if (kol_inopl == 0 && endgame == 0)
        {
            endgame = 1;
            rb_telo.bodyType = RigidbodyType2D.Static;

            interstitial.Show();
            game_time = DateTime.Now.Ticks - start_time;
            string strtime = lvltime(DateTime.Now.Ticks - start_time);
            play = 0;
            besttime_panel.SetActive(true);
            VperNaz2.SetActive(false);
            yourtime.text = "Your time: " + strtime;

            int lvl_num;
            // The number is read from the fourth character onward, so "lev7" marks lvlst[6].
            int.TryParse(lvl.Substring(3),out lvl_num);
            uset.lvlst[lvl_num - 1].t = 1;
            save_settings();
            // The time is ranked before the tab is redrawn, because btf_local displays
            // ld.besttimes.
            ld.besttimes = get_best(ld.besttimes, game_time);
            if (uset.bt_type == 0)
            {
                btf_local();
            }
            if (uset.bt_type == 1)
            {
                btf_myc();
            }
            if (uset.bt_type == 2)
            {
                btf_all();
            }

            // Writes the level, new times included, to the data folder. load_lev prefers this file
            // on later loads, which is how the times carry over between sessions.
            string filePath1 = folderPath + "/StreamingAssets/Levels/" + lvl + ".levj";
            string saveJson1 = JsonUtility.ToJson(ld);
            File.WriteAllText(filePath1, saveJson1);
        }
    }

    /// <summary>
    /// Triangulates the outline with Poly2Mesh and attaches the mesh with the black material. Each
    /// vertex's UV is its x and y, so the texture is laid out in level coordinates instead of being
    /// stretched over each polygon.
    /// </summary>
    void Create_mesh(GameObject tmpGO, List<Vector2> v3v)
    {
        MeshRenderer meshRend = tmpGO.AddComponent<MeshRenderer>();
        MeshFilter meshFilt = tmpGO.AddComponent<MeshFilter>();

        meshRend.material = Resources.Load<Material>("black");

        List<Vector3> v3v1 = new List<Vector3>();
        for (int i = 0; i < v3v.Count; i++)
        {
            v3v1.Add(new Vector3(v3v[i].x, v3v[i].y, 0));
        }

        List<Vector2> uvs = new List<Vector2>();
        Poly2Mesh.Polygon polyg = new Poly2Mesh.Polygon();
        polyg.outside = v3v1;
        Mesh msh = Poly2Mesh.CreateMesh(polyg);

        for (int i = 0; i < msh.vertices.Length; i++)
        {
            uvs.Add(new Vector2(msh.vertices[i].x, msh.vertices[i].y));
        }

        msh.uv = uvs.ToArray();

        meshFilt.mesh = msh;
        meshFilt.mesh.RecalculateBounds();
        meshFilt.mesh.RecalculateNormals();
    }

    /// <summary>
    /// Returns the object whose collider lies under the pointer, or null. A raycast with zero
    /// direction only tests the starting point.
    /// </summary>
    GameObject Get_Clc_GameObject(Vector3 mp)
    {
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 tp = new Vector2(worldPoint.x, worldPoint.y);

        RaycastHit2D hit = Physics2D.Raycast(tp, Vector2.zero);
        if (hit.collider != null)
            return hit.collider.gameObject;
        else
            return null;
    }


    /**
	 * Загрузка уровня
	 * */
    void load_lev(string namelev)
    {
        // On desktop a missing file means nothing is read, so the scene is not built.
        string filePath = folderPath + "/StreamingAssets/Levels/" + namelev + ".levj";

        if (File.Exists(filePath) || mobile_platform())
            {
                string fileData;
                // On mobile, a level with no copy in the persistent folder is read from the
                // packaged streaming assets. A copy appears there once end_game has written one.
                if (mobile_platform() && !File.Exists(filePath))
                {
                    BetterStreamingAssets.Initialize();
                    fileData = BetterStreamingAssets.ReadAllText("/Levels/" + namelev +".levj");
                }
                else
                {
                    fileData = File.ReadAllText(filePath);
                }
                ld = JsonUtility.FromJson<LevelData>(fileData);

                if (mobile_platform() && !File.Exists(filePath))
                {
                    // The packaged copy's best times are replaced with an empty list, so this
                    // device's list starts empty.
                    ld.besttimes = new LevelDBestTimes[0];
                }

                velik1.transform.position = new Vector3(ld.startkoo.x1, ld.startkoo.y1, 0);

                // Update reads this x to zoom the camera in the start level.
                start_velik = ld.startkoo.x1;
                start_velik_y = ld.startkoo.y1;

                for (int i = 0; i < ld.inopas.Length; i++)
                {
                    GameObject ino1 = Instantiate(inoplantos, new Vector3(ld.inopas[i].x1, ld.inopas[i].y1, 0), Quaternion.identity);
                    ino1.name = "VInoplanetos";
                }

                List<List<Vector2>> polys = new List<List<Vector2>>();
                for (int u = 0; u < ld.polys.Length; u++)
                {
                    List<Vector2> points = new List<Vector2>();
                    for (int i = 0; i < ld.polys[u].polyspositions.Length; i++)
                    {
                        points.Add(new Vector2(ld.polys[u].polyspositions[i].x1, ld.polys[u].polyspositions[i].y1));
                    }
                    // Outlines with fewer than three points cannot form a polygon, so they are
                    // skipped.
                    if (points.Count > 2)
                        polys.Add(points);
                }

                for (int u = 0; u < polys.Count; u++)
                {
                    // Each outline becomes its own object, with a collider using the ground
                    // material and a mesh of the same shape.
                    GameObject ground = new GameObject();
                    PolygonCollider2D pc = ground.AddComponent<PolygonCollider2D>();
                    pc.SetPath(0, polys[u].ToArray());
                    pc.sharedMaterial = mat_gr;
                    Create_mesh(ground, polys[u]);
                }

                //PO
                for (int i = 0; i < ld.po.Length; i++)
                {
                    // Each object is loaded by its stored name from Resources/PO and keeps that
                    // name in the scene.
                    GameObject prefab = Resources.Load<GameObject>("PO/" + ld.po[i].name);
                    GameObject po = Instantiate(prefab, new Vector3(ld.po[i].x1, ld.po[i].y1, 0), Quaternion.Euler(0.0f, 0.0f, ld.po[i].angle));
                    po.name = ld.po[i].name;
                }
                // lev10 needs a code. A saved code is applied at once; otherwise one is requested,
                // and Upload applies it when the reply arrives.
                if (namelev == "lev10")
                {
                    if (uset.kod != 0)
                    {
                        lev10_kod(uset.kod);
                    }
                    else
                    {
                        StartCoroutine(Upload("get_kod", "dui=" + dui + "&get_kod=1", "user"));
                    }
                }
             

            }
    }
    /// <summary>
    /// Splits the code into decimal digits, lowest first. It then replaces the objects b5 down to
    /// b1 with the PO/b prefab for the matching digit, at the same position. Example: 12345 gives
    /// digits 5, 4, 3, 2, 1, so b5 shows 5 and b1 shows 1, and b1 through b5 read 12345. Any object
    /// that is not found is skipped.
    /// </summary>
    void lev10_kod(int  kod)
    {
        int pp = Math.Abs(kod);

        int dlina = pp.ToString().Length;
        int[] digits = new int[dlina];
        for (int i = 0; i < dlina; i++)
        {
            digits[i] = pp % 10;
            pp = pp / 10;
        }
        GameObject[] chasi = new GameObject[5];
        chasi[0] = GameObject.Find("b5");
        chasi[1] = GameObject.Find("b4");
        chasi[2] = GameObject.Find("b3");
        chasi[3] = GameObject.Find("b2");
        chasi[4] = GameObject.Find("b1");
        for (int i = 0; i < 5; i++)
        {
            if (chasi[i] != null)
            {
                Vector3 pos = chasi[i].transform.position;
                Destroy(chasi[i]);
                GameObject prefab = Resources.Load<GameObject>("PO/b" + digits[i]);
                Instantiate(prefab, pos, Quaternion.identity);
            }
        }
    }
    /// <summary>
    /// Reloads scene lev2 with the same level parameter.
    /// </summary>
    void again()
    {
        Scenes.Load("lev2",
               "lvl", lvl);
    }

    /// <summary>
    /// The empty parameter makes Start load the start level.
    /// </summary>
    void back()
    {
        Scenes.Load("lev2",
               "lvl", string.Empty);
    }

    /**
	 * Загрузка лучшего времени
	 * 
	 * */
    private IEnumerator Upload( string type, string post, string url)
    {
        // Builds the form from an a=b&c=d string and unescapes each value. Callers must therefore
        // escape any value that could contain & or =, as EndName does.
        WWWForm form = new WWWForm();

        string[] posts = post.Split('&');
        for (int i = 0; i < posts.Length; i++)
        {
            Debug.Log("POSTS_" + i + " " + posts[i]);
            string[] pair = posts[i].Split('=');
            form.AddField(pair[0], Uri.UnescapeDataString(pair[1]));
        }

        Debug.Log("POST: " + post);

        using UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post("http://game-backend.example/velik/" + url + ".php", form);
        yield return www.SendWebRequest();
        // On failure, only the two server best-time tabs show a message to the player; every other
        // request type only logs.
        if (www.isNetworkError || www.isHttpError)
        {
            if (type == "get_bt_myc")
                bt_loading.text = "Sorry! No Internet...";
            if (type == "get_bt_allc")
                bt_loading.text = "Sorry! No Internet...";
            Debug.Log(www.error);
        }
        else
        {
            string answer = www.downloadHandler.text;
            Debug.Log("Otvet: " + answer);

            // After a best time is stored, the "my" tab is refreshed if it is the chosen one, so
            // the new time shows up.
            if (type == "besttime" && uset.bt_type == 1)
            {
                btf_myc();
            }

            // Only a five-character reply is taken as the code, matching the five objects that
            // lev10_kod replaces.
            if (type == "get_kod" && answer.Length == 5)
            {
                int kod;
                int.TryParse(answer, out kod);
                uset.kod = kod;
                save_settings();
                if (lvl == "lev10")
                {
                    lev10_kod(kod);
                }
            }
            // Both list replies hide the loading text, show the list, and pass the parsed times
            // and uset.id to update_list_all.
            if (type == "get_bt_allc")
            {
                bt_loading.enabled = false;
                bt_scroll.SetActive(true);

                LevelDWWWBTs lbt = JsonUtility.FromJson<LevelDWWWBTs>(answer);
                GameObject list = GameObject.FindGameObjectWithTag("BestTimeList");
                list.GetComponent<BestTimesLocalShow>().update_list_all(lbt, uset.id);
            }
            if (type == "get_bt_myc")
            {
                bt_loading.enabled = false;
                bt_scroll.SetActive(true);

                LevelDWWWBTs lbt = JsonUtility.FromJson<LevelDWWWBTs>(answer);
                GameObject list = GameObject.FindGameObjectWithTag("BestTimeList");
                list.GetComponent<BestTimesLocalShow>().update_list_all(lbt, uset.id);

            }
            if (type == "user")
            {
                // The reply has the form id|name. Once the id is saved, Start stops asking for a
                // new one.
                string[] parts = answer.Split('|');

                int id;
                int.TryParse(parts[0], out id);
                uset.id = id;
                uset.name = parts[1];
                uset.dui = dui;
                save_settings();
            }

        }
    }

    /**
	 * Получить настройки
	 * */
	void get_settings(){

        // Settings belong to one device. A file saved with another device identifier is replaced
        // by defaults in memory, which are written at the next save_settings call. A missing file
        // gets defaults written at once. The defaults hold 30 level entries, none marked done.
        string filePath = folderPath + "/StreamingAssets/options.opt";

        if (File.Exists(filePath))
        {
            string fileData = File.ReadAllText(filePath);
            uset = JsonUtility.FromJson<UserSettings>(fileData);

            if (uset.dui != dui)
            {
                print("NE RAVNI!! " + uset.dui + " - " + dui);
                uset = new UserSettings();
                uset.id = 0;
                uset.dui = dui;
                uset.name = "Player";
                uset.bt_type = 0;
                uset.st_x = 0;
                uset.st_y = 0;
                uset.angle = 0;
                uset.sel_lev1 = 0;
                uset.last_lvl = 30;
                uset.kod = 0;
                LevelStat[] lvlst = new LevelStat[30];
                for(int i = 0;i< 30; i++)
                {
                    lvlst[i] = new LevelStat();
                    lvlst[i].t = 0;
                }
                uset.lvlst = lvlst;
            }
        }
        else
        {
            print("Net faila!!! " + filePath);
            uset = new UserSettings();
            uset.id = 0;
            uset.dui = dui;
            uset.name = "Player";
            uset.bt_type = 0;
            uset.st_x = 0;
            uset.st_y = 0;
            uset.angle = 0;
            uset.sel_lev1 = 0;
            uset.kod = 0;
            uset.last_lvl = 30;
            LevelStat[] lvlst = new LevelStat[30];
            for (int i = 0; i < 30; i++)
            {
                lvlst[i] = new LevelStat();
                lvlst[i].t = 0;
            }
            uset.lvlst = lvlst;
            save_settings();
        }

        yourname.text = uset.name;
        print("useT Kod: " + uset.kod);


    }

    /// <summary>
    /// Empty names are ignored. The name is escaped before it goes into the form string, because
    /// Upload splits on &amp; and =.
    /// </summary>
    public void EndName(InputField input)
    {
        if (input.text.Length > 0)
        {
            uset.name = input.text;
            yourname.text = uset.name;
            save_settings();
            StartCoroutine(Upload("change_name", "dui=" + dui + "&chname=" + Uri.EscapeDataString(input.text), "user"));
        }
    }
    /**
	 * Загрука рекламы
	 * */
	void LoadInt()
    {
        string adUnitId = "YOUR_AD_UNIT_ID";

        interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Overwrites the whole settings file with uset as JSON. Every change to uset is persisted
    /// through this method.
    /// </summary>
    void save_settings()
    {
        string filePath = folderPath + "/StreamingAssets/options.opt";

        string saveJson = JsonUtility.ToJson(uset);
        File.WriteAllText(filePath, saveJson);
    }

    /// <summary>
    /// Makes the wheels static and resets play, so the next input in FixedUpdate restarts the
    /// timer.
    /// </summary>
    public void load_lev1()
    {
        rb_kl.bodyType = RigidbodyType2D.Static;
        rb_kr.bodyType = RigidbodyType2D.Static;
        play = 0;
    }
    /**
	 * При сборе инопланет
	 * */
    public void el_inop()
    {
        kol_inopl--;

    }

    /// <summary>
    /// Highlights this tab and saves the choice only if it changed. It then shows ld.besttimes and
    /// game_time from memory, without any request.
    /// </summary>
    void btf_local()
    {
        bt_local.GetComponent<Image>().color = new Color(0.3f, 0.4f, 0.6f, 0.3f);
        bt_myc.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        bt_all.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        if (uset.bt_type != 0)
        {
            uset.bt_type = 0;
            save_settings();
        }
        bt_loading.enabled = false;
        bt_scroll.SetActive(true);
        GameObject list = GameObject.FindGameObjectWithTag("BestTimeList");
        list.GetComponent<BestTimesLocalShow>().update_list(ld.besttimes, game_time);
    }
    /// <summary>
    /// Saves the choice, hides the list behind the loading text and requests this player's times.
    /// Upload shows them when the reply arrives.
    /// </summary>
    void btf_myc()
    {
        bt_myc.GetComponent<Image>().color = new Color(0.3f, 0.4f, 0.6f, 0.3f);
        bt_local.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        bt_all.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        if (uset.bt_type != 1)
        {
            uset.bt_type = 1;
            save_settings();
        }
        bt_scroll.SetActive(false);
        bt_loading.enabled = true;
        StartCoroutine(Upload("get_bt_myc", "dui=" + dui + "&get_by_myc=1&lvlname=" + lvl + "&type=0", "user"));

    }
    /// <summary>
    /// Works the same way as btf_myc, but requests the times of all players.
    /// </summary>
    void btf_all()

    {
        bt_all.GetComponent<Image>().color = new Color(0.3f, 0.4f, 0.6f, 0.3f);
        bt_myc.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        bt_local.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        if (uset.bt_type != 2)
        {
            uset.bt_type = 2;
            save_settings();
        }
        bt_scroll.SetActive(false);
        bt_loading.enabled = true;
        StartCoroutine(Upload("get_bt_allc","dui=" + dui + "&get_by_allc=1&lvlname=" + lvl + "&type=0","user"));
    }

    /// <summary>
    /// Writes friction and bounciness into the shared material assets, so every body using those
    /// materials changes too. rb_kl, rb_kr, rb_telo and mat_gr must be set first.
    /// </summary>
    void set_options()
    {
        rb_kl.sharedMaterial.friction = koleso_tren;
        rb_kr.sharedMaterial.friction = koleso_tren;
        mat_gr.friction = zemlya_tren;

        rb_kl.sharedMaterial.bounciness = koleso_uprug;
        rb_kr.sharedMaterial.bounciness = koleso_uprug;
        mat_gr.bounciness = zemlya_uprug;

        rb_kl.mass = koleso_massa;
        rb_kr.mass = koleso_massa;

        rb_telo.mass = telo_massa;
    }

    /// <summary>
    /// Only in the start level: saves the selector height and telo's position and angle. Start
    /// restores them when the saved x is above 23.
    /// </summary>
    public void save_start_pos()
    {
        if (lvl == "start")
        {
            uset.sel_lev1 = lev_sel_con.transform.position.y;
            print("LEV SEL CON: " + lev_sel_con.transform.position.y);
            uset.st_x = telo.transform.position.x;
            uset.st_y = telo.transform.position.y;
            uset.angle = telo.transform.eulerAngles.z;
            save_settings();
        }
    }
    // Update is called once per frame
    private void Update()
    {
        // In the start level the camera zooms out with horizontal distance from the start point.
        // The size is 1.5 plus half the distance, capped at 13, so 10 units gives 6.5 and the cap
        // is reached at 23 units.
        if (lvl == "start")
        {
            float dist = Mathf.Abs(telo.transform.position.x - start_velik);
            float lindist = 1.5f + (dist / 2);
            if (lindist > 13)
                lindist = 13;
            main_camera.GetComponent<Camera>().orthographicSize = lindist;

            // lev_panel widens as telo nears x = 70: scale 1 at 70, 0.5 at 7.5 units away, and 0
            // at 15 or more.
            float panel_dist = Mathf.Abs(telo.transform.position.x - 70);
            if (panel_dist < 15)
            {
                float panel_scale = (15 - panel_dist) / 15;
                lev_panel.transform.localScale = new Vector3(panel_scale, 1, 1);
            }
            else
            {
                lev_panel.transform.localScale = new Vector3(0, 1, 1);
            }
        }

        bg.transform.position = new Vector3(telo.transform.position.x, telo.transform.position.y, 1);
        main_camera.transform.position = new Vector3(telo.transform.position.x, telo.transform.position.y, -1);
        // Touches are split by screen half. The side is read from Input.mousePosition, not from
        // the touch's own position.
        float halfscreen = Screen.width / 2;
        if (Input.touchCount > 0)
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (Input.mousePosition.x > halfscreen) { pdown = 2; }
                else { pdown = 1; }
            };

        if (Input.touchCount == 1)
            if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.mousePosition.x > halfscreen) { pdown = 2; }
                else { pdown = 1; }
            };
        // Lifting the first touch clears the input.
        if (Input.touchCount > 0)
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                pdown = 0;
            }


    }

    void FixedUpdate()
    {

        // Keyboard axis value, replaced by -1 or 1 while a touch is held.
        float m = Input.GetAxis("Horizontal");
        if (pdown == 1) m = -1;
        if (pdown == 2) m = 1;

        // The first non-zero input starts the run: it starts the timer and makes the wheels
        // dynamic. This cannot happen after a finish.
        if (m != 0 && play == 0 && endgame == 0)
        {

            play = 1;
            start_time = DateTime.Now.Ticks;
            time_text.text = "00:00:00";
            rb_kl.bodyType = RigidbodyType2D.Dynamic;
            rb_kr.bodyType = RigidbodyType2D.Dynamic;
        }

        if (play == 1)
        {
            // Sounds change only when input starts or stops. Stopping switches to the au2 idle
            // loop at half volume. Starting plays au3 once, then loops au4 after au3's length.
            if (m == 0 && edem == 1)
            {
                source.Stop();
                source.volume = 0.5f;
                source.clip = au2;
                source.loop = true;

                source.Play();
                edem = 0;
            }
            if (m != 0 && edem == 0)
            {
                source.Stop();
                source.loop = false;
                source.volume = 1f;
                source.PlayOneShot(au3, 1);
                source.clip = au4;
                source.loop = true;
                source.PlayDelayed(au3.length);
                edem = 1;
            }


            if (endgame == 0)
            {
                string strtime = lvltime(DateTime.Now.Ticks - start_time);
                time_text.text = strtime;

            }
            else
            {
                // After a finish, the wheels are frozen again on every step.
                rb_kl.bodyType = RigidbodyType2D.Static;
                rb_kr.bodyType = RigidbodyType2D.Static;
            }


            // The wheels gain 50 per step, or 500 while rb_kr has not yet reached 400 degrees per
            // second in the driving direction. A positive m makes the wheels' angular velocity
            // more negative.
            float kv1 = kol_velocity;
            if ((rb_kr.angularVelocity > -400 && m > 0) || (rb_kr.angularVelocity < 400 && m < 0))
            {
                kv1 = kol_velocity * 10;
            }

            //Игрок
            float angvel = rb_telo.angularVelocity;
            // Example: from 0 with m = 1, rb_telo goes to 120 on the first step, then 240, which
            // is clamped to 150.
            if (m > 0) { angvel += telo_velocity; }
            if (m < 0) { angvel -= telo_velocity; }
            if (angvel > max_telo_velocity) { angvel = max_telo_velocity; }
            if (angvel < -max_telo_velocity) {angvel = -max_telo_velocity; }
            rb_telo.angularVelocity = angvel;



            //Правое левое
            angvel = rb_kr.angularVelocity;
            // Both wheels get the same change, clamped to plus or minus 5000 degrees per second.
            angvel -= m * kv1;
            if (angvel > max_kol_velocity) { angvel = max_kol_velocity; }
            if (angvel < -max_kol_velocity) { angvel = -max_kol_velocity; }
            rb_kr.angularVelocity = angvel;

            angvel = rb_kl.angularVelocity;
            angvel -= m * kv1;
            if (angvel > max_kol_velocity) { angvel = max_kol_velocity; }
            if (angvel < -max_kol_velocity) { angvel = -max_kol_velocity; }
            rb_kl.angularVelocity = angvel;
        }

    }
}
