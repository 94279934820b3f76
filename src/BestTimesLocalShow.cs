/*
 * Builds a best-times list in a content panel. Each update call destroys the old rows, sizes the
 * panel for one row per entry, and instantiates a row prefab whose BestTimesLocalItem fields it
 * fills. Row height is one twentieth of the panel width, read after forcing a canvas update so the
 * width is current. update_list shows local times under the current user's name and hides the
 * flag, while update_list_all shows server entries with a country flag sprite. Rows that match the
 * given time or user id get a tinted background.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestTimesLocalShow : MonoBehaviour {
	public GameObject but_prefab;
	public Transform contentpanel;
	public RectTransform panel1;

	private float h;
	private float w;

	// Use this for initialization
	void Start () {
		Canvas.ForceUpdateCanvases();
		w = panel1.rect.width;
		h = w/20;
		Debug.Log("w: "+w+" h:"+h);
		// Each grid cell spans the full panel width at that height, so rows stack vertically.
		panel1.GetComponent<GridLayoutGroup>().cellSize = new Vector2(w,h);
	}

	public void update_list(LevelDBestTimes[] ldbt,float timen){//создание списка
		foreach (Transform child in contentpanel){//удаление дочерних элементов
			Destroy(child.gameObject);
		}
		Debug.Log("dlina: "+ldbt.Length+" H:"+h);
		Canvas.ForceUpdateCanvases();
		w = panel1.rect.width;
		h = w/20;
		// The panel height is set to exactly one cell per entry; for example, a width of 400 gives
		// h 20, so 5 entries make the panel 100 tall.
		panel1.sizeDelta = new Vector2(panel1.sizeDelta.x, h*ldbt.Length);
		for (int i = 0; i < ldbt.Length; i++) {
						GameObject item = Instantiate (but_prefab);//создаем префаб
						Color bgcolor = new Color(0.3f,0.4f,0.6f,0.3f);
						// This is an exact float comparison, so a row is tinted only when its time
						// equals timen exactly.
						if(ldbt[i].bt==timen){
							item.gameObject.GetComponent<Image>().color=bgcolor;
						}
			item.transform.SetParent (contentpanel);
			item.GetComponent<BestTimesLocalItem>().img.SetActive(false);
			item.GetComponent<BestTimesLocalItem>().login.text=GameObject.FindGameObjectWithTag("GameController").GetComponent<GameInGame>().uset.name;
			item.GetComponent<BestTimesLocalItem>().number.text=(i+1).ToString();
			item.GetComponent<BestTimesLocalItem>().btime.text=lvltime(ldbt[i].bt);
			
			
		}
	}
	
	public void update_list_all(LevelDWWWBTs wwwbt,int uid){//создание списка
		foreach (Transform child in contentpanel){//удаление дочерних элементов
			Destroy(child.gameObject);
		}
		Canvas.ForceUpdateCanvases();
		w = panel1.rect.width;
		h = w/20;
		panel1.sizeDelta = new Vector2(panel1.sizeDelta.x, h*wwwbt.wwwbts.Length);
		for (int i = 0; i < wwwbt.wwwbts.Length; i++) {
			GameObject item = Instantiate (but_prefab);//создаем префаб
			Color bgcolor = new Color(0.3f,0.4f,0.6f,0.3f);
			if(uid==wwwbt.wwwbts[i].uid){
				item.gameObject.GetComponent<Image>().color=bgcolor;
			}
			item.transform.SetParent (contentpanel);
			item.GetComponent<BestTimesLocalItem>().img.GetComponent<Image>().sprite=Resources.Load<Sprite> ("flags/"+wwwbt.wwwbts[i].country);
			item.GetComponent<BestTimesLocalItem>().login.text=wwwbt.wwwbts[i].name;
			item.GetComponent<BestTimesLocalItem>().number.text=(i+1).ToString();
			// The server btime is multiplied by 1000 before lvltime divides it.
			item.GetComponent<BestTimesLocalItem>().btime.text=lvltime(wwwbt.wwwbts[i].btime*1000);
			
			
		}
	}

	/// <summary>
	/// Formats a time as minutes:seconds:hundredths by dividing by 1e7 for whole seconds and by 1e5
	/// for hundredths; for example, 754000000 gives 75 s and 7540, so tms is 40 and the result is
	/// 01:15:40.
	/// </summary>
	private string lvltime(float rtime){
		
		float realms =Mathf.Floor(rtime / 100000);
		float realsecs = Mathf.Floor(rtime / 10000000);
		float tms = realms - (realsecs * 100);
		float realmins = Mathf.Floor(realsecs / 60);
		float tsecs = realsecs - (realmins * 60);
		string ttsecs = string.Empty;
		string ttmins = string.Empty;
		string tttms = string.Empty;
		// Each part is zero-padded to two digits, and minutes of 100 or more print with three.
		if (tsecs == 0)
		{
			ttsecs = "00";
		}
		else if (tsecs < 10)
		{
			ttsecs = "0" + tsecs.ToString();
		}
		else { ttsecs = tsecs.ToString(); }
		if (realmins == 0)
		{
			ttmins = "00";
		}
		else if (realmins < 10)
		{
			ttmins = "0" + realmins.ToString();
		}
		else { ttmins = realmins.ToString(); }
		if (tms == 0)
		{
			tttms = "00";
		}
		else if (tms < 10)
		{
			tttms = "0" + tms.ToString();
		}
		else { tttms = tms.ToString(); }
		return ttmins + ":" + ttsecs + ":" +tttms ;
	}
}
