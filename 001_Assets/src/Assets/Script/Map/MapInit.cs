/*
 * Opens the map panel at start and fills its view with MapModel's map data.
 */
using UnityEngine;

public class MapInit : MonoBehaviour{
	void Start () {
		PanelManager.Instance.OpenPanel(PanelType.Map);
		MapView view=ResManager.GetInstance().GetCompentForID<MapView>(PanelType.Map);
		view.SetInfo(MapModel.Instance.MapData);
	}
}
