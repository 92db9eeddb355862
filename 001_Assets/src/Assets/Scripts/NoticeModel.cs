/// <summary>
/// Stores the latest notice fields and decides whether to show them: for the main caller, code "2"
/// opens NoticeView with the callback and any other code runs the callback at once; otherwise only
/// code "1" opens the view, without a callback, and other codes show nothing.
/// </summary>
public class NoticeModel : Singleton<NoticeModel> {
    public string Code;
    public string Content;
    public string Team;
    public string Time;
    public void OpenNotice(string code , string content,string team,string time,bool isMain = false,System.Action call = null) {
        Code = code;
        Content = content;
        Team = team;
        Time = time;
        if(isMain) {
            if(Code == "2") {
                PanelManager.Instance.OpenPanel((int)UIPlanelID.NoticeView, false, true, false);
                NoticeView noticeView = ResManager.GetInstance().GetCompentForID<NoticeView>((int)UIPlanelID.NoticeView);
                noticeView.SetInfo(Code,Content,Team,Time,call);
            } else {
                if(call!=null) { 
                    call();
                }
            }
        } else {
            if(Code == "1") {//it is update version code
                PanelManager.Instance.OpenPanel((int)UIPlanelID.NoticeView, false, true, false);
                NoticeView noticeView = ResManager.GetInstance().GetCompentForID<NoticeView>((int)UIPlanelID.NoticeView);
                noticeView.SetInfo(Code,Content,Team,Time);
            }
        }
    }
}
