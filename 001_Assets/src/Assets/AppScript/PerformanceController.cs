/*
 * Runs the picture-book reading screen. Awake wires the buttons, resets score and task state,
 * subscribes to ARReadController's read and score events, and sets up panels and camera controls
 * by GlobalVars.currReadBook.feature. OnReadEvent records each completed page and, on book
 * completion, starts server requests whose callbacks chain into more requests and result panels.
 * Leaving early goes from OnBack through a confirm prompt to ConfirmCallBack, then
 * ReadNoCompleteCallBack and ResultDeal, which award stars from the read percentage.
 * BookIsComplete, IsReturn and starNum are shared across these paths, and reading time counts from
 * startReadTime, set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;
using System;

public class PerformanceController : SingletonMonoBehaviour<PerformanceController>
{
    //绘本识读成功   前台表演者阅读  GlobalVars.currReadBook.
    GameObject maskButton;
    GameObject canvas;
    Button ReturnBtn;
    public GameObject CanvasBG;
    public GameObject DaYanLuModel;
    public GameObject CameraObj;
    Button RealCameraBtn;
    Button RealCameraStateBtn;
    /// <summary>
    /// Holds Time.realtimeSinceStartup taken in Awake; realtime is not affected by Time.timeScale,
    /// so pausing does not stop the reading clock.
    /// </summary>
    public float startReadTime = 0;
    /// <summary>
    /// Set once a completion path runs. It stops GetDubbingStarNum being called from both the
    /// page-complete and book-complete branches, and it makes OnBack skip the exit prompt. OnBack
    /// clears it again.
    /// </summary>
    bool BookIsComplete = false;
    /// <summary>
    /// 存储每页阅读状态
    /// </summary>
    public List<string> CompleteStateList = new List<string>();
    public PlayProcessView view;

    /// <summary>
    /// OnBack sets this to true and a BOOK_COMPLETE event sets it to false; BookFinish reads it to
    /// choose between starNum and a fixed 3 stars.
    /// </summary>
    bool IsReturn;
    /// <summary>
    /// 判断是否显示单元分数主界面时间
    /// </summary>
    public bool IsUnitScoreShowEnd = true;
    /// <summary>
    /// 阅读时间
    /// </summary>
    /// <returns></returns>
    public float endReadTIme() {
        // Elapsed seconds since Awake. Example: Awake at 12.5 s and a call at 100.5 s gives 88.
        // Callers that cast with (int) drop the fraction.
        return Time.realtimeSinceStartup - startReadTime;
    }



    // Use this for initialization
    void Awake()
    {
        // When offline, the current book is rebuilt from GlobalVars.BookId. Online, the
        // GlobalVars.currReadBook already in place is used as is.
        if (!MethodManager.Instance.GetNetworkState())
        {
            GlobalVars.currReadBook = new BookObject(GlobalVars.BookId);
        }

        // Transform.Find returns null for a missing child, so a renamed object under Canvas or
        // CanvasBG makes the following GetComponent calls throw.
        canvas = GameObject.Find("Canvas");
        ReturnBtn = canvas.transform.Find("Return").GetComponent<Button>();
        maskButton = canvas.GetComponentInChildren<CanvasGroup>().gameObject;
        RealCameraBtn = CanvasBG.transform.Find("RealCameraBtn").GetComponent<Button>();
        RealCameraStateBtn = CanvasBG.transform.Find("RealCameraStateBtn").GetComponent<Button>();
        ReturnBtn.onClick.AddListener(OnBack);
        RealCameraBtn.onClick.AddListener(OnClickRealCameraBtn);
        // Both camera buttons share one handler because they are the on and off faces of a single
        // toggle; OnClickRealCameraBtn shows whichever one matches the camera state.
        RealCameraStateBtn.onClick.AddListener(OnClickRealCameraBtn);

        CameraObj = CanvasBG.transform.Find("CameraPlane (1)").gameObject;

        // CNAndENObj must be assigned in the Inspector before Awake runs, because these lookups go
        // through it.
        ENBtn = CNAndENObj.transform.FindChild("BG/EN").gameObject;
        CNBtn = CNAndENObj.transform.FindChild("BG/CN").gameObject;
        LanguageBtn = CNAndENObj.transform.FindChild("BG").GetComponent<Button>();
        // Both language indicators start hidden; only a bilingual book shows one, further down in
        // Awake.
        ENBtn.SetActive(false);
        CNBtn.SetActive(false);
        LanguageBtn.onClick.AddListener(OnClickCNEN);

        startReadTime = Time.realtimeSinceStartup;
        if (GlobalVars.currReadBook.noMarkerPagesList.Count > 0)
        {
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.MarkerView);
        }
        ARReadController.Instance.OnReadEvent += OnReadEvent;
        ARReadController.Instance.OnPlayScoreEvent += OnPlayScoreEvent;
        ConfigReaderUI();
        // A new reading starts the report model at a score of 100 with zero right and total
        // clicks, so results from a previous book do not carry over.
        Singleton<SchoolReportModel>.Instance.CurScore = 100f;
        Singleton<SchoolReportModel>.Instance.RightClickNum = 0;
        Singleton<SchoolReportModel>.Instance.TotalClickNum = 0;
        Singleton<NetManagerModel>.Instance.IsInRead = true;
        ReturnBtn.gameObject.SetActive(false);
        // The progress panel can be missing; every use checks for null. It stays hidden until a
        // tap shows it through WaitBack.
        PlayProcessObj = ResManager.GetInstance().GetGameObject(UIPanelType.PlayProcessPanel);

        if (PlayProcessObj != null)
        {
            PlayProcessObj.SetActive(false);
        }

        //--剧场版任务有关--清空成功阅读绘本界面ID
        TaskModel.Instance.mMainView = null;
        // The book id is added only if absent, so SuccessBookList.Count counts distinct books.
        // Example: on a first book the count is 1 and task 3 (new tasks) or task 2 is requested.
        // On a second, different book the count is 2, so both thresholds pass and tasks 5 or 4 are
        // requested as well.
        TaskModel.Instance.SuccessPageList.Clear();
        if (!TaskModel.Instance.SuccessBookList.Contains(GlobalVars.BookId))
        {
            TaskModel.Instance.SuccessBookList.Add(GlobalVars.BookId);
        }
        if (TaskModel.Instance.IsNewTask())//最新
        {
            //阅读一本绘本
            if (TaskModel.Instance.SuccessBookList.Count >= 1)
            {
                TaskModel.Instance.GetTaskResult(3);
            }
            //阅读两本绘本
            if (TaskModel.Instance.SuccessBookList.Count >= 2)
            {
                TaskModel.Instance.GetTaskResult(5);
            }
        }
        else
        {
            //阅读一本绘本
            if (TaskModel.Instance.SuccessBookList.Count >= 1)
            {
                TaskModel.Instance.GetTaskResult(2);
            }
            //阅读两本绘本
            if (TaskModel.Instance.SuccessBookList.Count >= 2)
            {
                TaskModel.Instance.GetTaskResult(4);
            }
        }

        // The visible indicator mirrors GlobalVars.IsEnglishRead: EN when true, CN when false.
        if (GlobalVars.currReadBook.isBilingual)
        {

            if (GlobalVars.IsEnglishRead)
            {
                ENBtn.SetActive(true);
                CNBtn.SetActive(false);
            }
            else
            {
                ENBtn.SetActive(false);
                CNBtn.SetActive(true);
            }
        }
    }

    void OnPlayScoreEvent(string eventName, float time, bool pass, string data)
    {
        Debug.Log("答题结果响应===========================" + eventName + "=======time===" + time);
        // Each answer result goes unchanged to SchoolReportModel.ScoreDeal, which keeps CurScore
        // and the click counters that later uploads read.
        Singleton<SchoolReportModel>.Instance.ScoreDeal(eventName, time, pass, data);
    }

    void OnReadEvent(string eventName, int data)
    {
        // TrueIsComplete is set only when a dubbing book's last page completes. It drives the hint
        // at the end of this method. Here data is the page number that gets recorded.
        bool TrueIsComplete = false;
        if (eventName == ReadEvent.PAGE_COMPLETE)
        {

            //配音绘本，最后一页不说
            if (GlobalVars.currReadBook.feature == GlobalVars.DUBBING && ARPagesController.Instance.currPageIndex == GlobalVars.currReadBook.GetBookPageCount())
            {
                if (ARPagesController.Instance.currPageIndex == GlobalVars.currReadBook.GetBookPageCount())
                {
                    TrueIsComplete = true;
                    Singleton<UserDataManageModel>.Instance.Game_UserData2(data.ToString());
                    Singleton<PageNumModel>.Instance.AddDataCompleteDic(data);
                }
            }
            else
            {
                //添加完成状态数据
                Singleton<UserDataManageModel>.Instance.Game_UserData2(data.ToString());
                Singleton<PageNumModel>.Instance.AddDataCompleteDic(data);
            }

            //修改-- 翻页完成及阅读进度帮点上报
            if (GlobalVars.currReadBook.feature == GlobalVars.DUBBING && Singleton<PageNumModel>.Instance.PageCompleteStateDic.Count == GlobalVars.currReadBook.GetBookPageCount() && !BookIsComplete)
            {
                BookIsComplete = true;
                GetDubbingStarNum();
            }


            // Progress is reported after every completed page as completed count and total, for
            // example "5" and "12".
            Singleton<UserDataManageModel>.Instance.Game_UserData6(Singleton<PageNumModel>.Instance.PageCompleteStateDic.Count.ToString(), GlobalVars.currReadBook.GetBookPageCount().ToString());

            //颂读班
            if (GlobalVars.currReadBook.feature == GlobalVars.UNITREAD)
            {
                // Unit reading uploads the chapter score once, on the last chapter. The chain is
                // SaveUnitInfoCall, then getUnitScoreToServer, then GetUnitScoreInfoCall, which
                // opens the score panel.
                if (UnitView.Instance.IsCurChapterLast && IsUnitScoreShowEnd)
                {
                    IsUnitScoreShowEnd = false;
                    NetManager.Instance.saveUnitScoreToServer(UnitView.Instance.CurChapter, Singleton<SchoolReportModel>.Instance.CurScore.ToString(), endReadTIme().ToString(), Singleton<SchoolReportModel>.Instance.GetCorrectRateToServer(), SaveUnitInfoCall);
                }
            }
        }
        else if (eventName == ReadEvent.BOOK_COMPLETE)
        {
            if (GlobalVars.currReadBook.feature == GlobalVars.UNITREAD)
            {
                // Unit reading ignores BOOK_COMPLETE; it finishes only through the page-complete
                // path above.
                return;
            }
            Debug.Log("整个绘本完成了");
            // Clearing IsReturn makes BookFinish award 3 stars instead of starNum.
            IsReturn = false;

            if (GlobalVars.currReadBook.feature == GlobalVars.DUBBING)
            {
                if (!BookIsComplete)
                {
                    BookIsComplete = true;
                    GetDubbingStarNum();
                }
            }
            else
            {
                //绘本阅读完成数据
                Singleton<UserDataManageModel>.Instance.Game_UserData3();
                BookIsComplete = true;
                switch (GlobalVars.currReadBook.feature)
                {
                    case GlobalVars.QUALITYREAD:
                    case GlobalVars.NEWQUALITYREAD:
                    case GlobalVars.NEWQUALITYREAD3:
                        // When stages pass, or for NEWQUALITYREAD3, an audio clip plays first and
                        // QualityBookComplete runs when it ends. Otherwise it runs at once. It
                        // repeats the same test to pick between uploading the score and reporting
                        // 100% progress.
                        if (ARReadController.Instance.StagesPass() || GlobalVars.currReadBook.feature == GlobalVars.NEWQUALITYREAD3)
                        {
                            AudioManager.Instance.LocalAudioCallBack("Audio/lookscore", QualityBookComplete);
                        }
                        else
                        {
                            QualityBookComplete();
                        }

                        //服务器保存闯关状态
                        NetManager.Instance.SaveStageBook2ToServer(CompleteStateList.Count.ToString(), StateCompleteCall);
                        break;

                    default:
                        // Other features upload the reading time with a score of 0 and a rate of
                        // "0". The response then goes through GetSaveReadingRecordsToServer to the
                        // report panel.
                        NetManager.Instance.GetSaveReadingRecordsToServer((int)endReadTIme(), 0, "0", GetSaveReadingRecordsToServer);
                        break;
                }
            }
        }

        //没有完成全部阅读时候 配音绘本的提示
        if (GlobalVars.currReadBook.feature == GlobalVars.DUBBING && TrueIsComplete && BookIsComplete == false)
        {
            AudioManager.Instance.LocalAudio("Audio/findnodubbing", false);//找不到全部需要录制的页面哟
        }
    }
    /// <summary>
    /// 保存单元信息
    /// </summary>
    /// <param name="str"></param>
    void SaveUnitInfoCall(string str)
    {
        JObject json = MethodManager.Instance.ToJObject(str);
        // Only a response that parses to JSON goes on to fetch the chapter's score; otherwise the
        // chain stops without a message.
        if (json != null)
        {
            NetManager.Instance.getUnitScoreToServer(UnitView.Instance.CurChapter, GetUnitScoreInfoCall);
        }
    }

    /// <summary>
    /// 获取单元得分信息
    /// </summary>
    /// <param name="str"></param>
    void GetUnitScoreInfoCall(string str)
    {
        JObject json = MethodManager.Instance.ToJObject(str);
        if (json != null)
        {
            //是否有新记录 0：没有 1：有
            if (json["info"]["is_new_record"].Value<int>() == 0)
            {
                //没有 - 弹出单元得分View
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.UnitScoreView, false, true);
                UnitScoreView scView = ResManager.GetInstance().GetCompentForID<UnitScoreView>(UIPanelType.UnitScoreView);
                scView.SetInfo(json["info"]["general_record"].Value<JObject>());
            }
            else
            {
                //有新纪录 - 弹出检验报告View
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.SchoolReportNewView, false);
                SchoolReportNewView srnView = ResManager.GetInstance().GetCompentForID<SchoolReportNewView>(UIPanelType.SchoolReportNewView);
                srnView.SetInfo(null, json["info"]["new_record"].Value<JObject>(), true);
            }
        }
    }

    /// <summary>
    /// Left empty on purpose: the stage-save response needs no handling.
    /// </summary>
    void StateCompleteCall(string str)
    {
    }

    public void ReadCompleteCheck()
    {
        // Only audio and video books complete here, once every page is recorded. The BOOK_COMPLETE
        // event goes out through ARReadController, the controller whose OnReadEvent Awake
        // subscribed to.
        if (GlobalVars.currReadBook.feature == GlobalVars.AUDIOREAD || GlobalVars.currReadBook.feature == GlobalVars.VIDEOREAD)
        {
            if (Singleton<PageNumModel>.Instance.PageCompleteStateDic.Count == GlobalVars.currReadBook.GetBookPageCount())
            {
                ARReadController.Instance.DispatchEvent(ReadEvent.BOOK_COMPLETE, 0);
            }
        }
    }

    void GetDubbingScoreCall(string str)
    {
        JObject json = MethodManager.Instance.ToJObject(str);
        if (json != null)
        {
            // A before_max_score of 0 means no earlier score, so the release view opens. A new
            // score at or below the old one opens it too. Only a higher score opens the high-score
            // view. Example: previous 80, new 92 opens DubbingHeighScoreView with 80, 92 and
            // over_rate.
            if (json["info"]["before_max_score"].Value<int>() == 0)
            {
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReleaseDubbingView, true);
            }
            else
            {
                if (Singleton<DubbingModel>.Instance.GetDubbingScore() <= json["info"]["before_max_score"].Value<int>())
                {
                    Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReleaseDubbingView, true);
                }
                else
                {
                    Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.DubbingHeighScoreView, true);
                    DubbingHeighScoreView hsView = ResManager.GetInstance().GetCompentForID<DubbingHeighScoreView>(UIPanelType.DubbingHeighScoreView);
                    hsView.SetInfo(json["info"]["before_max_score"].Value<int>(), Singleton<DubbingModel>.Instance.GetDubbingScore(), json["info"]["over_rate"].Value<string>());
                }
            }
        }
    }

    /// <summary>
    /// 获取服务器阅读分数
    /// </summary>
    /// <param name="str"></param>
    void GetSaveReadingRecordsToServer(string str)
    {
        Debug.Log("分数结果：" + str);
        JObject json = MethodManager.Instance.ToJObject(str);
        if (json != null)
        {
            //完成阅读数据
            Singleton<UserDataManageModel>.Instance.Book_UserData24();

            // After the reading record is saved, the newest records are fetched and handed to
            // OpenReportDeal to choose a report panel.
            NetManager.Instance.GetNewReadingRecordsToServer(OpenReportDeal);
        }
    }
    /// <summary>
    /// 获取服务器阅读分数
    /// </summary>
    /// <param name="str"></param>
    void OpenReportDeal(string str)
    {
        Debug.Log("分数报告结果：" + str);
        JObject json = MethodManager.Instance.ToJObject(str);
        if (json != null)
        {
            // is_new_record is compared as the strings "0" and "1"; any other value opens no
            // panel. Both panels receive CurBookReadComplete, so the 100% progress upload follows
            // the report.
            if (json["info"]["is_new_record"].Value<string>() == "0")
            {
                //没有 - 弹出检验报告View
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.SchoolReportView);
                SchoolReportView sView = ResManager.GetInstance().GetCompentForID<SchoolReportView>(UIPanelType.SchoolReportView);
                sView.SetInfo(CurBookReadComplete, json["info"]["general_record"]["zip_word_num"].Value<string>(), json["info"]["general_record"]["zip_sentence_num"].Value<string>(), json["info"]["general_record"]["current_reading_times"].Value<string>());
            }
            else if (json["info"]["is_new_record"].Value<string>() == "1")
            {
                //有新纪录 - 弹出检验报告View
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.SchoolReportNewView, false);
                SchoolReportNewView srnView = ResManager.GetInstance().GetCompentForID<SchoolReportNewView>(UIPanelType.SchoolReportNewView);
                srnView.SetInfo(CurBookReadComplete, json["info"]["new_record"].Value<JObject>(), false);
            }
        }
    }


    void QualityBookComplete()
    {
        // A passing quality book uploads its real score and correct rate; a failing one skips the
        // score and reports 100% progress directly.
        if (ARReadController.Instance.StagesPass() || GlobalVars.currReadBook.feature == GlobalVars.NEWQUALITYREAD3)
        {
            Debug.Log("QualityBookComplete=========");
            NetManager.Instance.GetSaveReadingRecordsToServer((int)endReadTIme(), (int)Singleton<SchoolReportModel>.Instance.CurScore, Singleton<SchoolReportModel>.Instance.GetCorrectRateToServer(), GetSaveReadingRecordsToServer);
        }
        else
        {
            CurBookReadComplete();
        }
    }

    void ConfigReaderUI()
    {

        //缺失绘本标记提示
        if (GlobalVars.currReadBook.noMarkerPagesList.Count > 0)
        {
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.MarkerView);
        }
        //页数提示
        if (GlobalVars.currReadBook.pageImagesList.Count >= 80) {
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.PageView2);
        }else{
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.PageView);
        }
        //开始阅读绘本
        Singleton<UserDataManageModel>.Instance.Game_UserData1();
        //默认关闭camera画面
        CameraObj.SetActive(false);
        RealCameraStateBtn.gameObject.SetActive(true);
        RealCameraBtn.gameObject.SetActive(false);
        CanvasBG.SetActive(true);//camera开关控制界面
        DaYanLuModel.SetActive(true);
        switch (GlobalVars.currReadBook.feature)
        {
            case GlobalVars.AUDIOREAD:
                Debug.Log("绘本类型：GlobalVars.AUDIOREAD");
                //音频绘本 提示；
                AudioManager.Instance.LocalAudio("Audio/prompt", false);//发音不标准时无得分情况，请试试看
                break;
            case GlobalVars.VIDEOREAD:
                Debug.Log("绘本类型：GlobalVars.VIDEOREAD");
                RealCameraStateBtn.gameObject.SetActive(false);
                RealCameraBtn.gameObject.SetActive(false);
                AudioManager.Instance.LocalAudio("Audio/prompt", false);//发音不标准时无得分情况，请试试看
                break;
            case GlobalVars.QUALITYREAD:
            case GlobalVars.NEWQUALITYREAD:
            case GlobalVars.NEWQUALITYREAD3:
                Debug.Log("绘本类型：GlobalVars.QUALITYREAD || GlobalVars.NEWQUALITYREAD || GlobalVars.NEWQUALITYREAD3");
                break;
            case GlobalVars.DUBBING:
                Debug.Log("绘本类型：GlobalVars.DUBBING");
                // The dubbing score list is cleared so GetDubbingScore reflects only this reading.
                Singleton<DubbingModel>.Instance.ScoreList.Clear();
                break;
            case GlobalVars.UNITREAD:
                Debug.Log("绘本类型：GlobalVars.UNITREAD");
                break;
            default:
                Debug.Log("绘本类型：Other");
                CanvasBG.SetActive(false);//关闭照相控制器
                DaYanLuModel.SetActive(false);
				RealCameraStateBtn.gameObject.SetActive(false);
                RealCameraBtn.gameObject.SetActive(false);
                break;
        }

    }
    void OnDisable()
    {
        // DaYanLuModel is hidden only when CanvasBG is set. IsInRead is reset regardless, undoing
        // what Awake set.
        if (CanvasBG != null)
        {
            CanvasBG.SetActive(false);
            if (DaYanLuModel != null)
            {
                DaYanLuModel.SetActive(false);
            }
            
        }
        

        Singleton<NetManagerModel>.Instance.IsInRead = false;
    }

    // Update is called once per frame
    void Update()
    {
        // While a UI element is selected, the whole Update is skipped, so a tap on a button does
        // not also start WaitBack.
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            // Each press starts its own WaitBack. When presses overlap, the first coroutine to
            // finish hides the controls.
            StartCoroutine(WaitBack());
        }
        //重置状态
        if (ARPagesController.Instance.IsNewPage)
        {
            // The new-page flag is only cleared here; nothing else reacts to it in this method.
            ARPagesController.Instance.IsNewPage = false;

        }

        // Holding B or N sets the reading language directly. Unlike OnClickCNEN, this does not
        // update the indicator or re-read the page.
        if (Input.GetKey(KeyCode.B))
        {
            GlobalVars.IsEnglishRead = true;
        }
        if (Input.GetKey(KeyCode.N))
        {
            GlobalVars.IsEnglishRead = false;
        }
    }


    IEnumerator WaitBack()
    {
        // Shows the return button and progress panel for 3 seconds. WaitForSeconds uses scaled
        // time, so a zero timeScale keeps them visible.
        ReturnBtn.gameObject.SetActive(true);
        if (PlayProcessObj != null)
        {
            PlayProcessObj.SetActive(true);
        }
        yield return new WaitForSeconds(3);
        ReturnBtn.gameObject.SetActive(false);
        if (PlayProcessObj != null)
        {
            PlayProcessObj.SetActive(false);
        }
    }
    /// <summary>
    /// 按键 返回
    /// </summary>
    public void OnBack()
    {
        // IsReturn marks an early exit for BookFinish. A finished book only clears BookIsComplete
        // and gets no prompt; an unfinished one goes on to the exit confirmation.
        IsReturn = true;
        if (view != null)
        {
            view.OnClickPause();
        }
        if (BookIsComplete)
        {
            DebugLogManager.DebugInfo("绘本阅读完成点击返回");
            BookIsComplete = false;
        }
        else
        {
            DebugLogManager.DebugInfo("绘本阅读中途点击返回 阅读进度===============" + GlobalVars.currReadBook.GetCurBookReadProcess());
            NewReturn();
        }
    }
    void NewReturn()
    {
        OrdinaryBookReturn();
    }
    void OnClickRealCameraBtn()
    {
        //camera开关按键
        if (CameraObj.activeInHierarchy)
        {
            CameraObj.SetActive(false);
            RealCameraBtn.gameObject.SetActive(false);
            RealCameraStateBtn.gameObject.SetActive(true);
        }
        else
        {
            CameraObj.SetActive(true);
            RealCameraBtn.gameObject.SetActive(true);
            RealCameraStateBtn.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// 绘本完成前返回
    /// </summary>
    void OrdinaryBookReturn()
    {
        Debug.Log("普通绘本流程中途返回");
        // Confirming this two-button prompt runs ConfirmCallBack; the second button passes no
        // callback.
        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "确认退出", "是否退出当前阅读", "是", ConfirmCallBack, false, "否");
    }
    /// <summary>
    /// 阅读计划绘本中途返回
    /// </summary>
    void ReadPlanRetun()
    {

        //中途返回缺少的时间：
        Debug.Log("阅读计划绘本流程中途返回");
        //提示
        if (GlobalVars.currReadBook.GetCurBookReadProcess() < 80)
        {
            // Progress below 80 percent plays READTREE clip "13", otherwise clip "4". Neither clip
            // has a completion callback.
            AudioManager.Instance.LocalAudioCallBack(GlobalVars.READTREE + "13", null);       //<80%：     话音：超过80%才可以算做完成阅读，要不要继续舞台呢？（飘、超）下次记得要坚持下去呀！
        }
        else
        {
            AudioManager.Instance.LocalAudioCallBack(GlobalVars.READTREE + "4", null);       //>=80%： 话音： 恭喜小朋友完成了绘本阅读，（飘、超）要再看看还有哪些地方可以拿到星星吗？
        }

        Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReturnStarView);
        ReturnStarView rsView = ResManager.GetInstance().GetCompentForID<ReturnStarView>(UIPanelType.ReturnStarView);
        // before_child_star comes from CurPlanBookInfo, and ConfirmCallBack becomes the view's
        // callback, so confirming follows the normal exit path.
        rsView.SetInfo(Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["before_info"]["before_child_star"].Value<int>(), ConfirmCallBack);
    }


    void ConfirmCallBack()
    {
        // Quality features upload their real score and correct rate; others send 0 and "0". Every
        // response goes to GetTime, which ignores it.
        Singleton<UserDataManageModel>.Instance.Game_UserData5();
        switch (GlobalVars.currReadBook.feature)
        {
            case GlobalVars.QUALITYREAD:
            case GlobalVars.NEWQUALITYREAD:
            case GlobalVars.NEWQUALITYREAD3:
                NetManager.Instance.GetSaveReadingRecordsToServer((int)endReadTIme(), (int)Singleton<SchoolReportModel>.Instance.CurScore, Singleton<SchoolReportModel>.Instance.GetCorrectRateToServer(), GetTime, 1);
                break;
            default:
                NetManager.Instance.GetSaveReadingRecordsToServer((int)endReadTIme(), 0, 0.ToString(),GetTime, 1);
                break;
        }
        if (GlobalVars.currReadBook.feature != GlobalVars.DUBBING)
        {
            // Non-dubbing books report partial progress as a percentage string, for example 60
            // becomes "60%". The reply reaches ReadNoCompleteCallBack. Dubbing books leave at
            // once, to the scanner scene or to the group package's book list.
            NetManager.Instance.GetReadProcessToServer(GlobalVars.currReadBook.GetCurBookReadProcess() + "%", endReadTIme().ToString(), ReadNoCompleteCallBack);
        }
        else if(!GlobalVars.IsGroupPackage)
        {
            MethodManager.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
        }
        else
        {
            //阅读计划跳包列表
            LoadBookListScene();
        }
    }
    /// <summary>
    /// 仅仅成功发送数据
    /// </summary>
    /// <param name="str"></param>
    void GetTime(string str)
    {
    }
    /// <summary>
    /// 阅读未完成就阅读返回
    /// </summary>
    /// <param name="str"></param>
    void ReadNoCompleteCallBack(string str)
    {
        DebugLogManager.DebugInfo("阅读未完成数据=" + str);
        JObject json = MethodManager.Instance.ToJObject(str);
        if (json != null)
        {
            //判断升级
            if (json["info"]["is_upgrade"].Value<int>() == 1)
            {
                //弹出升级界面
                Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.UpgradeView, false, true);
                UpgradeView uView = ResManager.GetInstance().GetCompentForID<UpgradeView>(UIPanelType.UpgradeView);
                uView.SetInfo(json["info"]["upgrade_info"].Value<JObject>(), ResultDeal);

            }
            else
            {
                ResultDeal();
            }
            if (json["info"]["child_level"] != null)
            {
                GlobalVars.UserDatas.UserLevel = json["info"]["child_level"].Value<int>();
            }

            // Only the total is checked for presence; upgrade_star_read_num is read alongside it.
            if (json["info"]["progress_info"]["upgrade_star_total_num"] != null)
            {
                GlobalVars.UserDatas.UserTotalProcess = json["info"]["progress_info"]["upgrade_star_total_num"].Value<int>();
                GlobalVars.UserDatas.UserCurProcess = json["info"]["progress_info"]["upgrade_star_read_num"].Value<int>();
            }
        }

    }

    /// <summary>
    /// Set by ResultDeal and read again by BookFinish when the reader returned early. It stays 0 if
    /// ResultDeal never ran.
    /// </summary>
    int starNum;
    void ResultDeal()
    {
        // Percent to stars: below 50 opens ReadNoCompleteView, 50 to under 70 gives 1, 70 to under
        // 100 gives 2, exactly 100 gives 3. A value above 100 leaves 0. Example: 65 percent gives
        // 1 star.
        if (GlobalVars.currReadBook.GetCurBookReadProcess() >= 50)
        {
            starNum = 0;
            if (GlobalVars.currReadBook.GetCurBookReadProcess() >= 50 && GlobalVars.currReadBook.GetCurBookReadProcess() < 70)
            {
                starNum = 1;
            }
            else if (GlobalVars.currReadBook.GetCurBookReadProcess() >= 70 && GlobalVars.currReadBook.GetCurBookReadProcess() < 100)
            {
                starNum = 2;
            }
            else if (GlobalVars.currReadBook.GetCurBookReadProcess() == 100)
            {
                starNum = 3;
            }
            //阅读未完成弹出阅读结果 继续舞台
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReturnStarView);
            ReturnStarView rsView = ResManager.GetInstance().GetCompentForID<ReturnStarView>(UIPanelType.ReturnStarView);
            // ReturnStarView receives the star count and NetManagerModel's UpgradCallBack as its
            // continue action.
            rsView.SetInfo(starNum, Singleton<NetManagerModel>.Instance.UpgradCallBack);
        }
        else
        {
            //阅读未完成
            //打开弹出框  回到星球
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReadNoCompleteView, false, true);
            ReadNoCompleteView view = ResManager.GetInstance().GetCompentForID<ReadNoCompleteView>(UIPanelType.ReadNoCompleteView);
            // Closing the not-complete view goes back to the scanner scene.
            view.SetCallBack(LoadReadNoCompleteCall);
        }


    }
    void LoadReadNoCompleteCall()
    {
        MethodManager.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
    }

    /// <summary>
    /// 绘本是否全部完成
    /// </summary>
    public void BookFinish()
    {
        // The camera is hidden, and the reward panel opens only after the "read1" guide clip
        // finishes. Group packages always get 3 stars and the book-list loader. Otherwise an early
        // return uses starNum, and a completed book gets 3 with LoadBattleInfo.
        CameraObj.SetActive(false);
        //加载并播放音频 恭喜你完成绘本阅读，等会可以领取奖励的哦。
        AudioManager.Instance.LocalAudioCallBack(GlobalVars.GUILDAUDIO + "read1", () => {
            //加载完成绘本奖励面板
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReadCompleteView, true);
            ReadCompleteView view = ResManager.GetInstance().GetCompentForID<ReadCompleteView>(UIPanelType.ReadCompleteView);
            // 进度奖励--替换--获取文献点;
            Debug.LogError(IsReturn + "===" + GlobalVars.IsGroupPackage);
            if (IsReturn)
            {
                if (!GlobalVars.IsGroupPackage)
                {
                    view.SetCallBack(LoadBattleInfo, starNum);
                }
                else
                {
                    view.SetCallBack(LoadBookListScene, 3);
                }
            }
            else
            {
                if (!GlobalVars.IsGroupPackage)
                {
                    view.SetCallBack(LoadBattleInfo, 3);
                }
                else
                {
                    view.SetCallBack(LoadBookListScene, 3);
                }
            }
        });
    }
    /// <summary>
    /// 无参数
    /// </summary>
    void LoadBookListScene()
    {
        DebugLogManager.DebugInfo("下载绘本接口===" + GlobalVars.GETBOOK_URL);
        // Requests the group book's resources, sending GroupBookId, fixed recognition and platform
        // values, and the camera device index. Any error text shows a retry message and stops;
        // otherwise the body goes to OnBookInfoResponse.
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.GETBOOK_URL, new System.Collections.Specialized.NameValueCollection(){
                {"book_id",GlobalVars.GroupBookId},
                {"recognition","voidar"},
                {"camera",GlobalVars.CameraDevice_Idx.ToString()},
                {"app_assetbundle","android"}
                }, (WWWResponse response) =>
                {
                    if (!string.IsNullOrEmpty(response.ErrorText))
                    {
                        Debug.Log("PerfomanceController 下载绘本 Error:" + response.ErrorText);
                        SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("绘本下载出错，请重新识别");
                        return;
                    }
                    var result = response.getData<string>();
                    DebugLogManager.DebugInfo("绘本Result =" + result);
                    OnBookInfoResponse(result, GlobalVars.GroupBookId);
                }, true);
    }

    void OnBookInfoResponse(string jsonStr, string bookId)
    {
        // An unparsable reply shows a generic message. An empty info array shows the server's
        // resultmsg. BookLayer falls back to 1 when layer is absent. The book list is stored in
        // GlobalVars before the package scene loads.
        var json = MethodManager.Instance.ToJObject(jsonStr);
        if (json == null)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("没有查询到这本书阅读资源，换本书试试吧！");
            return;
        }
        var jsonInfo = json["info"].Value<JArray>();
        if (jsonInfo == null || jsonInfo.Count == 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(json["resultmsg"].Value<string>());
            return;
        }

        if (json["layer"] != null)
        {
            GlobalVars.BookLayer = json["layer"].Value<int>();
        }
        else
        {
            GlobalVars.BookLayer = 1;
        }

        GlobalVars.bookList = jsonInfo;
        GlobalVars.IsPlayListSockAudio = true;

        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.PACKAGE_SCENE, false);
    }

    /// <summary>
    /// 加载战斗场景信息
    /// </summary>
    void LoadBattleInfo()
    {
        // Despite its name, this only loads the scanner scene.
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
    }
    void BattleMapCall(WWW www)
    {
        // Turns the downloaded texture into a sprite over its full size with a centred pivot. The
        // monster prefab then loads from an asset bundle, and only after it arrives does the
        // scanner scene load.
        Texture2D tx2d = www.texture;
        Singleton<MapModel>.Instance.BattleMap = Sprite.Create(tx2d, new Rect(0, 0, tx2d.width, tx2d.height), new Vector2(0.5f, 0.5f));
        DebugLogManager.DebugInfo("战斗场景地图加载完成");
        SingletonMonoBehaviour<WWWManager>.Instance.LoadServerAssetsBundle(Singleton<NetManagerModel>.Instance.masterUrl, Singleton<NetManagerModel>.Instance.masterName, (GameObject prefab) =>
        {
            Singleton<MapModel>.Instance.BattleMonster = prefab;
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
        });
    }
    /// <summary>
    /// 当前绘本阅读完成
    /// </summary>
    public void CurBookReadComplete()
    {
        // Reports the book as 100% read with the elapsed time; NetManagerModel.ReadComplete
        // handles the reply.
        NetManager.Instance.GetReadProcessToServer("100%", endReadTIme().ToString(), Singleton<NetManagerModel>.Instance.ReadComplete);

    }
    /// <summary>
    /// 获取当前绘本星级
    /// </summary>
    private int GetCurBookStar()
    {
        // Searches GlobalVars.bookList in order for the current BookId and returns the first
        // match's book_star. It returns 0 when the list is null or holds no match.
        int curStar = 0;
        if (GlobalVars.bookList != null)
        {
            for (int i = 0; i < GlobalVars.bookList.Count; i++)
            {
                JObject json = GlobalVars.bookList[i].Value<JObject>();
                if (json["book_id"].Value<string>() == GlobalVars.BookId)
                {
                    curStar = json["book_star"].Value<int>();
                    break;
                }
            }
        }

        return curStar;
    }

    void GetDubbingScore()
    {
        // Sends this reading's dubbing score; GetDubbingScoreCall compares the reply with the
        // previous best.
        NetManager.Instance.getTabInfoToServer(Singleton<DubbingModel>.Instance.GetDubbingScore(), GetDubbingScoreCall);
    }

    void DubbingComplete()
    {
        //加载完成绘本奖励面板
        Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.ReadCompleteView, true);
        // The reward panel shows dubbingStarNum, and its callback runs GetDubbingScore, so the
        // score comparison follows the reward.
        ReadCompleteView view = ResManager.GetInstance().GetCompentForID<ReadCompleteView>(UIPanelType.ReadCompleteView);
        // 进度奖励--替换--获取文献点;
        view.SetCallBack(GetDubbingScore, dubbingStarNum);
    }
    /// <summary>
    /// Filled from the server's info value in GetDubbingStarCall. If parsing fails it keeps its
    /// previous value, 0 at first.
    /// </summary>
    int dubbingStarNum;

    void GetDubbingStarNum()
    {
        NetManager.Instance.getSaveBookStarToServer(GetDubbingStarCall);
    }

    void GetDubbingStarCall(string info)
    {
        Debug.Log("返回配音星星数：" + info);
        JObject json = MethodManager.Instance.ToJObject(info);
        if (json != null)
        {
            dubbingStarNum = json["info"].Value<int>();
        }
        // At least one star marks dubbing as ended and shows the reward panel; otherwise the flow
        // skips straight to the score comparison.
        if (dubbingStarNum > 0)
        {
            Singleton<DubbingModel>.Instance.IsDubbingEnd = true;
            DubbingComplete();
        }
        else
        {
            GetDubbingScore();
        }
    }

    //中英版转换
    Button LanguageBtn;
    GameObject PlayProcessObj = null;
    static System.Action<GameObject> nk;
    /// <summary>
    /// Inspector reference to the language toggle; Awake finds the EN and CN indicators and the BG
    /// button under it.
    /// </summary>
    public GameObject CNAndENObj;
    GameObject ENBtn;
    GameObject CNBtn;

    void OnClickCNEN()
    {
        // The flag flips, the matching indicator shows, and a current page is read again so it
        // switches language. This is skipped while currPageIndex is -1.
        GlobalVars.IsEnglishRead = !GlobalVars.IsEnglishRead;
        if (GlobalVars.IsEnglishRead)
        {
            ENBtn.SetActive(true);
            CNBtn.SetActive(false);
        }
        else
        {
            ENBtn.SetActive(false);
            CNBtn.SetActive(true);
        }
        if (ARPagesController.Instance.currPageIndex != -1)
        {
            ARPagesController.Instance.ReadPage(ARPagesController.Instance.currPageIndex, false);
        }
    }
}
