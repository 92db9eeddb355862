using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The shop's state: the goods reply, gold, the tab shown, icons by goods id; the avatar's try-on.
public class EquipmentInfoModel : Singleton<EquipmentInfoModel> {

    // The GETPROPLIST reply.
    public JObject ShopInfo;
    public int CurGold;
    // The equipment tab (else the pet tab) is shown.
    public bool CurIsEquip;
    public GameObject ShopPromptObj;
    public ShopView shopView;

    // Try-on: the user's dress, the note shown, the avatar and its view.
    public JObject UserInfo;
    public GameObject PromptText;
    public SpineTool spineTool;
    public EquipmentShowView EquView;

    //the icons downloaded so far, by goods id (the shop cells, the buy panels and the wardrobe share them)
    private readonly Dictionary<string, Sprite> iconDic = new Dictionary<string, Sprite>();
    //what each slot wears now: "id@spine name"
    private readonly Dictionary<string, string> changeDic = new Dictionary<string, string>();

    public void AddDataToDic(string goodsId, Sprite icon) {
        // Setting by key lets a later icon for the same id replace the first instead of throwing.
        iconDic[goodsId] = icon;
    }

    // The goods' icon, or null while it is not downloaded.
    public Sprite GetDicKey(string goodsId) {
        Sprite icon;
        // A null id gives null, since TryGetValue would throw on it.
        return goodsId != null && iconDic.TryGetValue(goodsId, out icon) ? icon : null;
    }

    // Records the prop chosen for a slot ("id@name"), one per slot.
    public void AddDdataToChangeDic(string slot, string prop) {
        // A new prop for a slot replaces the old one, which keeps one prop per slot.
        changeDic[slot] = prop;
    }

    // The ids of the props worn now, one per slot.
    public List<string> GetChangePropData() {
        List<string> ids = new List<string>();
        foreach (string prop in changeDic.Values) {
            // The id is the part before the first '@'. A prop without '@' gives the whole string.
            ids.Add(prop.Split('@')[0]);
        }
        return ids;
    }

    // Forgets the worn props (a new dress comes from the server).
    public void ClearChangeDic() {
        changeDic.Clear();
    }

    // The worn marks of the wardrobe's cells follow the props worn now.
    public void UpdateEquState() {
        // With no wardrobe open, there are no cells to mark.
        if (EquView == null) {
            return;
        }
        List<string> worn = GetChangePropData();
        foreach (EquipmentInfoItem item in EquView.GetComponentsInChildren<EquipmentInfoItem>()) {
            if (item.State != null) {
                // Cells without a State object are skipped.
                item.State.SetActive(worn.Contains(item.GoodsId));
            }
        }
    }
}
