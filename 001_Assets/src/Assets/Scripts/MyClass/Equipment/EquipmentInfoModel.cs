using System;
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

    public void AddDataToDic(string goodsId, Sprite icon) {
        throw new NotImplementedException("see issue 16");
    }

    public Sprite GetDicKey(string goodsId) {
        throw new NotImplementedException("see issue 16");
    }

    // Records the prop chosen for a slot ("id@name"), one per slot.
    public void AddDdataToChangeDic(string slot, string prop) {
        throw new NotImplementedException("see issue 16");
    }

    public List<string> GetChangePropData() {
        throw new NotImplementedException("see issue 16");
    }

    public void UpdateEquState() {
        throw new NotImplementedException("see issue 16");
    }
}
