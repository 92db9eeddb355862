/*
 * Lays out one map level for each entry of a JSON array, reusing existing child objects and
 * creating only those missing. SetInfo stores the array and rebuilds. Every child is hidden first.
 * Children that have a matching entry are refilled through MapLevelItem, which shows itself again.
 * New children are then made for the remaining entries.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using BookReader;
public class MapItem : MonoBehaviour {
	JArray MapLevelList;
	public void SetInfo(JArray levelInfo){
		MapLevelList=levelInfo;
		CreateLevel();
	}
	void OnDisable(){
		int count=transform.childCount;
		for(int i=0;i<count;i++){
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
	void CreateLevel(){
		int childCount=transform.childCount;
		for(int i=0;i<childCount;i++){
			transform.GetChild(i).gameObject.SetActive(false);
		}
		// With 3 children and 5 entries, children 0–2 are reused and level_3 and level_4 are
		// created; with more children than entries, the extra ones stay hidden.
		if(childCount<MapLevelList.Count){
			//已经有的
			ShowObj();
			//要新创建的
			CreateObj(childCount,MapLevelList.Count);
		}else{
			ShowObj();
		}

	}

	void CreateObj(int index,int createCount){
		for(int i=index;i<createCount;i++){
			GameObject childObj=new GameObject("level_"+i);
			RectTransform rt = childObj.AddComponent<RectTransform>();
			rt.SetPivotAndAnchors(new Vector2(0f,1f));
			childObj.transform.SetParent(this.transform);
			Image image=childObj.AddComponent<Image>();
			childObj.AddComponent<Button>();
			MapLevelItem view=childObj.GetComponent<MapLevelItem>();
			if(view==null){
				view=childObj.AddComponent<MapLevelItem>();
			}
			JObject jObj=(JObject)MapLevelList[i];
			view.SetInfo(jObj);
		}
	}

	void ShowObj(){
		for(int i=0;i<this.transform.childCount;i++){
			Transform item=this.transform.GetChild(i);
			MapLevelItem view=item.GetComponent<MapLevelItem>();
			if(view==null){
				view=item.gameObject.AddComponent<MapLevelItem>();
			}
			if(i<MapLevelList.Count){
				JObject jObj=(JObject)MapLevelList[i];
				view.SetInfo(jObj);
			}
		}
	}
}
