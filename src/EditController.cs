/*
 * A Unity level editor for a 2D game. Start reads the level name, wires the UI buttons and calls
 * load_lev, which rebuilds the terrain outlines, start marker, camera, creatures and props from a
 * .levj JSON file or from an older pipe-delimited .lev/.levpo pair. Update turns mouse and
 * keyboard input into edits and keeps its state in shared fields: pointsList, line and poly hold
 * the outline being drawn or selected, while tochka_num, inopl_num and velik_move mark what a left
 * drag moves. Outlines are stored as LineRenderer positions, closed by repeating the first point,
 * and add_point, del_point and add_line keep that list, the collider, the vertex handles and the
 * clickable segment objects in step. save_l writes the scene back as JSON, and Upload posts a
 * saved level or fetches newer levels into the Levels folder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System.Linq;

public class EditController : MonoBehaviour
{
	/// <summary>
	/// Number of vertices placed in the outline being drawn. 0 means no outline is in progress, and
	/// each empty-space left click writes the next vertex at this index.
	/// </summary>
	private int kol_line = 0;
	/// <summary>
	/// Renderer and collider of the outline being drawn or selected. add_point, del_point and
	/// handle drags write into these.
	/// </summary>
	private LineRenderer line;
	/// <summary>
	/// Vertices of that outline. Once it is closed, the last entry repeats the first, so the list
	/// has one more entry than there are handles.
	/// </summary>
	private List<Vector2> pointsList;
	PolygonCollider2D poly;
	/// <summary>
	/// Index into pointsList of the handle being dragged, parsed from its Tochka_ name. -1 when
	/// none is held.
	/// </summary>
	int tochka_num = -1;
	/// <summary>
	/// Set to 1 while a creature, prop or exit is grabbed in inopl_cur, and -1 otherwise. Update
	/// reads it for dragging, rotating and deleting.
	/// </summary>
	int inopl_num = -1;

	public string cur_ins_obj;

	int poly_num = -1;
	/// <summary>
	/// Set to 1 while the start marker is being dragged.
	/// </summary>
	int velik_move = -1;
	/// <summary>
	/// Name of the selected outline object. Empty means nothing is selected.
	/// </summary>
	string mesh_cur = string.Empty;
	/// <summary>
	/// Outline being drawn or selected. btn_del_yes destroys it.
	/// </summary>
	GameObject tmpGO;
	public Text txt_lvl_name;
	public Text txt_instruction;


	public Button btn_new;
	public Button btn_save;
	public Button btn_save_and_play;
	public Button btn_save_as;
	public Button btn_save_as2;
	public Button btn_load;
	public Button del_yes;
	public Button del_no;
	public Button btn_insert;
	public Button btn_insert_po;
	public Button btn_save_to_inet;
	public Button btn_load_from_inet;
	public GameObject load_lev_panel;
	public GameObject save_as_panel;
	public GameObject del_panel;
	public GameObject load_po_panel;

	public InputField save_as_name;

	GameObject tochka;
	GameObject tochka_cur;
	GameObject poly_cur;

	GameObject velik_start;
	GameObject linem;
	GameObject maincamera;
	GameObject inoplanetos;
	GameObject inopl_cur;

	MeshRenderer mr;
	/// <summary>
	/// First vertex of the outline being drawn. A right click appends it again to close the shape.
	/// </summary>
	Vector3 fmp;
	MeshFilter mf;

	List<Vector3> mesh_vert;
	List<Vector2> mesh_uv;
	List<int> mesh_tris;
	/// <summary>
	/// Last cursor position in world space. It is the origin for drag deltas and for middle-button
	/// panning.
	/// </summary>
	float st_x;
	float st_y;
	/// <summary>
	/// Running sum of start, vertex and prop coordinates, added up by the JSON branch of load_lev
	/// and sent along with uploads.
	/// </summary>
	float lvl_hash;

	int conv_type;

	string lvl;
	string cur_lev_name = string.Empty;
	/// <summary>
	/// Set to 1 in insert mode, where the next left click instantiates the resource named in
	/// cur_ins_obj.
	/// </summary>
	public int inseri = 0;

	// Use this for initialization
	void Start()
	{
		// The level name arrives as the scene parameter "lvl" and also serves as the current save
		// name.
		lvl = Scenes.getParam("lvl");
		cur_lev_name = lvl;

		btn_load.onClick.AddListener(btn_load_clk);
		btn_load_from_inet.onClick.AddListener(btn_load_from_inet_clk);
		btn_save_to_inet.onClick.AddListener(btn_save_to_inet_clk);
		btn_insert.onClick.AddListener(insert_inoplanetos);
		btn_insert_po.onClick.AddListener(insert_po);
		del_yes.onClick.AddListener(btn_del_yes);
		del_no.onClick.AddListener(btn_del_no);
		btn_new.onClick.AddListener(make_new_lvl);

		btn_save_as.onClick.AddListener(btn_save_as_clk);
		btn_save_as2.onClick.AddListener(btn_save_as_clk2);
		btn_save.onClick.AddListener(() => { save_l(cur_lev_name, 0); });
		btn_save_and_play.onClick.AddListener(() => { save_l(cur_lev_name, 1); });


		// The camera, prefabs and start marker are looked up before load_lev runs, because it
		// positions and instantiates them.
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
		tochka = Resources.Load<GameObject>("Tochka");
		linem = Resources.Load<GameObject>("LineM");
		velik_start = GameObject.FindGameObjectWithTag("Start");
		inoplanetos = Resources.Load<GameObject>("VInoplanetos");

		load_lev(cur_lev_name);
	}


	/// <summary>
	/// Uploads the level as last saved to disk, not the scene as it stands, so unsaved edits are
	/// not sent. Names of zero or one character get a prompt to save first.
	/// </summary>
	private void btn_save_to_inet_clk()
	{
		Debug.Log("Klinnuli");
		if (cur_lev_name.Length > 1)
		{
			txt_instruction.text = "Сохраняем...";
			Debug.Log("Klinnuli dalee");
			string pth = Application.dataPath + "/StreamingAssets/Levels/" + cur_lev_name + ".levj";

			if (File.Exists(pth))
			{
				string jsonData = File.ReadAllText(pth);
				Debug.Log("Klinnuli dalee startkorukure");
				// Upload splits this key=value string into the form fields lvl_name1, lvl and
				// hash.
				StartCoroutine(Upload("save_lev", "lvl_name1=" + cur_lev_name + "&lvl=" + jsonData + "&hash=" + lvl_hash, "YOUR_ENDPOINT"));
			}
		}
		else
		{
			txt_instruction.text = "Сначала сохрани на ПК!";
		}
	}

	/// <summary>
	/// Requests levels newer than the time stored in the inettime file. If the file is missing or
	/// its text does not parse as an int, lasttime stays 0.
	/// </summary>
	private void btn_load_from_inet_clk()
	{
		txt_instruction.text = "Загружаем...";
		string pth = Application.dataPath + "/StreamingAssets/inettime";
		int lasttime;
		if (File.Exists(pth))
		{
			string readdata = File.ReadAllText(pth);
			int.TryParse(readdata, out lasttime);
		}
		else
		{
			lasttime = 0;
		}

		StartCoroutine(Upload("get_lev", "get_lev=1&lasttime=" + lasttime.ToString("F0"), "YOUR_ENDPOINT"));
	}

	/// <summary>
	/// Posts the given fields and handles the reply by type. save_lev only reports success. get_lev
	/// stores the reply's first piece as the new inettime and writes each later piece as a level
	/// file. The request is disposed when the coroutine ends.
	/// </summary>
	IEnumerator Upload(string type, string post, string url)
	{
		WWWForm form = new WWWForm();
		// Each pair must contain '='. A piece without one makes pair[1] go out of range.
		string[] posts = post.Split(new string[] { "&" }, System.StringSplitOptions.None);
		for (int i = 0; i < posts.Length; i++)
		{
			Debug.Log("POSTS_" + i + " " + posts[i]);
			string[] pair = posts[i].Split(new string[] { "=" }, System.StringSplitOptions.None);

			form.AddField(pair[0], pair[1]);
		}
		Debug.Log("POST: " + post);
		using UnityWebRequest www = UnityWebRequest.Post("http://levels.example/velik/" + url + ".php", form);
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			txt_instruction.text = "Нет инетааа...";
			Debug.Log(www.error);
		}
		else
		{
			string From_Server = www.downloadHandler.text;
			Debug.Log(From_Server);

			if (type == "save_lev")
			{
				txt_instruction.text = "Сохранено";

			}

			if (type == "get_lev")
			{
				// Reply layout is time|||name|json|||name|json and so on. Split returns at least
				// one piece, so data[0] exists and is written even when the reply is empty.
				string[] data = From_Server.Split(new string[] { "|||" }, System.StringSplitOptions.None);

				string pth = Application.dataPath + "/StreamingAssets/inettime";
				File.WriteAllText(pth, data[0]);

				if (data.Length > 1)
				{
					for (int i = 1; i < data.Length; i++)
					{
						// entry[0] is the level name and entry[1] its JSON text.
						string[] entry = data[i].Split(new string[] { "|" }, System.StringSplitOptions.None);

						string levelsDir = Application.dataPath + "/StreamingAssets/Levels/";
						string pth2 = levelsDir + entry[0] + ".levj";
						// A name such as "../x" resolves outside Levels, so that entry is skipped
						// rather than written.
						if (!IsInsideFolder(levelsDir, pth2))
						{
							Debug.Log("Skip level: " + entry[0]);
							continue;
						}
						File.WriteAllText(pth2, entry[1]);
					}

				}

				txt_instruction.text = "Загружено!!!";
			}


		}
	}

	/// <summary>
	/// Resolves both paths to absolute form and checks the prefix. The trailing separator stops a
	/// sibling folder such as .../Levels2/a.levj from passing as inside .../Levels. Ordinal
	/// comparison makes the check case-sensitive.
	/// </summary>
	private static bool IsInsideFolder(string baseDir, string path)
	{
		string fullBase = Path.GetFullPath(baseDir);
		if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			fullBase += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(fullBase, System.StringComparison.Ordinal);
	}

	/// <summary>
	/// Shows or hides the prop picker panel.
	/// </summary>
	void insert_po()
	{
		if (load_po_panel.activeSelf)
		{
			load_po_panel.SetActive(false);
		}
		else
		{
			load_po_panel.SetActive(true);
		}
	}

	/// <summary>
	/// Enters insert mode for a resource path. On placement a "PO/" prefix is stripped from the
	/// instance name, so save_l stores the bare name and load_lev finds it again through "PO/" +
	/// name.
	/// </summary>
	public void insert_po_btn(string poname)
	{
		cur_ins_obj = poname;
		inseri = 1;
		load_po_panel.SetActive(false);
	}

	/// <summary>
	/// Enters insert mode for creatures. A right click leaves it.
	/// </summary>
	void insert_inoplanetos()
	{
		cur_ins_obj = "VInoplanetos";
		inseri = 1;
		txt_instruction.text = "Тыкай мышкой, где будут инопланетосы. Правая кнопка отмена...";
	}

	/// <summary>
	/// Clears the scene to an empty level by destroying outlines, creatures, props and exits. The
	/// start marker moves to the camera centre and keeps its depth. The name is cleared, so the
	/// next Save goes through save_l to the save-as panel.
	/// </summary>
	void make_new_lvl()
	{
		DeSelcet_mesh();
		GameObject[] meshes = GameObject.FindGameObjectsWithTag("NMesh");
		for (int i = 0; i < meshes.Length; i++)
		{
			Destroy(meshes[i]);
		}
		GameObject[] mls = GameObject.FindGameObjectsWithTag("appl");
		for (int i = 0; i < mls.Length; i++)
		{
			Destroy(mls[i]);
		}
		mls = GameObject.FindGameObjectsWithTag("PO").Concat(GameObject.FindGameObjectsWithTag("exit")).ToArray();
		for (int i = 0; i < mls.Length; i++)
		{
			Destroy(mls[i]);
		}

		velik_start.transform.position = new Vector3(maincamera.transform.position.x, maincamera.transform.position.y, velik_start.transform.position.z);
		cur_lev_name = string.Empty;
		txt_lvl_name.text = "Level Name: " + cur_lev_name;
	}

	void btn_del_no()
	{
		del_panel.SetActive(false);
	}

	/// <summary>
	/// Deletes the selected outline held in tmpGO. DeSelcet_mesh then clears tmpGO and removes its
	/// handles and segments.
	/// </summary>
	void btn_del_yes()
	{
		Destroy(tmpGO);
		DeSelcet_mesh();
		del_panel.SetActive(false);
	}

	void btn_load_clk()
	{
		if (load_lev_panel.activeSelf)
		{
			load_lev_panel.SetActive(false);
		}
		else
		{
			load_lev_panel.SetActive(true);
		}

	}

	void btn_save_as_clk()
	{
		if (save_as_panel.activeSelf)
		{
			save_as_panel.SetActive(false);
		}
		else
		{
			save_as_panel.SetActive(true);
		}
	}

	/// <summary>
	/// Names must be longer than three characters, and shorter input does nothing. Type 2 makes
	/// save_l close the panel.
	/// </summary>
	void btn_save_as_clk2()
	{
		string lname = save_as_name.text;
		if (lname.Length > 3)
		{
			save_l(lname, 2);
			cur_lev_name = lname;
		}
	}

	/// <summary>
	/// Rebuilds a level from disk, preferring .levj JSON over .lev. The JSON branch returns before
	/// .levpo is read, so .levpo props load only for the old format; JSON carries them in its po
	/// array. An empty name starts a new level. A name with neither file only logs an error.
	/// </summary>
	void load_lev(string namelev)
	{
		if (namelev.Length < 1)
		{
			make_new_lvl();
			return;
		}

		string pth = Application.dataPath + "/StreamingAssets/Levels/" + namelev + ".lev";
		string pthj = Application.dataPath + "/StreamingAssets/Levels/" + namelev + ".levj";
		string pthpo = Application.dataPath + "/StreamingAssets/Levels/" + namelev + ".levpo";

		cur_lev_name = namelev;
		txt_lvl_name.text = "Level Name: " + cur_lev_name;
		if (File.Exists(pthj))
		{
			string jsonread = System.IO.File.ReadAllText(pthj);

			LevelData jsonData = JsonUtility.FromJson<LevelData>(jsonread);

			GameObject newstart = GameObject.FindGameObjectWithTag("Start");
			newstart.transform.position = new Vector3(jsonData.startkoo.x1, jsonData.startkoo.y1, 0);

			lvl_hash = lvl_hash + jsonData.startkoo.x1 + jsonData.startkoo.y1;

			maincamera.transform.position = new Vector3(jsonData.camerakoo.x1, jsonData.camerakoo.y1, maincamera.transform.position.z);
			maincamera.GetComponent<Camera>().orthographicSize = jsonData.camerakoo.size;


			for (int i = 0; i < jsonData.inopas.Length; i++)
			{
				Instantiate(inoplanetos, new Vector3(jsonData.inopas[i].x1, jsonData.inopas[i].y1, 0), Quaternion.identity);
			}

			List<List<Vector2>> allvect = new List<List<Vector2>>();
			for (int i = 0; i < jsonData.polys.Length; i++)
			{

				List<Vector2> newvect = new List<Vector2>();
				for (int j = 0; j < jsonData.polys[i].polyspositions.Length; j++)
				{

					newvect.Add(new Vector2(jsonData.polys[i].polyspositions[j].x1, jsonData.polys[i].polyspositions[j].y1));
					lvl_hash = lvl_hash + jsonData.polys[i].polyspositions[j].x1 + jsonData.polys[i].polyspositions[j].y1;
				}

				// Outlines with fewer than three vertices cannot enclose an area and are dropped.
				// Later outlines then shift down in Mesh_ numbering.
				if (newvect.Count > 2)
				{
					allvect.Add(newvect);
				}
			}

			// Each outline becomes a Mesh_i object with a collider for clicks and a green
			// LineRenderer. The first vertex is appended again so the drawn line closes, which is
			// the layout Select_mesh and save_l expect.
			for (int i = 0; i < allvect.Count; i++)
			{
				GameObject tmpm = new GameObject();
				tmpm.name = "Mesh_" + i;
				tmpm.tag = "NMesh";
				PolygonCollider2D polyc = tmpm.AddComponent<PolygonCollider2D>();
				polyc.SetPath(0, allvect[i].ToArray());
				LineRenderer tmpl = tmpm.AddComponent<LineRenderer>();

				// Width scales with zoom. An orthographic size of 8 gives 8 × 0.05 / 8 = 0.05
				// world units.
				float lw = maincamera.GetComponent<Camera>().orthographicSize * 0.05f / 8;
				tmpl.positionCount = 0;
				tmpl.startWidth = lw;
				tmpl.endWidth = lw;
				tmpl.startColor = Color.green;
				tmpl.endColor = Color.green;
				tmpl.useWorldSpace = true;

				pointsList = new List<Vector2>();
				for (int j = 0; j < allvect[i].Count; j++)
				{
					pointsList.Add(allvect[i][j]);
					tmpl.positionCount = pointsList.Count;
					tmpl.SetPosition(j, pointsList[j]);
				}
				pointsList.Add(allvect[i][0]);
				tmpl.positionCount = pointsList.Count;
				tmpl.SetPosition(tmpl.positionCount - 1, pointsList[tmpl.positionCount - 1]);
			}

			update_line_width();

			for (int i = 0; i < jsonData.po.Length; i++)
			{
				// Props are loaded from Resources under PO/ by their saved name. The instance is
				// renamed to that name, dropping Unity's "(Clone)" suffix, so a later save writes
				// the same name.
				GameObject prefab = Resources.Load<GameObject>("PO/" + jsonData.po[i].name);
				GameObject po = Instantiate(prefab, new Vector3(jsonData.po[i].x1, jsonData.po[i].y1, 0), Quaternion.Euler(0, 0, jsonData.po[i].angle));
				lvl_hash = lvl_hash + jsonData.po[i].x1 + jsonData.po[i].y1;
				po.name = jsonData.po[i].name;
			}

			Debug.Log("Zagrujeni s JSON: " + lvl_hash);
			return;
		}
		else if (File.Exists(pth))
		{
			string readOut = System.IO.File.ReadAllText(pth);
			// Old format has sections split by |1|: start as x|2|y, camera as x|2|y|2|size,
			// creatures as x|3|y joined by |2|, then one section per outline with vertices in the
			// same x|3|y form.
			string[] data = readOut.Split(new string[] { "|1|" }, System.StringSplitOptions.None);
			string[] sdata = data[0].Split(new string[] { "|2|" }, System.StringSplitOptions.None);
			float newstartkoox = 0;
			// A value that fails to parse becomes 0.
			float.TryParse(sdata[0], out newstartkoox);
			float newstartkooy = 0;
			float.TryParse(sdata[1], out newstartkooy);

			GameObject newstart = GameObject.FindGameObjectWithTag("Start");
			newstart.transform.position = new Vector3(newstartkoox, newstartkooy, 0);

			string[] dd = data[1].Split(new string[] { "|2|" }, System.StringSplitOptions.None);
			float newccaox = 0;
			float.TryParse(dd[0], out newccaox);
			float newccaoy = 0;
			float.TryParse(dd[1], out newccaoy);
			float newccaosize = 0;
			float.TryParse(dd[2], out newccaosize);

			maincamera.transform.position = new Vector3(newccaox, newccaoy, maincamera.transform.position.z);
			maincamera.GetComponent<Camera>().orthographicSize = newccaosize;

			// An empty third section means the level has no creatures.
			if (data[2] != string.Empty)
			{
				string[] idata = data[2].Split(new string[] { "|2|" }, System.StringSplitOptions.None);
				for (int i = 0; i < idata.Length; i++)
				{
					string[] dds = idata[i].Split(new string[] { "|3|" }, System.StringSplitOptions.None);
					Debug.Log("inopiki" + idata[i]);

					float newinopix = 0;
					float.TryParse(dds[0], out newinopix);
					float newinopiy = 0;
					float.TryParse(dds[1], out newinopiy);


					Instantiate(inoplanetos, new Vector3(newinopix, newinopiy, 0), Quaternion.identity);
				}
			}

			List<List<Vector2>> allvect = new List<List<Vector2>>();
			for (int i = 3; i < data.Length; i++)
			{
				if (data[i] != string.Empty)
				{
					Debug.Log("LVL" + i + ": " + data[i]);
					string[] idata2 = data[i].Split(new string[] { "|2|" }, System.StringSplitOptions.None);
					List<Vector2> tmpv3 = new List<Vector2>();
					for (int j = 0; j < idata2.Length; j++)
					{
						Debug.Log("V3S" + j + ": " + idata2[j]);
						string[] dds = idata2[j].Split(new string[] { "|3|" }, System.StringSplitOptions.None);

						float newinopix = 0;
						float.TryParse(dds[0], out newinopix);
						float newinopiy = 0;
						float.TryParse(dds[1], out newinopiy);

						tmpv3.Add(new Vector2(newinopix, newinopiy));
					}

					if (tmpv3.Count > 2)
					{
						allvect.Add(tmpv3);
					}
				}
			}

			for (int i = 0; i < allvect.Count; i++)
			{
				GameObject tmpm = new GameObject();
				tmpm.name = "Mesh_" + i;
				tmpm.tag = "NMesh";
				PolygonCollider2D polyc = tmpm.AddComponent<PolygonCollider2D>();
				polyc.SetPath(0, allvect[i].ToArray());
				LineRenderer tmpl = tmpm.AddComponent<LineRenderer>();

				float lw = maincamera.GetComponent<Camera>().orthographicSize * 0.05f / 8;
				tmpl.material = new Material(Shader.Find("Particles/Additive"));
				tmpl.positionCount = 0;
				tmpl.startWidth = lw;
				tmpl.endWidth = lw;
				tmpl.startColor = Color.green;
				tmpl.endColor = Color.green;
				tmpl.useWorldSpace = true;

				pointsList = new List<Vector2>();
				for (int j = 0; j < allvect[i].Count; j++)
				{
					pointsList.Add(allvect[i][j]);
					tmpl.positionCount = pointsList.Count;
					tmpl.SetPosition(j, pointsList[j]);
				}
				pointsList.Add(allvect[i][0]);
				tmpl.positionCount = pointsList.Count;
				tmpl.SetPosition(tmpl.positionCount - 1, pointsList[tmpl.positionCount - 1]);

			}

			update_line_width();

		}
		else
		{
			Debug.LogError("File not found");
			return;
		}

		// .levpo holds one prop per |1| record, written as name|2|x|2|y|2|angle, with the angle in
		// degrees about z.
		if (File.Exists(pthpo))
		{
			string readOut = System.IO.File.ReadAllText(pthpo);
			string[] data = readOut.Split(new string[] { "|1|" }, System.StringSplitOptions.None);
			for (int i = 0; i < data.Length; i++)
			{
				string[] dds = data[i].Split(new string[] { "|2|" }, System.StringSplitOptions.None);

				float newinopix = 0;
				float.TryParse(dds[1], out newinopix);
				float newinopiy = 0;
				float.TryParse(dds[2], out newinopiy);

				float newangle = 0;
				float.TryParse(dds[3], out newangle);

				GameObject prefab = Resources.Load<GameObject>("PO/" + dds[0]);
				GameObject po = Instantiate(prefab, new Vector3(newinopix, newinopiy, 0), Quaternion.Euler(0, 0, newangle));
				po.name = dds[0];
			}

		}


	}


	/// <summary>
	/// Inserts a vertex at pnum, the end index of the clicked segment, so it lands between pnum-1
	/// and pnum. For example, clicking LineM_3 puts the new point at index 3. The collider, line,
	/// handles and segments are then rebuilt from pointsList.
	/// </summary>
	void add_point(int pnum, Vector3 mp)
	{
		Debug.Log("Add Point " + pnum);
		pointsList.Insert(pnum, new Vector2(mp.x, mp.y));
		poly.SetPath(0, pointsList.ToArray());

		List<Vector3> tmpv3 = new List<Vector3>();
		for (int i = 0; i < pointsList.Count; i++)
		{
			tmpv3.Add(new Vector3(pointsList[i].x, pointsList[i].y, 0));
		}
		line.positionCount = pointsList.Count;
		line.SetPositions(tmpv3.ToArray());

		del_points();
		// Count - 1 skips the closing duplicate, so each handle maps to exactly one vertex index.
		for (int i = 0; i < pointsList.Count - 1; i++)
		{
			GameObject krug = Instantiate(tochka, new Vector3(pointsList[i].x, pointsList[i].y, -1), Quaternion.identity);
			krug.name = "Tochka_" + i;
		}
		add_line();
	}

	/// <summary>
	/// Removes vertex pnum and rebuilds everything as add_point does. tochka_num is reset because
	/// the dragged handle no longer exists.
	/// </summary>
	void del_point(int pnum)
	{
		Debug.Log("Del Point " + pnum);

		pointsList.RemoveAt(pnum);
		poly.SetPath(0, pointsList.ToArray());

		List<Vector3> tmpv3 = new List<Vector3>();
		for (int i = 0; i < pointsList.Count; i++)
		{
			tmpv3.Add(new Vector3(pointsList[i].x, pointsList[i].y, 0));
		}
		line.positionCount = pointsList.Count;
		line.SetPositions(tmpv3.ToArray());

		del_points();
		for (int i = 0; i < pointsList.Count - 1; i++)
		{
			GameObject krug = Instantiate(tochka, new Vector3(pointsList[i].x, pointsList[i].y, -1), Quaternion.identity);
			krug.name = "Tochka_" + i;
		}

		add_line();

		tochka_num = -1;
	}

	/// <summary>
	/// Replaces the clickable segment objects of the current line. Each LineM_i sits at the
	/// midpoint of positions i-1 and i, is stretched along its y axis to the segment length and is
	/// turned to match the segment.
	/// </summary>
	void add_line()
	{
		del_lines();
		int lvct = line.positionCount;
		for (int i = 1; i < lvct; i++)
		{
			float x = (line.GetPosition(i).x + line.GetPosition(i - 1).x) / 2;
			float y = (line.GetPosition(i).y + line.GetPosition(i - 1).y) / 2;


			GameObject tmpline = Instantiate(linem, new Vector3(x, y, 0), Quaternion.identity);
			float newlinel = Mathf.Sqrt((line.GetPosition(i).x - line.GetPosition(i - 1).x) * (line.GetPosition(i).x - line.GetPosition(i - 1).x) +
			(line.GetPosition(i).y - line.GetPosition(i - 1).y) * (line.GetPosition(i).y - line.GetPosition(i - 1).y));

			tmpline.transform.localScale = new Vector3(0.1f, newlinel, 0);

			// Atan gives -90 to 90 degrees, and adding 90 turns the prefab's y axis onto the
			// segment. For example, (0,0) to (2,2) gives midpoint (1,1), length 2.83, atan 45° and
			// rotation 135°. A vertical segment has an infinite ratio, so Atan gives ±90° and the
			// result stays vertical.
			float angle = Mathf.Atan((line.GetPosition(i).y - line.GetPosition(i - 1).y) / (line.GetPosition(i).x - line.GetPosition(i - 1).x));
			angle = 180 * angle / Mathf.PI + 90;
			tmpline.transform.rotation = Quaternion.Euler(0, 0, angle);
			tmpline.name = "LineM_" + i;
		}
		update_line_width();
	}

	/// <summary>
	/// Saves the scene as JSON to Levels/lname.levj, or opens the save-as panel when the name is
	/// empty. Type 1 also requests the play scene Lev2 with the name, and type 2 closes the save-as
	/// panel. The pipe-delimited text built alongside follows the .lev layout and goes only to the
	/// debug log.
	/// </summary>
	void save_l(string lname, int type)
	{
		Debug.Log("LNAME: " + lname);
		if (lname.Length < 1)
		{
			btn_save_as_clk();
			return;
		}
		string pth = Application.dataPath + "/StreamingAssets/Levels/" + lname + ".levj";

		LevelData objData = new LevelData();

		string jsonData = JsonUtility.ToJson(objData);
		Debug.Log(jsonData);

		cur_lev_name = lname;
		txt_lvl_name.text = "Level Name: " + cur_lev_name;

		string newlvl = velik_start.transform.position.x + "|2|" + velik_start.transform.position.y + "|1|";

		objData.startkoo = new LevelDStartKoo();
		objData.startkoo.x1 = velik_start.transform.position.x;
		objData.startkoo.y1 = velik_start.transform.position.y;

		newlvl += maincamera.transform.position.x + "|2|" + maincamera.transform.position.y + "|2|" + maincamera.GetComponent<Camera>().orthographicSize + "|1|";
		objData.camerakoo = new LevelDCameraKoo();
		objData.camerakoo.x1 = maincamera.transform.position.x;
		objData.camerakoo.y1 = maincamera.transform.position.y;
		objData.camerakoo.size = maincamera.GetComponent<Camera>().orthographicSize;


		GameObject[] vinopos = GameObject.FindGameObjectsWithTag("appl");
		int vct = vinopos.Length;

		objData.inopas = new LevelDInopas[vct];
		for (int i = 0; i < vct; i++)
		{
			objData.inopas[i] = new LevelDInopas();
			objData.inopas[i].x1 = vinopos[i].transform.position.x;
			objData.inopas[i].y1 = vinopos[i].transform.position.y;
			newlvl += vinopos[i].transform.position.x + "|3|" + vinopos[i].transform.position.y;
			if (i < vct - 1)
			{
				newlvl += "|2|";

			}
		}
		newlvl += "|1|";
		Debug.Log(newlvl);
		GameObject[] allmesh = GameObject.FindGameObjectsWithTag("NMesh");
		int mvct = allmesh.Length;
		objData.polys = new LevelDPolys[mvct];
		for (int i = 0; i < mvct; i++)
		{
			// Positions include the closing duplicate, so vpos - 1 are stored. A square drawn as 5
			// positions saves 4 vertices, and load_lev appends the closing one again.
			int vpos = allmesh[i].GetComponent<LineRenderer>().positionCount;
			objData.polys[i] = new LevelDPolys();
			objData.polys[i].polyspositions = new LevelDPolysPositions[vpos - 1];
			for (int j = 0; j < vpos - 1; j++)
			{
				objData.polys[i].polyspositions[j] = new LevelDPolysPositions();
				objData.polys[i].polyspositions[j].x1 = allmesh[i].GetComponent<LineRenderer>().GetPosition(j).x;
				objData.polys[i].polyspositions[j].y1 = allmesh[i].GetComponent<LineRenderer>().GetPosition(j).y;
				newlvl += allmesh[i].GetComponent<LineRenderer>().GetPosition(j).x + "|3|" + allmesh[i].GetComponent<LineRenderer>().GetPosition(j).y;
				if (j < vpos - 2)
				{
					newlvl += "|2|";

				}
			}
			if (i < mvct - 1)
			{
				newlvl += "|1|";
			}
		}


		string tmppo = string.Empty;

		GameObject[] exitss = GameObject.FindGameObjectsWithTag("exit");
		if (exitss.Length > 0)
		{
			for (int i = 0; i < exitss.Length; i++)
			{
				tmppo += exitss[i].name + "|2|" + exitss[i].transform.position.x + "|2|" + exitss[i].transform.position.y + "|2|" + exitss[i].transform.eulerAngles.z;
				if (i < exitss.Length - 1)
				{
					tmppo += "|1|";
				}
			}
			Debug.Log(tmppo);
		}

		// Props and exits share the po array, and load_lev loads both by name from PO/.
		exitss = GameObject.FindGameObjectsWithTag("PO").Concat(exitss).ToArray();
		objData.po = new LevelDPO[exitss.Length];
		if (exitss.Length > 0)
		{
			for (int i = 0; i < exitss.Length; i++)
			{
				objData.po[i] = new LevelDPO();
				objData.po[i].name = exitss[i].name;
				objData.po[i].x1 = exitss[i].transform.position.x;
				objData.po[i].y1 = exitss[i].transform.position.y;
				objData.po[i].angle = exitss[i].transform.eulerAngles.z;
				tmppo += exitss[i].name + "|2|" + exitss[i].transform.position.x + "|2|" + exitss[i].transform.position.y + "|2|" + exitss[i].transform.eulerAngles.z;
				if (i < exitss.Length - 1)
				{
					tmppo += "|1|";
				}
			}

			Debug.Log(tmppo);
		}

		if (type == 1)
		{
			Scenes.Load("Lev2", "lvl", lname);
		}

		if (type == 2)
		{
			save_as_panel.SetActive(false);
		}

		string newjsonData = JsonUtility.ToJson(objData);
		System.IO.File.WriteAllText(pth, newjsonData);



	}

	/// <summary>
	/// Clears the selection and ends any outline in progress, then removes handles and segment
	/// objects.
	/// </summary>
	void DeSelcet_mesh()
	{
		mesh_cur = string.Empty;
		tmpGO = null;
		kol_line = 0;
		del_lines();
		del_points();
	}

	/// <summary>
	/// Selects an outline: its LineRenderer and collider become line and poly, and pointsList is
	/// rebuilt from the line positions, closing duplicate included. A Tochka_i handle is made at z
	/// -1 for each vertex except that duplicate.
	/// </summary>
	void Select_mesh(GameObject go)
	{
		Debug.Log("Mesh SELECTED");
		mesh_cur = go.name;
		tmpGO = go;
		line = tmpGO.GetComponent<LineRenderer>();
		poly = tmpGO.GetComponent<PolygonCollider2D>();
		pointsList = new List<Vector2>();
		for (int i = 0; i < line.positionCount; i++)
		{
			pointsList.Add(new Vector2(line.GetPosition(i).x, line.GetPosition(i).y));
			if (i != line.positionCount - 1)
			{
				GameObject krug = Instantiate(tochka, new Vector3(line.GetPosition(i).x, line.GetPosition(i).y, -1), Quaternion.identity);
				krug.name = "Tochka_" + i;
			}
		}
		update_line_width();
	}
	void del_lines()
	{
		GameObject[] allline = GameObject.FindGameObjectsWithTag("LineM");
		for (int i = 0; i < allline.Length; i++)
		{
			Destroy(allline[i]);
		}
	}

	void del_points()
	{

		GameObject[] allc = GameObject.FindGameObjectsWithTag("krug");
		for (int i = 0; i < allc.Length; i++)
		{
			Destroy(allc[i]);
		}
	}

	/// <summary>
	/// Triangulates mesh_vert through Poly2Mesh.CreateMesh and gives each vertex a UV equal to its
	/// x and y, so texture coordinates follow positions one to one.
	/// </summary>
	void Create_mesh()
	{
		Mesh mm = Poly2Mesh.CreateMesh(new Poly2Mesh.Polygon { outside = mesh_vert });
		mesh_uv = new List<Vector2>();
		for (int i = 0; i < mm.vertices.Length; i++)
		{
			mesh_uv.Add(new Vector2(mm.vertices[i].x, mm.vertices[i].y));
		}
		mm.uv = mesh_uv.ToArray();
		mf.mesh = mm;
		mf.mesh.RecalculateBounds();
		mf.mesh.RecalculateNormals();
	}

	/// <summary>
	/// Rescales editor visuals to the zoom. Outline width is 0.05, handle size 0.3 and segment
	/// thickness 0.1, each multiplied by orthographicSize / 8. Segment length on y is kept.
	/// </summary>
	void update_line_width()
	{
		float kof = maincamera.GetComponent<Camera>().orthographicSize * 0.05f / 8;
		GameObject[] alllr = GameObject.FindGameObjectsWithTag("NMesh");
		for (int i = 0; i < alllr.Length; i++)
		{
			alllr[i].GetComponent<LineRenderer>().endWidth = kof;
			alllr[i].GetComponent<LineRenderer>().startWidth = kof;
		}

		float kof2 = maincamera.GetComponent<Camera>().orthographicSize * 0.3f / 8;

		alllr = GameObject.FindGameObjectsWithTag("krug");
		for (int i = 0; i < alllr.Length; i++)
		{
			alllr[i].transform.localScale = new Vector3(kof2, kof2, kof2);
		}

		float kofl = maincamera.GetComponent<Camera>().orthographicSize * 0.1f / 8;

		alllr = GameObject.FindGameObjectsWithTag("LineM");
		for (int i = 0; i < alllr.Length; i++)
		{
			alllr[i].transform.localScale = new Vector3(kofl, alllr[i].transform.localScale.y, 0);
		}

	}

	/// <summary>
	/// Returns the object whose collider lies under the cursor, using a raycast with zero direction
	/// that tests just that point. The cursor is read from Input.mousePosition, not from mp.
	/// </summary>
	GameObject Get_Clc_GameObject(Vector3 mp)
	{
		Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 pos = new Vector2(p.x, p.y);
		RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
		if (hit.collider != null)
		{
			Debug.Log("ETO: " + hit.collider.gameObject.name);
			return hit.collider.gameObject;
		}
		return null;
	}
	// Update is called once per frame
	void Update()
	{
		// All editing input is skipped on Android.
		if (Application.platform == RuntimePlatform.Android)
		{
			return;
		}

		// A grabbed object turns 0.5 degrees per frame while a horizontal key is held.
		if (inopl_num > 0)
		{
			if (Input.GetAxis("Horizontal") > 0)
			{
				inopl_cur.transform.eulerAngles = new Vector3(0, 0, inopl_cur.transform.eulerAngles.z + 0.5f);
			}

			if (Input.GetAxis("Horizontal") < 0)
			{
				inopl_cur.transform.eulerAngles = new Vector3(0, 0, inopl_cur.transform.eulerAngles.z - 0.5f);
			}

		}

		// Each scroll step changes the ortho size by one whole unit, and zooming in stops once it
		// is 1 or less. Line and handle widths are then rescaled, and the rest of the frame's
		// input is skipped.
		if (Input.GetAxis("Mouse ScrollWheel") > 0f)
		{
			if (maincamera.GetComponent<Camera>().orthographicSize > 1)
			{
				maincamera.GetComponent<Camera>().orthographicSize--;
			}
			update_line_width();
			return;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
		{
			maincamera.GetComponent<Camera>().orthographicSize++;
			update_line_width();
			return;
		}


		// Delete first removes a grabbed object. Otherwise it deletes a dragged handle's vertex,
		// or else asks through del_panel whether to delete the selected outline.
		if (Input.GetKeyDown("delete"))
		{
			if (inopl_num > 0)
			{
				Destroy(inopl_cur);
				return;
			}

			if (tochka_num > 0)
			{
				del_point(tochka_num);
			}
			else
			{
				del_panel.SetActive(true);
			}
			return;
		}

		// A middle-button press stores the pan origin.
		if (Input.GetMouseButtonDown(2))
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			st_x = p.x;
			st_y = p.y;
		}

		// A right click leaves insert mode first. Only when not inserting does it close an
		// outline.
		if (Input.GetMouseButtonDown(1))
		{
			if (inseri == 1)
			{
				inseri = 0;
				txt_instruction.text = "Инструкция...";
				return;

			}
			// A right click while drawing closes the outline by appending the first clicked point
			// (fmp) again. With three or fewer positions after closing (two vertices or fewer), the
			// shape is thrown away.
			if (kol_line > 0)
			{
				pointsList.Add(fmp);
				line.positionCount = pointsList.Count;
				line.SetPosition(kol_line, pointsList[kol_line]);

				if (line.positionCount > 3)
				{
					add_line();
				}
				else
				{
					Destroy(tmpGO);
				}

				kol_line = 0;
			}
		}

		// Releasing the left button ends every drag. A grabbed object that is not a creature (tag
		// appl), an exit or the object named portal gets a dynamic body again, since props were
		// made static while held.
		if (Input.GetMouseButtonUp(0))
		{
			tochka_num = -1;
			poly_num = -1;
			velik_move = -1;
			if (inopl_num > 0 && inopl_cur != null && inopl_cur.tag != "appl" && inopl_cur.tag != "exit" && inopl_cur.name != "portal")
			{
				inopl_cur.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			}
			inopl_num = -1;
		}

		// The camera moves against the mouse movement in world space, so the point under the
		// cursor stays put while panning.
		if (Input.GetMouseButton(2))
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			float newx = p.x - st_x;
			float newy = p.y - st_y;
			maincamera.transform.position = new Vector3(maincamera.transform.position.x - newx, maincamera.transform.position.y - newy, maincamera.transform.position.z);
		}

		// Drags use the change since the last frame: grabbed objects and the start marker move by
		// it and st_x/st_y advance. A dragged handle instead snaps to the cursor.
		if (Input.GetMouseButton(0))
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (inopl_num != -1)
			{
				float newx = p.x - st_x;
				float newy = p.y - st_y;

				if (inopl_cur != null)
				{
					inopl_cur.transform.position = new Vector3(inopl_cur.transform.position.x + newx, inopl_cur.transform.position.y + newy, inopl_cur.transform.position.z);
				}
				st_x = p.x;
				st_y = p.y;
			}

			if (velik_move != -1)
			{
				float newx = p.x - st_x;
				float newy = p.y - st_y;

				velik_start.transform.position = new Vector3(velik_start.transform.position.x + newx, velik_start.transform.position.y + newy, velik_start.transform.position.z);
				st_x = p.x;
				st_y = p.y;
			}

			if (tochka_num != -1)
			{
				tochka_cur.transform.position = new Vector3(p.x, p.y, tochka_cur.transform.position.z);
				pointsList[tochka_num] = new Vector2(p.x, p.y);
				line.SetPosition(tochka_num, pointsList[tochka_num]);
				// Vertex 0 is also the closing point at the end of the list, so both move
				// together.
				if (tochka_num == 0)
				{
					int kk = pointsList.Count - 1;
					pointsList[kk] = new Vector2(p.x, p.y);
					line.SetPosition(kk, pointsList[kk]);
				}
				poly.SetPath(0, pointsList.ToArray());

				add_line();
			}


		}

		if (Input.GetMouseButtonDown(0))
		{
			// Clicks that land on UI elements are ignored.
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) { return; }
			del_panel.SetActive(false);

			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			if (inseri == 1)
			{
				GameObject prefab = Resources.Load<GameObject>(cur_ins_obj);
				GameObject tmp_inopl = Instantiate(prefab, new Vector3(p.x, p.y, -1), Quaternion.identity);
				// Prop paths like "PO/Name" are stored as "Name" so save_l and load_lev can
				// rebuild the path.
				if (cur_ins_obj.Length > 3 && cur_ins_obj.Substring(0, 3) == "PO/")
				{
					tmp_inopl.name = cur_ins_obj.Substring(3);
				}

				inopl_num = 1;
				inopl_cur = tmp_inopl;
				if (tmp_inopl.tag == "PO")
				{
					inopl_cur.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
				}
				st_x = p.x;
				st_y = p.y;
				return;
			}


			GameObject go = Get_Clc_GameObject(Input.mousePosition);

			if (go != null)
			{
				string goname = go.name;

				// Clicking the outline being drawn counts as empty space, so a vertex can be
				// placed inside it; its collider exists from three vertices on.
				bool same_mesh = kol_line > 0 && goname == tmpGO.name;

				if (!same_mesh && goname != string.Empty)
				{
					// Dispatch by name prefix: LineM_n adds a vertex, VInop names and PO or exit
					// tags grab, Velik_Start drags the start, Mesh_ selects or arms a move, and
					// Tochka_n grabs a handle. Any hit ends the click here.
					if (goname.Length > 5)
					{
						if (goname.Substring(0, 5) == "LineM")
						{
							int num = 0;
							// "LineM_" is six characters, so Substring(6) is the segment number.
							int.TryParse(goname.Substring(6), out num);
							add_point(num, p);
						}
					}

					if (goname.Length > 5 && goname.Substring(0, 5) == "VInop" || go.tag == "PO" || go.tag == "exit")
					{
						inopl_num = 1;
						inopl_cur = go;
						if (go.tag == "PO")
						{
							inopl_cur.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						}
						
						st_x = p.x;
						st_y = p.y;
					}

					if (goname == "Velik_Start")
					{
						velik_move = 1;
						st_x = p.x;
						st_y = p.y;
					}


					if (goname.Length > 3)
					{
						if (goname.Substring(0, 4) == "Mesh")
						{
							Debug.Log("Меш ");

							// A first click selects an outline. A click on another outline
							// switches the selection. A click on the selected outline parses its
							// number into poly_num and stores the drag origin.
							if (kol_line == 0 && mesh_cur == string.Empty)
							{
								Select_mesh(go);
							}

							if (kol_line == 0 && mesh_cur != string.Empty && mesh_cur != goname)
							{
								DeSelcet_mesh();
								Select_mesh(go);
							}

							if (kol_line == 0 && goname == mesh_cur)
							{

								int.TryParse(goname.Substring(5), out poly_num);
								poly_cur = go;
								st_x = p.x;
								st_y = p.y;
							}

						}
					}

					if (goname.Length > 7)
					{
						if (goname.Substring(0, 7) == "Tochka_")
						{
							Debug.Log("Точка " + goname.Substring(7));
							int.TryParse(goname.Substring(7), out tochka_num);
							tochka_cur = go;
						}
					}

					return;
				}
			}


			// A click on empty space first drops any selection. Only the next empty click starts
			// drawing.
			if (kol_line == 0)
			{
				if (mesh_cur != string.Empty)
				{
					mesh_cur = string.Empty;
					DeSelcet_mesh();
					return;
				}
			}

			if (kol_line == 0)
			{
				GameObject[] allc = GameObject.FindGameObjectsWithTag("krug");
				for (int i = 0; i < allc.Length; i++)
				{
					Destroy(allc[i]);
				}
				// Starts a new outline. It is named "Mesh_" plus the current NMesh count, or the next
				// number that no outline has, so names stay apart after a mesh has been deleted.
				conv_type = 0;
				fmp = p;
				tmpGO = new GameObject();
				GameObject[] meshes = GameObject.FindGameObjectsWithTag("NMesh");
				int kk = meshes.Length;
				while (GameObject.Find("Mesh_" + kk) != null) { kk++; }

				tmpGO.tag = "NMesh";
				tmpGO.name = "Mesh_" + kk;
				mesh_cur = tmpGO.name;
				mr = tmpGO.AddComponent<MeshRenderer>();
				mf = tmpGO.AddComponent<MeshFilter>();

				mr.material = Resources.Load<Material>("Dry");

				mesh_vert = new List<Vector3>();

				mesh_uv = new List<Vector2>();
				mesh_tris = new List<int>();



				float lw = maincamera.GetComponent<Camera>().orthographicSize * 0.05f / 8;
				line = tmpGO.AddComponent<LineRenderer>();
				line.positionCount = 0;
				line.startWidth = lw;
				line.endWidth = lw;
				line.startColor = Color.green;
				line.endColor = Color.green;
				line.useWorldSpace = true;

				pointsList = new List<Vector2>();
				pointsList.Add(p);
				line.positionCount = pointsList.Count;
				// kol_line is 0 here, so this sets the first position, and its handle gets the
				// same index.
				line.SetPosition(kol_line, pointsList[kol_line]);

				poly = tmpGO.AddComponent<PolygonCollider2D>();

				GameObject krug = Instantiate(tochka, new Vector3(pointsList[kol_line].x, pointsList[kol_line].y, -1), Quaternion.identity);
				krug.name = "Tochka_" + kol_line;
				update_line_width();
				kol_line++;
			}
			else
			{
				// A click on a point already in the list is ignored, so no zero-length segment is
				// added.
				if (pointsList.Contains(p) == false)
				{
					pointsList.Add(p);
					line.positionCount = pointsList.Count;
					line.SetPosition(kol_line, pointsList[kol_line]);
					GameObject krug = Instantiate(tochka, new Vector3(pointsList[kol_line].x, pointsList[kol_line].y, -1), Quaternion.identity);
					krug.name = "Tochka_" + kol_line;
					kol_line++;
					// The collider path is set only from three vertices on, when it can enclose an
					// area.
					if (kol_line > 2)
					{
						poly.SetPath(0, pointsList.ToArray());
					}
					update_line_width();
				}
			}

		}
	}


}
