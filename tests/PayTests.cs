/*
 * Drives the paid features (VIP, balance, pay prompts, orders, shop and wardrobe) through the
 * engine host and a stub server. The constructor sets up a non-VIP user with 12 coins and serves
 * default replies. Reply and Refuse queue what the server answers for a URL before the tap that
 * sends the request; TestApp.Seen reads back the fields the code actually sent, and RunUntil waits
 * for asynchronous replies to reach the UI or GlobalVars. State lives in singletons and
 * GlobalVars, so each test sets whatever it relies on before opening a panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 16: VIP (45), my balance (54), the pay prompts (55, 57), the payment orders and the gold shop (15, 16, 26, 17).
public class PayTests {
    /// <summary>
    /// Path prefixes for the family settings page (35), the VIP package rows (45) and the shop or
    /// wardrobe grid. For example, Rows + "Pay2/Title" becomes "VIPPayInfo/PayObj/Pay2/Title".
    /// </summary>
    const string Set = "ScrollView/Viewport/BG/", Rows = "VIPPayInfo/PayObj/", Cells = "Scroll View/Viewport/Content";
    /// <summary>
    /// Full URLs, so that queued replies and Seen lookups match the exact address the code
    /// requests.
    /// </summary>
    static readonly string BuyIndex = GlobalVars.BASE_URL + "api/V3/buy/index", Query = GlobalVars.BASE_URL + "api/V3/order/queryOrderPayStatus";
    /// <summary>
    /// A fixed VIP expiry in Unix seconds. Date formats it through the app's own GetDateTime, so
    /// expected date text goes through the same conversion as the views.
    /// </summary>
    static readonly long Until = new DateTimeOffset(2031, 6, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

    /// <summary>
    /// Runs before every test, since xUnit builds a new instance for each one.
    /// </summary>
    public PayTests() {
        Scanner.Fresh();
        // logged in as LoginController leaves it: not VIP, few coins; no task today
        GlobalVars.UserDatas = new UserData { Name = "Mimi", UserGold = 12, VipExpired = "0", NetworkState = "wifi-only" };
        EquipmentInfoModel shop = Singleton<EquipmentInfoModel>.Instance;
        // Clears the shop and pack data a previous test cached, so waits on UserInfo or ShopInfo
        // only end once this test's reply arrives.
        shop.ShopInfo = shop.UserInfo = null;
        Singleton<PayController>.Instance.PayCallback = null;
        // The task reply is queued before Scanner.Load so that the load finds it waiting.
        Reply(GlobalVars.GETTASK_URL, new { is_task = 0 });
        Scanner.Load();
        // The default packages are for a non-VIP user; the VIP theory serves them again to match
        // its own case.
        ServePackages("0");
        Reply(GlobalVars.DEFAULTCHILD_URL, new { child_id = "7", nickname = "Mimi", birthday = "2019-01-15", sex = "2", avatar = "", child_level = 3,
            upgrade_star_total_num = 10, upgrade_star_read_num = 4, total_read_zip = 12, total_read_day = 9, total_read_min = 95, today_read_min = 15, lead_child_num = "1" });
    }

    static PanelManager Panels => Singleton<PanelManager>.Instance;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    static GameObject Child(int id, string path) => Panel(id).transform.Find(path).gameObject;
    static string Text(int id, string path) => Child(id, path).GetComponent<Text>().text;
    /// <summary>
    /// Checks activeSelf, so a child counts as on even while its panel is hidden; use Shown for the
    /// panel itself.
    /// </summary>
    static bool On(int id, string path) => Child(id, path).activeSelf;
    static void Tap(int id, string path) => EngineHost.Tap(Child(id, path));
    /// <summary>
    /// Assigning InputField.text fires its onValueChanged in Unity, so typing here reaches the
    /// view's input handlers just as typing by hand would.
    /// </summary>
    static void Type(int id, string path, string text) => Child(id, path).GetComponent<InputField>().text = text;
    static T View<T>(int id) where T : Component => ResManager.GetInstance().GetCompentForID<T>(id);
    /// <summary>
    /// Wraps info in the server envelope. For example, Reply(url, new { is_task = 0 }) serves
    /// {"errorcode":0,"msg":"ok","info":{"is_task":0}}; tests pass msg when the shown message is
    /// checked.
    /// </summary>
    static void Reply(string url, object info, string msg = "ok") => TestApp.Reply(url, JObject.FromObject(new { errorcode = 0, msg, info }).ToString());
    /// <summary>
    /// A nonzero errorcode with msg "refused"; the failure tests wait for that text on panel 999.
    /// </summary>
    static void Refuse(string url) => TestApp.Reply(url, "{\"errorcode\":1,\"msg\":\"refused\"}");
    static string Date(string format) => Singleton<UserDataManage>.Instance.GetDateTime(Until).ToString(format);

    /// <summary>
    /// Every field is a string. is_recommend "1" marks the package that is selected when the list
    /// opens.
    /// </summary>
    static object Package(string id, string name, string rmb, string deer, string recommend) =>
        new { package_id = id, package_name = name, package_rmb_price = rmb, package_deer_price = deer, is_recommend = recommend };

    /// <summary>
    /// The Year package is recommended in the VIP list and the 600 package in the recharge list.
    /// vip_expired is filled only when isVip is "1".
    /// </summary>
    static void ServePackages(string isVip) => Reply(BuyIndex, new {
        user_vip = new { is_vip = isVip, vip_expired = isVip == "1" ? Until.ToString() : "", vip_slogan = "Read every book" },
        vip_package = new[] { Package("1", "Month", "30", "3000", "0"), Package("2", "Year", "198", "19800", "1") },
        recharge_package = new[] { Package("11", "600", "6", "600", "1") } });

    // the user as USERDATA_URL gives it after a purchase: VIP, with its coins
    static void ServeVipUser(string coins = "200") => Reply(GlobalVars.USERDATA_URL, new { user_money = coins, vip_expired = Until.ToString(), is_vip = "1",
        user_network = "wifi-only", user_eye_model_time = "0", user_notify_status = "0", has_child = "0", channel_status = 1 });

    // the parents' check (31) answered right: its callback runs
    static void Answer() {
        // Passes the parents' check by multiplying the first and third space-separated tokens of
        // the question. For example, tokens 3 and 4 give the answer "12".
        string[] sum = Text(31, "Question").Split(' ');
        Type(31, "InputField", (int.Parse(sum[0]) * int.Parse(sum[2])).ToString());
        Tap(31, "Confirm");
    }

    // the home's family button: the check, then the settings page (35) filled
    static void OpenFamily() {
        // IsMainEnter is set before the check opens, so the check follows the home path; the wait
        // then ends only once page 35 shows the loaded user name.
        Singleton<FamilySetModel>.Instance.IsMainEnter = true;
        Panels.OpenPanel(31, true, false, false);
        View<FamilyCenterView>(31).SetCallBack(null, true);
        Answer();
        TestApp.RunUntil(() => Text(35, Set + "HeadInfo/Name") == "Mimi");
    }

    // 45 as FamilySetView opens it, its packages served
    static void OpenVip() {
        // Waits until the recommended Year package is selected, which is when its price 19800
        // shows on the pay button.
        Panels.OpenPanel(45);
        TestApp.RunUntil(() => Text(45, "PayBtn/goldNum") == "19800");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OpenMemberOrRenewShowsTheServedPackagesWithTheRecommendedOneSelected(bool vip) {
        // Both IsVip and the expiry are set first, so a VIP user has a date for panel 45 to show.
        // The packages are served with a matching is_vip.
        GlobalVars.UserDatas.IsVip = vip;
        GlobalVars.UserDatas.VipExpired = Until.ToString();
        ServePackages(vip ? "1" : "0");
        OpenFamily();
        // A VIP user reaches panel 45 through RenewBtn, anyone else through OpenMember.
        Tap(35, Set + "ProcessInfo/VIPInfo/" + (vip ? "RenewBtn" : "OpenMember"));
        TestApp.RunUntil(() => Text(45, "PayBtn/goldNum") == "19800");
        Assert.Equal(vip ? "您的会员将于：" + Date("yyyy-MM-dd") + " 到期" : "您当前未开通会员", Text(45, "VIPDescInfo/Desc"));
        Assert.Equal(vip, On(45, "VIPDescInfo/VIPState"));
        Assert.Equal(vip ? "会员续费" : "开通会员", Text(45, "VIPPayInfo/Desc1"));
        Assert.Equal("Read every book", Text(45, "VIPDescInfo/VIPDesc"));
        // The coins shown are the user's 12 from the constructor.
        Assert.Equal("12", Text(45, "Diamonds/Num"));
        Assert.Equal(("Month", "3000"), (Text(45, Rows + "Pay1/Title"), Text(45, Rows + "Pay1/icon/Text")));
        Assert.Equal("Year", Text(45, Rows + "Pay2/Title"));
        Assert.True(On(45, Rows + "Pay2/StateBG") && On(45, Rows + "Pay2/Recommend"));
        Assert.False(On(45, Rows + "Pay1/StateBG") || On(45, Rows + "Pay1/Recommend"));
        // Only two VIP packages were served, so the third row stays hidden.
        Assert.False(On(45, Rows + "Pay3"));
        Assert.True(Child(45, "PayBtn").GetComponent<Button>().interactable);
        // Opening the panel must leave IsVip as it was set.
        Assert.Equal(vip, GlobalVars.UserDatas.IsVip);

        // Selecting Month moves the selection mark and puts its 3000 on the pay button.
        Tap(45, Rows + "Pay1");
        Assert.Equal("3000", Text(45, "PayBtn/goldNum"));
        Assert.True(On(45, Rows + "Pay1/StateBG") && !On(45, Rows + "Pay2/StateBG"));
    }

    [Fact]
    public void PayWithTooFewCoinsAsksToTopUpTheMissingYuanOnMyBalance() {
        // 12 coins are short of 19800, so paying shows the in-panel PayPrompt rather than confirm
        // prompt 32; BGBtn dismisses it.
        OpenVip();
        Tap(45, "PayBtn");
        Assert.True(On(45, "PayPrompt"));
        Assert.False(Shown(32));
        Tap(45, "PayPrompt/BGBtn");
        Assert.False(On(45, "PayPrompt"));

        Tap(45, "PayBtn");
        // Going on to pay closes the prompt and opens My Balance for the shortfall: 19800 - 12 =
        // 19788 coins, and 197.88 yuan rounds up to 198.
        Tap(45, "PayPrompt/PayBtn");
        Assert.False(On(45, "PayPrompt"));
        Assert.True(Shown(54));
        Assert.Equal(198, View<MyBalanceView>(54).payValue); // ceil((19800 - 12) / 100) yuan
        Assert.Equal("12", Text(54, "Money"));
        TestApp.RunUntil(() => Text(54, "PayBtn/Label") == "立即支付198元");   // the custom row chosen, holding it
        Assert.Equal("￥198=鹿币19800", Text(54, "CustomUI/ShowContent"));
        Assert.True(On(54, "VIPPayInfo/Custom/StateBG"));
        // Only the balance page opens; no order is created.
        Assert.Null(TestApp.Seen(GlobalVars.CREATEORDER_URL));
    }

    [Fact]
    public void MyBalanceListsTheServedPackageThenTheCustomRowAndPaysTheChosenOne() {
        // The recommended 600-coin package is selected on open, so the button asks for its 6 yuan.
        Panels.OpenPanel(54);
        TestApp.RunUntil(() => Text(54, "PayBtn/Label") == "立即支付6元");       // the recommended package chosen
        Assert.Equal(("600", "¥6"), (Text(54, "VIPPayInfo/Pay1/Pay"), Text(54, "VIPPayInfo/Pay1/Money/Text")));
        Tap(54, "PayBtn");
        Assert.True(On(54, "PayObj"));
        // No order reply is queued, so the order fails and prompt 32 reports the failure. The
        // request still records package type, id and amount for the package chosen.
        Tap(54, "PayObj/ZhiFuBao");
        TestApp.RunUntil(() => Shown(32) && Text(32, "Desc") == "交易失败，请重新尝试");   // no order: unpaid
        Assert.Equal(("recharge", "11", "6"), (TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["package_type"], TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["package_id"], TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_amount"]));
        Tap(54, "PayObj");

        // Picking the custom row opens CustomUI and clears the package row's selection.
        Tap(54, "VIPPayInfo/Custom");
        Assert.True(On(54, "CustomUI") && !On(54, "VIPPayInfo/Pay1/StateBG"));
        // Confirming with no amount closes CustomUI and offers no pay choices.
        Tap(54, "CustomUI/Confirm");                         // no amount: no pay choices
        Assert.False(On(54, "CustomUI") || On(54, "PayObj"));
        // Typing in the row and then clearing it leaves no amount, so PayBtn shows the error on
        // panel 999 instead of the pay choices.
        Type(54, "VIPPayInfo/Custom/InputField", "3");
        Type(54, "VIPPayInfo/Custom/InputField", "");      // typed in the row, then cleared
        Tap(54, "PayBtn");
        Assert.Equal("请输入有效充值金额！", Text(999, "Text"));
        Assert.False(On(54, "PayObj"));
        Tap(54, "VIPPayInfo/Custom");
        // 5 yuan shows as 500 coins, 100 coins per yuan, and the button label follows the typed
        // amount.
        Type(54, "CustomUI/InputField", "5");
        Assert.Equal(("￥5=鹿币500", "立即支付5元"), (Text(54, "CustomUI/ShowContent"), Text(54, "PayBtn/Label")));
        Tap(54, "CustomUI/Confirm");
        Assert.True(On(54, "PayObj"));
    }

    [Fact]
    public void PayWithEnoughCoinsOrdersWithDeerCoinsAndTheServerDecides() {
        // 20000 covers 19800, so paying asks for confirmation in prompt 32 instead of the top-up
        // prompt.
        GlobalVars.UserDatas.UserGold = 20000;
        OpenVip();
        Tap(45, "PayBtn");
        Assert.Equal("购买[Year]需要19800个鹿币，是否购买？", Text(32, "Desc"));
        Reply(GlobalVars.CREATEORDER_URL, new { order_no = "D1", app_info = "" });
        // The server reports 19999 coins after the purchase. The client shows that figure rather
        // than the locally computed 20000 - 19800 = 200.
        ServeVipUser("19999");
        Tap(32, "LeftBtn");
        TestApp.RunUntil(() => Shown(32) && Text(32, "Desc") == "开通会员成功，有效期至" + Date("yyyy年MM月dd日"));
        StubRequest order = TestApp.Seen(GlobalVars.CREATEORDER_URL);
        // A deer-coin order sends type vip, the Year package id, quantity 1, the coin price as the
        // amount, and pay type deerpay.
        Assert.Equal(("vip", "2", "1", "19800", "deerpay"),
            (order.Fields["package_type"], order.Fields["package_id"], order.Fields["number"], order.Fields["pay_amount"], order.Fields["pay_type"]));
        Assert.True(GlobalVars.UserDatas.IsVip);
        Assert.Equal(19999, GlobalVars.UserDatas.UserGold);
        Assert.Equal("19999", Text(45, "Diamonds/Num"));
        Assert.True(On(45, "VIPDescInfo/VIPState"));
        Assert.Equal("您的会员将于：" + Date("yyyy-MM-dd") + " 到期", Text(45, "VIPDescInfo/Desc"));

        // a refused order: no purchase, the failure is told
        Tap(32, "CenterBtn");
        // The refusal is queued before the month package is bought. The order records 3000, and
        // the coins stay at the server's earlier 19999.
        Refuse(GlobalVars.CREATEORDER_URL);
        Tap(45, Rows + "Pay1");
        Tap(45, "PayBtn");
        Tap(32, "LeftBtn");
        TestApp.RunUntil(() => Shown(32) && Text(32, "Desc") == "交易失败，请重新尝试");
        Assert.Equal("3000", TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_amount"]);
        Assert.Equal(19999, GlobalVars.UserDatas.UserGold);
    }

    [Fact]
    public void OpenMembershipFromABooksBuyPanelPassesTheCheckAndReturnRunsItsCallBack() {
        // A single-book list, with CurLoadScene cleared so that any scene the close callback picks
        // shows up at the end.
        GlobalVars.bookList = new JArray(new JObject { ["book_id"] = "b1" });
        GlobalVars.CurLoadScene = null;
        // the buy panel as BuyBookZIPModel opens it for a VIP-only book
        Panels.OpenPanel(34, true, false, false);
        View<ConfirmBuyView>(34).SetCallBack(() => { }, 0, false);
        // OpenMember swaps the buy panel for the parents' check; answering it opens VIP panel 45
        // with its packages served.
        Tap(34, "OpenMember");
        Assert.True(Shown(31) && !Shown(34));
        Answer();
        TestApp.RunUntil(() => Shown(45) && Text(45, "PayBtn/goldNum") == "19800");

        // Diamonds opens My Balance over panel 45. Its Return deletes panel 54 and shows 45 again
        // without picking a scene.
        Tap(45, "Diamonds");
        Assert.True(Shown(54));
        Tap(54, "Return");
        Assert.Null(Panel(54));
        Assert.True(Shown(45));
        Assert.Null(GlobalVars.CurLoadScene);

        Tap(45, "Return");
        Assert.False(Shown(45));
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene); // the buy panel's close: its only book, back to scanning
    }

    /// <summary>
    /// A complete book record, whose zip and thumbnail URLs point at the stub server.
    /// </summary>
    static JObject Book(string id) => JObject.FromObject(new {
        book_id = id, book_name = "Book " + id, book_short_name = "B" + id, book_version = "1", book_feature = "audioread",
        book_zip = TestApp.Server.BaseUrl + "books/" + id + ".zip", book_zip_hash = "0", book_thumb = TestApp.Server.BaseUrl + "thumbs/" + id + ".png",
        book_star = 0, book_download_num = "7", book_from = "Deer Press", book_size = "3", book_make_time = "1500000000", quality_union_lock = 0,
        quality_union_id = 0, book_price = 0, only_vip = 0, only_active_code = 0, only_channel = 0, sale_by_package = 0, book_buy = 1,
        book_active = 1, book_channel = 1, vipfree = 1, book_bunch_name = "Deer Tales" });

    [Fact]
    public void TheShelfsCoinsOpenMyBalanceAfterTheCheckAndItsReturnRefreshesTheShelf() {
        // File and cache set-up plus these flags let the package scene show the shelf for b1. The
        // two frames let the scene start before panel 3 opens.
        FileManager.Init();
        CacheManager.Init();
        GlobalVars.FileInit = true;
        GlobalVars.IsShowBookList = true;
        GlobalVars.BookId = "b1";
        GlobalVars.bookList = new JArray(Book("b1"), Book("b2"));
        SceneManager.LoadScene(GlobalVars.PACKAGE_SCENE);
        EngineHost.RunFrames(2);
        Panels.OpenPanel(3, false, false, false);
        View<BookListView>(3).SetInfo(PackageController.Instance);
        string gold = "BookObj/BookPage1/GoldBG";

        // The shelf's coin button opens the parents' check first, and My Balance only after the
        // answer.
        Tap(3, gold);
        Assert.True(Shown(31) && !Shown(54));
        Answer();
        Assert.True(Shown(54));
        // A recharge code sets the coins to the served 99; the shelf keeps showing 12 until the
        // balance page's Return refreshes it.
        Reply(GlobalVars.ACTIVATIONCODE_URL, new { active_code_type = "recharge", user_money = "99" });
        Type(54, "InputField", "COINS-9");
        Tap(54, "Exchange");
        TestApp.RunUntil(() => GlobalVars.UserDatas.UserGold == 99);
        Assert.Equal("12", Text(3, gold + "/num"));
        Tap(54, "Return");
        Assert.Equal("99", Text(3, gold + "/num"));
        Assert.True(Shown(3));
    }

    [Fact]
    public void FamilyDiamondsOpenMyBalanceWhereACodeGrantsVipOrCoins() {
        // The family page's diamonds open My Balance. The wait on BuyIndex makes sure the packages
        // were requested before any code is exchanged.
        OpenFamily();
        Tap(35, Set + "Diamonds");
        Assert.True(Shown(54));
        Assert.Equal("12", Text(54, "Money"));
        TestApp.RunUntil(() => TestApp.Seen(BuyIndex) != null);

        // An empty code shows the error on panel 999 and sends no request.
        Tap(54, "Exchange");
        Assert.Equal("请输入激活码！", Text(999, "Text"));
        Assert.Null(TestApp.Seen(GlobalVars.ACTIVATIONCODE_URL));

        // A VIP code reply sets the expiry and the coins, and the served msg becomes the prompt's
        // description. The family page underneath refreshes while My Balance is still open.
        Reply(GlobalVars.ACTIVATIONCODE_URL, new { active_code_type = "vip", vip_expired = Until.ToString(), user_money = "50" }, "兑换成功");
        Type(54, "InputField", "VIP-1");
        Tap(54, "Exchange");
        TestApp.RunUntil(() => GlobalVars.UserDatas.IsVip);
        Assert.Equal("VIP-1", TestApp.Seen(GlobalVars.ACTIVATIONCODE_URL).Fields["active_code"]);
        Assert.Equal(("兑换提示", "兑换成功"), (Text(32, "Title"), Text(32, "Desc")));
        Assert.Equal((50, Until.ToString()), (GlobalVars.UserDatas.UserGold, GlobalVars.UserDatas.VipExpired));
        Assert.Equal("50", Text(35, Set + "Diamonds/Num"));
        Assert.True(On(35, Set + "HeadInfo/VipIcon") && On(35, Set + "ProcessInfo/VIPInfo/RenewBtn"));
        Assert.Equal("有效期：" + Date("yyyy-MM-dd"), Text(35, Set + "ProcessInfo/VIPInfo/RenewBtn/Desc"));

        // The input still holds the previous code, so tapping again sends it. This time the
        // recharge reply sets the coins to 80.
        Reply(GlobalVars.ACTIVATIONCODE_URL, new { active_code_type = "recharge", user_money = "80" });
        Tap(54, "Exchange");
        TestApp.RunUntil(() => GlobalVars.UserDatas.UserGold == 80);
        Assert.Equal("80", Text(35, Set + "Diamonds/Num"));

        // a refused code changes nothing
        Refuse(GlobalVars.ACTIVATIONCODE_URL);
        // A refused code shows the server's message and leaves the coins at 80.
        Tap(54, "Exchange");
        TestApp.RunUntil(() => Shown(999) && Text(999, "Text") == "refused");
        Assert.Equal(80, GlobalVars.UserDatas.UserGold);

        Tap(54, "Return");
        Assert.Null(Panel(54));
        Assert.True(Shown(35));
    }

    /// <summary>
    /// Sends the SDK's pay answer to OpenSDKController's object as a message in the form
    /// "WXPay|code|text".
    /// </summary>
    static void WeChatSays(string message) => OpenSDKController.Instance.gameObject.SendMessage("WechatResponse", message);

    [Fact]
    public void WeChatsPayResultIsCheckedWithTheServerBeforeItCounts() {
        OpenVip();
        var told = new List<string>();
        Singleton<PayController>.Instance.PayCallback = (ok, msg) => told.Add(ok + " " + msg);
        Reply(GlobalVars.CREATEORDER_URL, new { order_no = "W1", app_info = "prepay" });
        // A WeChat order for the Year package sends its 198 yuan price. Nothing is reported to
        // PayCallback until the SDK answers.
        Singleton<PayController>.Instance.CreateOrder("wxpay", Child(45, Rows + "Pay2").GetComponent<PayViewItem>());
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.CREATEORDER_URL) != null);
        EngineHost.RunUntil(() => false, 0.5f); // the order's reply is taken in
        Assert.Equal(("wxpay", "198"), (TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_type"], TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_amount"]));
        Assert.Empty(told);

        // A success code from the SDK is first checked against the server with the order's number.
        // When the query is refused, a failure is reported.
        Refuse(Query);
        WeChatSays("WXPay|0|ok");
        TestApp.RunUntil(() => told.Count == 1);
        Assert.Equal("False 支付失败", told[0]);
        Assert.Equal("W1", TestApp.Seen(Query).Fields["order_no"]);

        // Once the query succeeds and the user data is refreshed, success is reported and the user
        // becomes VIP with 200 coins.
        Reply(Query, new { });
        ServeVipUser();
        WeChatSays("WXPay|0|ok");
        TestApp.RunUntil(() => told.Count == 2);
        Assert.Equal("True 支付成功", told[1]);
        Assert.True(GlobalVars.UserDatas.IsVip && GlobalVars.UserDatas.UserGold == 200);

        // Requests are cleared so the null check proves that a cancel code (-2) is reported with
        // the SDK's text and sends no status query.
        TestApp.Server.ClearRequests();
        WeChatSays("WXPay|-2|用户取消");
        Assert.Equal("False 用户取消", told[2]);
        Assert.Null(TestApp.Seen(Query));
    }

    [Fact]
    public void QrOrdersHandBackTheCodeAndACustomAmountIsADiyOrder() {
        OpenVip();
        var got = new List<string>();
        Action<bool, string, string> cb = (ok, code, no) => got.Add(ok + " " + code + " " + no);
        PayViewItem year = Child(45, Rows + "Pay2").GetComponent<PayViewItem>();
        Reply(GlobalVars.CREATEORDER_URL, new { order_no = "Q1", app_info = "qr-image" });
        // For QR pay types, the callback receives the success flag, the served app_info and the
        // order number. Both QR types get the same reply, and Seen returns the last order sent.
        Singleton<PayController>.Instance.CreateOrder("alipay_scan", year, cb);
        TestApp.RunUntil(() => got.Count == 1);
        Singleton<PayController>.Instance.CreateOrder("wxpay_scan", year, cb);
        TestApp.RunUntil(() => got.Count == 2);
        Assert.Equal(new[] { "True qr-image Q1", "True qr-image Q1" }, got);
        Assert.Equal(("wxpay_scan", "198"), (TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_type"], TestApp.Seen(GlobalVars.CREATEORDER_URL).Fields["pay_amount"]));

        // A PayViewItem on an object named Custom with an InputField child, given 25 through
        // InputChangeHandler, is sent as a DIY order. That reply carries app_pay_info rather than
        // app_info.
        var custom = new GameObject("Custom");
        new GameObject("InputField").transform.SetParent(custom.transform, false);
        PayViewItem amount = custom.AddComponent<PayViewItem>();
        amount.InputChangeHandler("25");
        Reply(GlobalVars.CREATE_DIYORDER_URL, new { order_no = "C1", app_pay_info = "qr-diy" });
        Singleton<PayController>.Instance.CreateOrder("wxpay_scan", amount, cb);
        TestApp.RunUntil(() => got.Count == 3);
        Assert.Equal("True qr-diy C1", got[2]);
        StubRequest diy = TestApp.Seen(GlobalVars.CREATE_DIYORDER_URL);
        Assert.Equal(("25", "wxpay_scan"), (diy.Fields["pay_amount"], diy.Fields["pay_type"]));

        string told = null;
        Singleton<PayController>.Instance.PayCallback = (ok, msg) => told = ok + " " + msg;
        Refuse(GlobalVars.CREATEORDER_URL);
        // When the order is refused, the failure goes to PayCallback and the QR callback is not
        // called, so the count stays at 3.
        Singleton<PayController>.Instance.CreateOrder("alipay_scan", year, cb);
        TestApp.RunUntil(() => told != null);
        Assert.Equal("False 支付订单创建失败！", told);
        Assert.Equal(3, got.Count);
    }

    static object Prop(string id, string name, string price, string bought) => new { props_no = id, props_name = name, props_price = price, buy_status = bought,
        props_icon = TestApp.Server.BaseUrl + "icons/" + id + ".png" };

    // the shop (15) opened, its goods served with their icons: 30 gold
    static void OpenShop() {
        // Writes 8x8 PNGs where the stub server serves the icon URLs. The wait ends only when the
        // gold shows 30 and all four sprites are cached.
        Directory.CreateDirectory(Path.Combine(TestApp.Replies, "icons"));
        foreach (string id in new[] { "1", "2", "3", "4" }) File.WriteAllBytes(Path.Combine(TestApp.Replies, "icons", id + ".png"), new Texture2D(8, 8).EncodeToPNG());
        Reply(GlobalVars.GETPROPLIST, new { user_money = 30,
            props_equip = new[] { Prop("1", "Hat", "20", "0"), Prop("2", "Cape", "15", "1"), Prop("3", "Boots", "40", "0"), Prop("4", "Scarf", "15", "0") },
            props_pet = new object[0] });
        Panels.OpenPanel(15);
        EquipmentInfoModel shop = Singleton<EquipmentInfoModel>.Instance;
        TestApp.RunUntil(() => Text(15, "GoldBG/Text") == "30" && new[] { "1", "2", "3", "4" }.All(id => shop.GetDicKey(id) != null));
    }

    /// <summary>
    /// Grid cells are named Item, Item1, Item2 and so on, so Cell(0) is ".../Content/Item" and
    /// Cell(2) is ".../Content/Item2".
    /// </summary>
    static string Cell(int i) => Cells + "/Item" + (i == 0 ? "" : i.ToString());

    [Fact]
    public void TheShopShowsTheServedGoodsOnItsTabsAndReturnOpensTheShelf() {
        // The shelf needs a book list, so Return can open panel 3.
        GlobalVars.bookList = new JArray(Book("b1"), Book("b2"));
        OpenShop();
        // user_money feeds both the shop's gold and the user's coins.
        Assert.Equal(30, Singleton<EquipmentInfoModel>.Instance.CurGold);
        Assert.Equal(30, GlobalVars.UserDatas.UserGold);
        Assert.Equal(4, Child(15, Cells).transform.childCount);
        Assert.Equal(new[] { "20", "15", "40", "15" }, Enumerable.Range(0, 4).Select(i => Text(15, Cell(i) + "/BuyIcon/Text")));
        // Only Cape is served as bought (buy_status "1"), so only its cell shows the bought mark
        // and the BGState highlight.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => On(15, Cell(i) + "/BuyIcon/BuyedState")));
        Assert.True(On(15, Cell(1) + "/BGState"));
        Assert.Same(Singleton<EquipmentInfoModel>.Instance.GetDicKey("3"), Child(15, Cell(2) + "/Icon").GetComponent<Image>().sprite);
        Assert.True(On(15, "BG1/EquipmentClickBtn") && !On(15, "BG1/EquipmentBtn") && !On(15, "PromptText"));

        // The pet tab has no goods, so the cells hide and PromptText shows; going back to
        // equipment shows all four cells again.
        Tap(15, "BG1/PetBtn");
        Assert.True(On(15, "BG1/PetClickBtn") && On(15, "BG1/EquipmentBtn"));
        Assert.False(On(15, Cell(0)));
        Assert.True(On(15, "PromptText"));
        Tap(15, "BG1/EquipmentBtn");
        Assert.Equal(4, Child(15, Cells).transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.False(On(15, "PromptText"));

        Tap(15, "ReturnBtn");
        Assert.False(Shown(15));
        Assert.True(Shown(3));
    }

    [Fact]
    public void BuyingAShopItemNeedsTheGoldAndTheServersYes() {
        OpenShop();
        EquipmentInfoModel shop = Singleton<EquipmentInfoModel>.Instance;
        // Boots cost 40, more than the 30 gold, so panel 26 opens instead of the buy panel 16; its
        // BuyBtn just closes it.
        Tap(15, Cell(2) + "/BuyIcon"); // Boots, 40 gold
        Assert.True(Shown(26) && !Shown(16));
        Assert.Equal(("40", "Boots"), (Text(26, "GoldIcon/Gold"), Text(26, "GoldIcon/Name")));
        Assert.Same(shop.GetDicKey("3"), Child(26, "GoodsIcon").GetComponent<Image>().sprite);
        Tap(26, "BuyBtn");
        Assert.False(Shown(26));

        Tap(15, Cell(0) + "/BuyIcon"); // Hat, 20 gold
        Assert.True(Shown(16));
        Assert.Equal("20", Text(16, "GoldIcon/Gold"));
        Assert.Same(shop.GetDicKey("1"), Child(16, "GoodsIcon").GetComponent<Image>().sprite);
        // A refused purchase shows the server's message and keeps panel 16 open, with the gold
        // unchanged.
        Refuse(GlobalVars.GETSHOPBUY);
        Tap(16, "BuyBtn");
        TestApp.RunUntil(() => Shown(999) && Text(999, "Text") == "refused");
        Assert.True(Shown(16));
        Assert.Equal(30, GlobalVars.UserDatas.UserGold);

        // After a successful purchase, the gold drops by the Hat's price, 30 - 20 = 10, and the
        // Hat's cell is marked bought.
        Reply(GlobalVars.GETSHOPBUY, new object[0], "购买成功");
        Tap(16, "BuyBtn");
        TestApp.RunUntil(() => !Shown(16));
        Assert.Equal("1", TestApp.Seen(GlobalVars.GETSHOPBUY).Fields["props_no"]);
        Assert.Equal("购买成功", Text(999, "Text"));
        Assert.Equal(10, GlobalVars.UserDatas.UserGold);
        Assert.Equal("10", Text(15, "GoldBG/Text"));
        Assert.True(On(15, Cell(0) + "/BuyIcon/BuyedState") && On(15, Cell(0) + "/BGState"));

        // 10 gold left: the Scarf (15) is out of reach
        Tap(15, Cell(3) + "/BuyIcon");
        Assert.True(Shown(26) && !Shown(16));
        Tap(26, "CloseBtn");
        Assert.False(Shown(26));
    }

    [Fact]
    public void ThePetTabTappedBeforeTheGoodsCameShowsThePetsOnceTheyCome() {
        // The pet tab is tapped before the goods arrive. When the reply lands, the pet tab stays
        // selected and no error is logged.
        Reply(GlobalVars.GETPROPLIST, new { user_money = 30, props_equip = new[] { Prop("1", "Hat", "20", "0") }, props_pet = new object[0] });
        Panels.OpenPanel(15);
        Tap(15, "BG1/PetBtn");
        TestApp.RunUntil(() => Text(15, "GoldBG/Text") == "30");
        Assert.True(On(15, "BG1/PetClickBtn") && On(15, "PromptText"));
        Assert.False(On(15, Cell(0)));
        Assert.Empty(EngineHost.Errors);
    }

    // a blank icon for that goods id: served, or already downloaded
    static void ServeIcon(string id) {
        // Writes an icon file that the stub server serves for that goods id.
        Directory.CreateDirectory(Path.Combine(TestApp.Replies, "icons"));
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "icons", id + ".png"), new Texture2D(8, 8).EncodeToPNG());
    }
    /// <summary>
    /// Puts a sprite straight into the model's cache, as if its icon had already downloaded.
    /// </summary>
    static Sprite Cached(string id) {
        Sprite icon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        Singleton<EquipmentInfoModel>.Instance.AddDataToDic(id, icon);
        return icon;
    }

    [Fact]
    public void AShopIconThatCameAfterItsCellMovedToAnotherTabIsKeptForItsOwnGoods() {
        // Cape's icon is already cached while Hat's still has to download. Switching to the pet
        // tab moves cell 0 over to Cape before Hat's icon arrives.
        Sprite cape = Cached("49");
        ServeIcon("41");
        Reply(GlobalVars.GETPROPLIST, new { user_money = 30, props_equip = new[] { Prop("41", "Hat", "20", "0") }, props_pet = new[] { Prop("49", "Cape", "15", "0") } });
        Panels.OpenPanel(15);
        TestApp.RunUntil(() => Text(15, "GoldBG/Text") == "30");   // the hat's icon is on its way
        Tap(15, "BG1/PetBtn");
        // Once Hat's icon arrives, it is cached under its own id and does not replace Cape's
        // sprite in cell 0.
        TestApp.RunUntil(() => Singleton<EquipmentInfoModel>.Instance.GetDicKey("41") != null);
        Assert.Same(cape, Singleton<EquipmentInfoModel>.Instance.GetDicKey("49"));
        Assert.Same(cape, Child(15, Cell(0) + "/Icon").GetComponent<Image>().sprite);
    }

    [Fact]
    public void ThePayPromptClosesGoesToMyBalanceThroughTheCheckOrTakesACodeAndTheUpsellOpensVip() {
        int closed = 0, activated = 0;
        Panels.OpenPanel(55);
        PayPromptView prompt = View<PayPromptView>(55);
        // The first callback runs on close, the second on a successful activation; ActiveBtn
        // starts hidden.
        prompt.SetCloseCall(() => closed++, () => activated++);
        Assert.False(On(55, "ActiveBtn"));
        Tap(55, "BGBtn");
        Assert.Equal((false, 1), (Shown(55), closed));

        Panels.OpenPanel(55);
        // Paying goes through the parents' check to My Balance, and that page's Return also runs
        // the close callback.
        Tap(55, "PayBtn");
        Assert.True(Shown(31) && !Shown(55));
        Answer();
        Assert.True(Shown(54));
        Tap(54, "Return");
        Assert.Equal(2, closed);

        Panels.OpenPanel(55);
        // With the code entry shown, an empty code shows the error on panel 999.
        prompt.SetActiveState(true);
        Tap(55, "ActiveBtn");
        Assert.Equal("请输入激活码！", Text(999, "Text"));
        // A successful activation sends GlobalVars.BookId with the code, shows the served message,
        // runs the activation callback once without the close callback, and hides ActiveBtn again.
        GlobalVars.BookId = "b9";
        Reply(GlobalVars.EXCHANGEACTIVECODE_URL, new object[0], "激活成功");
        Type(55, "InputField", "B-7");
        Tap(55, "ActiveBtn");
        TestApp.RunUntil(() => !Shown(55));
        StubRequest seen = TestApp.Seen(GlobalVars.EXCHANGEACTIVECODE_URL);
        Assert.Equal(("b9", "B-7"), (seen.Fields["book_id"], seen.Fields["active_code"]));
        Assert.Equal("激活成功", Text(999, "Text"));
        Assert.Equal((1, 2), (activated, closed));
        Assert.False(On(55, "ActiveBtn"));

        // The VIP upsell closes through its background with its callback, or goes on to open VIP
        // panel 45.
        Panels.OpenPanel(57);
        View<OpenVIPView>(57).SetCloseCall(() => closed++);
        Tap(57, "BGBtn");
        Assert.Equal((false, 3), (Shown(57), closed));
        Panels.OpenPanel(57);
        Tap(57, "OpenVIP");
        Assert.False(Shown(57));
        Assert.True(Shown(45));
    }

    /// <summary>
    /// dress_status "1" marks a prop as worn. body_part is the slot it takes and spine_name the
    /// attachment shown there.
    /// </summary>
    static object Owned(string id, string slot, string spine, string worn) => new { props_no = id, body_part = slot, spine_name = spine, dress_status = worn,
        props_icon = TestApp.Server.BaseUrl + "icons/" + id + ".png" };

    [Fact]
    public void AWardrobeIconThatCameAfterItsCellMovedToAnotherTabIsKeptForItsOwnProp() {
        // The wardrobe version of the shop icon case: the pet tab is tapped while Hat's icon is
        // still downloading.
        Sprite crown = Cached("59");
        ServeIcon("51");
        Reply(GlobalVars.GETUSERPACK, new { props_equip = new[] { Owned("51", "head", "hat", "0") }, props_pet = new[] { Owned("59", "head", "crown", "0") } });
        Panels.OpenPanel(17);
        EquipmentInfoModel model = Singleton<EquipmentInfoModel>.Instance;
        TestApp.RunUntil(() => model.UserInfo != null);                // the hat's icon is on its way
        Tap(17, "BG1/PetBtn");
        TestApp.RunUntil(() => model.GetDicKey("51") != null);
        Assert.Same(crown, model.GetDicKey("59"));
        Assert.Same(crown, Child(17, Cell(0) + "/Icon").GetComponent<Image>().sprite);
    }

    [Fact]
    public void TheWardrobeMarksWornPropsAndATapTriesOneOnAndSendsTheDress() {
        Directory.CreateDirectory(Path.Combine(TestApp.Replies, "icons"));
        foreach (string id in new[] { "21", "22", "25" }) File.WriteAllBytes(Path.Combine(TestApp.Replies, "icons", id + ".png"), new Texture2D(8, 8).EncodeToPNG());
        // Props 21 and 22 share the head slot and 22 is worn, so the worn list starts as 22 and
        // 25.
        Reply(GlobalVars.GETUSERPACK, new { props_equip = new[] { Owned("21", "head", "hat", "0"), Owned("22", "head", "crown", "1"), Owned("25", "body", "cape", "1") },
            props_pet = new object[0] });
        Panels.OpenPanel(17);
        EquipmentInfoModel model = Singleton<EquipmentInfoModel>.Instance;
        TestApp.RunUntil(() => Child(17, Cells).transform.childCount == 3 && model.GetDicKey("25") != null);
        Assert.Equal(new[] { false, true, true }, Enumerable.Range(0, 3).Select(i => On(17, Cell(i) + "/state")));
        Assert.Equal(new[] { "22", "25" }, model.GetChangePropData());
        Assert.False(On(17, "PromptText"));

        Tap(17, "BG1/PetBtn");
        Assert.True(On(17, "PromptText"));
        // The empty pet tab shows its prompt text.
        Assert.Equal("暂未上线,敬请期待!", Text(17, "PromptText"));
        Tap(17, "BG1/EquipmentBtn");

        Reply(GlobalVars.DRESSPROPS, new object[0]);
        // Trying on the hat replaces the crown in the head slot: the worn list becomes 21 and 25,
        // the Spine head attachment becomes hat, and the marks move.
        Tap(17, Cell(0));
        Assert.Equal(new[] { "21", "25" }, model.GetChangePropData());
        Assert.Equal("hat", Child(17, "Spine").GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.GetAttachment("head"));
        Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => On(17, Cell(i) + "/state")));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.DRESSPROPS) != null);
        // The dress request sends the worn ids joined by commas.
        Assert.Equal("21,25", TestApp.Seen(GlobalVars.DRESSPROPS).Fields["props_no"]);

        // a worn prop again: nothing to change
        TestApp.Server.ClearRequests();
        // Tapping the cape that is already worn changes nothing, so no dress request appears even
        // after a few frames.
        Tap(17, Cell(2));
        EngineHost.RunFrames(5);
        Assert.Null(TestApp.Seen(GlobalVars.DRESSPROPS));
        Tap(17, "ReturnBtn");
        Assert.False(Shown(17));
    }
}
