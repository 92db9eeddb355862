/*
 * Drives one level marker on the map. It places the marker's icon from JSON data, labels it with
 * its level number, adds a row of stars for passed levels and opens the matching panel when
 * clicked. Icons come from MapModel's sprite cache, or are downloaded once and then cached.
 * Numbers and stars are created once per enable and destroyed on disable. The star row can be
 * revealed one star at a time, each after the previous star's sound ends, before control goes back
 * to the map view.
 */
using UnityEngine;
using System.Collections;
using BookReader;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class MapLevelItem : MonoBehaviour {
	Image LevelIcon;
	Button LevelBtn;
	float x,y;
	public int level;
	string OtherHead;
	int newState;
	bool IsInit=false;
	bool isCreateObj=false;
	List<GameObject> createdObjs=new List<GameObject>();
	/// <summary>
	/// Init must run before the Image and Button are used; the guard keeps the click listener from
	/// being added twice.
	/// </summary>
	void Init(){
		if(!IsInit){
			LevelIcon=transform.GetComponent<Image>();
			LevelBtn=transform.GetComponent<Button>();
			LevelBtn.onClick.AddListener(OnClickLevelBtn);
			IsInit=true;
		}
	}
	public void SetInfo(JObject jObj){
		Init();
		string url=(jObj["level_icon"]).Value<string>();
		x=(jObj["level_x"]).Value<float>();
		y=(jObj["level_y"]).Value<float>();
		level=(jObj["level_no"]).Value<int>();
		newState=(jObj["new_status"]).Value<int>();
		if(MapModel.Instance.GetLevelDicKey(level.ToString())!=null){
			Sprite iconSprite=MapModel.Instance.GetLevelDicKey(level.ToString());
			LevelIcon.sprite=iconSprite;
			this.gameObject.SetActive(true);
			RectTransform rt=LevelIcon.GetComponent<RectTransform>();
			rt.sizeDelta=new Vector2(iconSprite.texture.width,iconSprite.texture.height);
			// Level y is negated, so a level_y of 200 places the icon 200 units below the anchor.
			rt.anchoredPosition3D=new Vector3(x,y*-1,0);
			rt.localScale=Vector3.one;
		}else{
		this.gameObject.SetActive(true);
		// Without a cached sprite the icon is downloaded; WWWCallBack sets its size and position
		// later and fills the cache.
		StartCoroutine(WWWManager.Instance.FastWWW(url,WWWCallBack));
		}
		// isCreateObj keeps numbers and stars from being added again on repeated SetInfo calls
		// until OnDisable clears it.
		if(!isCreateObj){
			CreateLevelNum();
			if(MapModel.Instance.IsLevelEntermMap==true){
				if(MapModel.Instance.IsLevelAllComplete==false)
				{
					if(level<int.Parse(MapModel.Instance.CurLevelId)){
						CreateStarObj();
					}
				}else{
					CreateStarObj();
				}
			}else{
				//最后一次关卡相比于上次已通过的最后一次关卡的ID
				int comparisonLevel=0;
				if(MapModel.Instance.IsUpgrade&&!MapModel.Instance.IsLevelAllComplete){
					comparisonLevel=int.Parse(MapModel.Instance.CurLevelId)-1;
				}else{
					comparisonLevel=int.Parse(MapModel.Instance.CurLevelId);
				}
				if(level<comparisonLevel){
					CreateStarObj();
				}else if(level==comparisonLevel&&MapModel.Instance.IsUpgrade){
					StartCoroutine(WaitShowStarEffect());
				}
			}
			isCreateObj=true;
		}
	}
	/// <summary>
	/// Resets the one-time flag and destroys the digits and star rows, so the next SetInfo rebuilds
	/// them.
	/// </summary>
	void OnDisable(){
		isCreateObj=false;
        for (int i = 0; i < createdObjs.Count; i++)
        {
            if (createdObjs[i] != null)
            {
                Destroy(createdObjs[i]);
            }
        }
		createdObjs.Clear();
		this.gameObject.SetActive(false);
	}
	void OnClickLevelBtn(){
		NetManager.Instance.GetMapPanelToServer(MapModel.Instance.CurGameId,level.ToString(),GetMapPanelCallBack);
	}
	public void GetMapPanelCallBack(string text){
		DebugLogManager.DebugInfo("获取地图面板："+text);
		JObject jObj=MethodManager.Instance.ToJObject(text);
		// Unparsable text or an unknown tab_name leaves the map unchanged.
		if(jObj!=null){
			if(jObj["info"]["tab_name"].Value<string>()=="pass"){
				PanelManager.Instance.OpenPanel(PanelType.MapPass,true);
				MapPassView view=ResManager.GetInstance().GetCompentForID<MapPassView>(PanelType.MapPass);
				view.ShowPassInfo(jObj["info"]["tab_body"].Value<JArray>());
			}else if(jObj["info"]["tab_name"].Value<string>()=="unpass_common"){
				//打开未通过推荐页面
				MapModel.Instance.IsClickEnterRecommon=true;
				PanelManager.Instance.OpenPanel(PanelType.MapNoPassCommon,true);
			}else if(jObj["info"]["tab_name"].Value<string>()=="unpass_box"){
				//打开未通过课本盒下的课本
				PanelManager.Instance.OpenPanel(PanelType.MapNoPassBox,true);
				NoPassBoxView view=ResManager.GetInstance().GetCompentForID<NoPassBoxView>(PanelType.MapNoPassBox);
				view.ShowNoPassInfo(jObj["info"]["tab_body"].Value<JArray>());
			}
		}
	}
	/// <summary>
	/// Sizes the icon to the downloaded texture and caches the sprite under the level number, so
	/// later SetInfo calls skip the download.
	/// </summary>
	void WWWCallBack(WWW www){
		Texture2D texture=www.texture;
        Sprite iconSprite = Sprite.Create(texture,new Rect(0, 0, texture.width, texture.height),new Vector2(0.5f, 0.5f));
		LevelIcon.rectTransform.sizeDelta=new Vector2(texture.width,texture.height);
		LevelIcon.sprite=iconSprite;
		RectTransform rt=LevelIcon.GetComponent<RectTransform>();
		rt.anchoredPosition3D=new Vector3(x,y*-1,0);
		rt.localScale=Vector3.one;
		MapModel.Instance.AddDataToLevelDic(level.ToString(),iconSprite);
    }
	//给Level设置初始位置，以便scroRect能够显示出来
	public Vector3 ReturnPosInfo(){
		return new Vector3(x,y*-1,0);
	}
	public float ReturnPosX(){
		return x;
	}
	/// <summary>
	/// The marker is a single object owned by the map view, so attaching it here moves it away from
	/// any other level.
	/// </summary>
	void CreateNewIcon(){
		MapModel.Instance.mapView.NewImage.gameObject.SetActive(true);
		MapModel.Instance.mapView.NewImage.SetParent(transform);
        MapModel.Instance.mapView.NewImage.anchoredPosition3D = new Vector3(0, 60, 0);
		MapModel.Instance.mapView.NewImage.localScale=Vector3.one;
	}
	/// <summary>
	/// Digits are placed 30 units below centre: a single digit is centred and two digits sit at x
	/// −12 and +12. Three or more digits add no images.
	/// </summary>
	void CreateLevelNum(){
		createdObjs.Clear();
		char[] digits=level.ToString().ToCharArray();
		if(digits.Length==1){
			CreateNum(digits[0].ToString(),new Vector3(0,-30,0));
		}else if(digits.Length==2){
			CreateNum(digits[0].ToString(),new Vector3(-12,-30,0));
			CreateNum(digits[1].ToString(),new Vector3(12,-30,0));
		}
	}
	void CreateNum(string digit,Vector3 position){
		GameObject numObj=new GameObject("num_"+digit.ToString());
		RectTransform rt = numObj.AddComponent<RectTransform>();
		rt.SetPivotAndAnchors(new Vector2(0.5f,0.5f));
        numObj.transform.SetParent(this.transform);
        Image image=numObj.AddComponent<Image>();
        Sprite sprite = Resources.Load("UIImage/Map/" + digit.ToString(), typeof(Sprite)) as Sprite;
        image.sprite = sprite;
        rt.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        rt.anchoredPosition3D = position;
		rt.localScale=Vector3.one;	
		createdObjs.Add(numObj.gameObject);
	}
	/// <summary>
	/// With isHide and index 0, every star starts hidden so ShowStarEffect can reveal them one by
	/// one.
	/// </summary>
	GameObject CreateStarObj(bool isHide=false,int index=0){
		GameObject starObj=Resources.Load("Prefab/UI_MapLevelStarObj") as GameObject;
		GameObject obj=Instantiate(starObj);
		if(isHide&&index==0){
			for(int i=0;i<obj.transform.childCount;i++){
				obj.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		obj.transform.SetParent(transform);
		RectTransform rt=obj.GetComponent<RectTransform>();
		rt.anchoredPosition3D=new Vector3(0,60,0);
		rt.localScale=Vector3.one;
		// Star rows are added after the digits, so the last entry in createdObjs is the newest
		// row, which ShowStarEffect takes for every index after 0.
		createdObjs.Add(obj);
		return obj;
	}
	IEnumerator WaitShowStarEffect(){
		yield return new WaitForSeconds(2f);
		ShowStarEffect(0);
	}
	//展示星星动效
	public void ShowStarEffect(int index=0){
        // Index 0 builds a hidden row; each call then reveals child index and plays Star{index+1},
        // whose end triggers the next index. With three stars, Star1 to Star3 play, then index 3
        // equals the child count and the map view continues.
        GameObject obj = index == 0 ? CreateStarObj(true, index) : createdObjs[createdObjs.Count - 1];   //one star row, its stars in turn
        if (index < obj.transform.childCount)
        {
            Transform item = obj.transform.GetChild(index);
            MapLevelStarItem view = item.GetComponent<MapLevelStarItem>();
            if (view == null)
            {
                view = item.gameObject.AddComponent<MapLevelStarItem>();
            }
            //the star shows with its sound, then the next one
            item.gameObject.SetActive(true);
            AudioManager.Instance.LocalAudioCallBack("Audio/Star" + (index + 1), () => ShowStarEffect(index + 1));
        }
        else
        {
            DebugLogManager.DebugInfo("星星效果展示完成");
            MapModel.Instance.mapView.ContinueShow();
        }
	}
	//最后一次过关的关卡显示图片
	public void ShowCurLevelIcon(){
		StartCoroutine(WWWManager.Instance.FastWWW(MapModel.Instance.CurLevelIcon,CurLevelIconCallBack));
	}
	/// <summary>
	/// Besides doing what WWWCallBack does, shows the shared new marker when new_status is 1. When
	/// the map was not entered from a level, it waits three seconds before the follow-up.
	/// </summary>
	void CurLevelIconCallBack(WWW www){
		Texture2D texture=www.texture;
        Sprite iconSprite = Sprite.Create(texture,new Rect(0, 0, texture.width, texture.height),new Vector2(0.5f, 0.5f));
		LevelIcon.rectTransform.sizeDelta=new Vector2(texture.width,texture.height);
		LevelIcon.sprite=iconSprite;
		RectTransform rt=LevelIcon.GetComponent<RectTransform>();
		rt.anchoredPosition3D=new Vector3(x,y*-1,0);
		rt.localScale=Vector3.one;
		MapModel.Instance.AddDataToLevelDic(level.ToString(),iconSprite);
		DebugLogManager.DebugInfo(newState+"===="+MapModel.Instance.IsLevelEntermMap);
		if(newState==1){
			CreateNewIcon();
		}
		if(!MapModel.Instance.IsLevelEntermMap){
			StartCoroutine(WaitShowIcon());
		}
	}
	/// <summary>
	/// If all levels are complete, the map's completion effect plays; otherwise a guide sound plays
	/// and the common unpassed panel opens.
	/// </summary>
	IEnumerator WaitShowIcon(){
		yield return new WaitForSeconds(3);
		if(MapModel.Instance.IsLevelAllComplete){
			MapModel.Instance.mapView.ShowCompleteEffect();
		}else{
			AudioManager.Instance.LocalAudioCallBack(GlobalVars.GUILDAUDIO+"read29",null);
			PanelManager.Instance.OpenPanel(PanelType.MapNoPassCommon,true);
		}
	}
}
