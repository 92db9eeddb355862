/*
 * Parses server replies for reading progress and copies their values into shared models and
 * GlobalVars. GetPageFinishDataCall handles a page-finish reply: an error shows a message, "game"
 * fills MapModel from game_info, "read" marks that the map is not entered, and scene_info updates
 * the scene fields. ReadComplete handles the end of a book. It may open the upgrade panel first.
 * Normal books then go to UpgradCallBack, while other types fetch an award through ShowAward and
 * AwardCallBack first. UpgradCallBack requests battle info, and GetBattleInfoCallBack stores the
 * scene image and monster fields, then calls BookFinish.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public class NetManagerModel : Singleton<NetManagerModel>
{
    public bool IsInRead;
    public string url;
    public string masterUrl;
    public string masterName;
    public void GetPageFinishDataCall(string text)
    {
        DebugLogManager.DebugInfo(text);
        JObject reply = JsonConvert.DeserializeObject<JObject>(text);
        // A non-zero errorcode shows msg and returns, so scene_info is not read.
        if (reply["errorcode"].Value<int>() != 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(reply["msg"].Value<string>());
            return;
        }
        else
        {
            // An action other than "game" or "read" changes nothing except the scene fields below.
            if (reply["info"]["action"].Value<string>() == "game")
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData2();
                Singleton<MapModel>.Instance.IsEnterMap = true;
                JObject gameInfo = reply["info"]["game_info"].Value<JObject>();
                Singleton<MapModel>.Instance.CurGameId = gameInfo["game_id"].Value<string>();
                Singleton<MapModel>.Instance.LastLevelId = gameInfo["before_level_no"].Value<string>();
                Singleton<MapModel>.Instance.CurLevelId = gameInfo["after_level_no"].Value<string>();
                Singleton<MapModel>.Instance.LevelPrompt = gameInfo["upgrade_tips"].Value<string>();
                 
                DebugLogManager.DebugInfo("正本书完成==="+ Singleton<MapModel>.Instance.LastLevelId);
               DebugLogManager.DebugInfo("正本书完成===" + Singleton<MapModel>.Instance.CurLevelId);

                Singleton<MapModel>.Instance.CurLevelIcon = gameInfo["after_level_icon"].Value<string>();
                Singleton<MapModel>.Instance.IsLevelEntermMap = false;
                //游戏通关
                if (gameInfo["game_pass"].Value<int>() == 0)
                {
                    Singleton<MapModel>.Instance.IsLevelAllComplete = false;
                }
                else
                {
                    Singleton<MapModel>.Instance.IsLevelAllComplete = true;
                }
                //是否第一次进入地图
                if (gameInfo["first_entry"].Value<int>() == 0)
                {
                    GlobalVars.IsFristEntryMap = false;
                }
                else
                {
                    GlobalVars.IsFristEntryMap = true;
                }
                //进入游戏 游戏盒
                if (gameInfo["open_box"].Value<int>() == 0)
                {
                    Singleton<MapModel>.Instance.IsEntryGame = false;
                }
                else
                {
                    Singleton<MapModel>.Instance.IsEntryGame = true;
                }
                //关卡升级
                if (gameInfo["is_upgrade"].Value<int>() == 0)
                {
                    Singleton<MapModel>.Instance.IsUpgrade = false;
                }
                else
                {
                    Singleton<MapModel>.Instance.IsUpgrade = true;
                }
            }
            else if (reply["info"]["action"].Value<string>() == "read")
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData8();
                Singleton<MapModel>.Instance.IsEnterMap = false;
                DebugLogManager.DebugInfo("去阅读");
            }
        }
        // When scene_info is an object, its three values replace url, masterUrl and masterName.
        // GetBattleInfoCallBack fills these same fields.
        if (reply["info"]["scene_info"].Value<JObject>() != null)
        {
            JObject sceneInfo = reply["info"]["scene_info"].Value<JObject>();
            url = sceneInfo["scene_img_url"].Value<string>();
            masterUrl = sceneInfo["scene_monster"].Value<string>();
            masterName = sceneInfo["scene_monster_name"].Value<string>();
        }
    }
    /// <summary>
    /// 阅读完成返回解析
    /// </summary>
    /// <param name="str"></param>
    public void ReadComplete(string str)
    {
        Debug.Log("阅读完成数据=="+str);
        JObject reply = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        // A null parse result skips everything here, so no award or battle request is made and
        // BookFinish is not reached.
        if (reply != null)
        {
            // With is_upgrade 1, the panel receives upgrade_info and the continuation to run. Any
            // other value runs the continuation directly.
            if (reply["info"]["is_upgrade"].Value<int>() == 1)
            {
                //关卡升级
                Singleton<UserDataManageModel>.Instance.Book_UserData25();
                SingletonMonoBehaviour<PerformanceController>.Instance.CameraObj.SetActive(false);
                Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.UpgradeUI, false, true, false);
                UpgradeView upgradeView = ResManager.GetInstance().GetCompentForID<UpgradeView>((int)ModuleID.UpgradeUI);
                if (Singleton<BuyBookZIPModel>.Instance.bookType == BookType.NormalBook)
                {
                    upgradeView.SetInfo(reply["info"]["upgrade_info"].Value<JObject>(), UpgradCallBack);
                }
                else
                {
                    upgradeView.SetInfo(reply["info"]["upgrade_info"].Value<JObject>(), ShowAward);
                }
             
                // The new level is stored right after SetInfo, without waiting for the panel's
                // callback.
                GlobalVars.UserDatas.UserLevel = reply["info"]["upgrade_info"]["child_level"].Value<int>(); 
            }
            else
            {
                if (Singleton<BuyBookZIPModel>.Instance.bookType == BookType.NormalBook)
                {
                    UpgradCallBack();
                }
                else
                {
                    ShowAward();
                }
            }

            // Progress counts are read on both branches.
            GlobalVars.UserDatas.UserTotalProcess = reply["info"]["progress_info"]["upgrade_star_total_num"].Value<int>();
            GlobalVars.UserDatas.UserCurProcess = reply["info"]["progress_info"]["upgrade_star_read_num"].Value<int>();

        }
    }
    void ShowAward()
    {
        Singleton<UserDataManageModel>.Instance.Book_UserData26();
        SingletonMonoBehaviour<NetManager>.Instance.GetReadEndAwardToServer(AwardCallBack);
    }
    void AwardCallBack(string str)
    {
        Debug.Log("奖励数据="+str);
        JObject reply = JsonConvert.DeserializeObject<JObject>(str);
        if (reply["errorcode"].Value<int>() == 0)
        {
            Singleton<CoverModel>.Instance.IconURL = reply["info"]["book_reward"]["book_cover"].Value<string>();
            // The book cover URL is stored before moving on. Gold and maintenance data are parsed
            // after the continuation is started.
            UpgradCallBack();

            GlobalVars.UserDatas.UserGold = reply["info"]["now_user_money"].Value<int>();
            //维护状态0 不维护 1未维护 2已维护
            string maintaincode = reply["maintaincode"].Value<string>();
            if (maintaincode != "0")
            {
                string maintain_notice = reply["maintain_notice"].Value<string>();
                string maintain_publisher = reply["maintain_publisher"].Value<string>();
                string maintain_publish_time = reply["maintain_publish_time"].Value<string>();
                // A code other than "0", "1" or "2" reads the maintenance fields but opens no
                // notice.
                if (maintaincode=="1"|| maintaincode == "2")
                {
                    Singleton<NoticeModel>.Instance.OpenNotice(maintaincode, maintain_notice, maintain_publisher, maintain_publish_time);
               
                }
               
            }
        }
        else
        {
            // A failed award reply still continues the finish flow, without award data.
            UpgradCallBack();
        }
    }
    public void UpgradCallBack()
    {
        SingletonMonoBehaviour<NetManager>.Instance.GetBattleToServer(GetBattleInfoCallBack);
    }
    void GetBattleInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("战斗场景数据信息="+str);
        JObject reply = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (reply != null)
        {
            JObject data = reply["info"].Value<JObject>();
            url = data["scene_img_url"].Value<string>();
            masterUrl = data["scene_monster"].Value<string>();
            masterName = data["scene_monster_name"].Value<string>();
        }
        // BookFinish runs even when the battle reply fails to parse, leaving the scene fields
        // unchanged.
        SingletonMonoBehaviour<PerformanceController>.Instance.BookFinish();
    }
}
