using UnityEngine;
using UnityEngine.UI;

public class ContentBut : MonoBehaviour {
	public Button button;
	public Text levname;
	// Use this for initialization
	void Start () {
		button.onClick.AddListener(() => {btnclk();});//по нажатию кнопки запустить уровень по имени
	}
	/// <summary>
	/// Android opens the level in scene "lev2", other platforms in "Edit", passing the level name
	/// under key "lvl".
	/// </summary>
	void btnclk(){
		Debug.Log("LVL: "+levname.text);
		if(Application.platform==RuntimePlatform.Android){
			Scenes.Load("lev2", "lvl", levname.text); 
		}else{
			Scenes.Load("Edit", "lvl", levname.text); 
		}
	}
	void Setup () {
		
	}
}
