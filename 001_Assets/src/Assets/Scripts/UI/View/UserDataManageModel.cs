/*
 * Gives each statistics event its own method, named after a screen group and a number, which
 * forwards the event's name and any arguments to Record. Record builds one text line from them and
 * hands it to DebugLogManager.DebugInfo. No state is kept between calls, so the methods can be
 * called in any order and as often as needed. The shared instance comes from
 * Singleton<UserDataManageModel>.Instance, which creates it on first use.
 */
using System;

// The statistics events: each screen reports what the child did.
public class UserDataManageModel : Singleton<UserDataManageModel> {

    /// <summary>
    /// A one-value event passes its value as the only item after the name, so Book_UserData1("7")
    /// logs "UserData Book_UserData1 7". A value-less event such as Book_UserData2 passes no items,
    /// so its line is just the prefix and the name.
    /// </summary>
    public void Book_UserData1(string value) {
        Record("Book_UserData1", value);
    }

    public void Book_UserData2() {
        Record("Book_UserData2");
    }

    public void Book_UserData3() {
        Record("Book_UserData3");
    }

    public void Book_UserData4() {
        Record("Book_UserData4");
    }

    public void Book_UserData5() {
        Record("Book_UserData5");
    }

    public void Book_UserData6(string value) {
        Record("Book_UserData6", value);
    }

    public void Book_UserData7() {
        Record("Book_UserData7");
    }

    public void Book_UserData8() {
        Record("Book_UserData8");
    }

    /// <summary>
    /// The three values keep the order given, so Book_UserData9("a.zip", "Cat", "2") logs "UserData
    /// Book_UserData9 a.zip, Cat, 2". A value that itself holds a comma cannot be told apart from
    /// the separator in that line.
    /// </summary>
    public void Book_UserData9(string zipUrl, string bookName, string zipVersion) {
        Record("Book_UserData9", zipUrl, bookName, zipVersion);
    }

    public void Book_UserData13() {
        Record("Book_UserData13");
    }

    public void Book_UserData14() {
        Record("Book_UserData14");
    }

    public void Book_UserData24() {
        Record("Book_UserData24");
    }

    public void Book_UserData25() {
        Record("Book_UserData25");
    }

    public void Book_UserData26() {
        Record("Book_UserData26");
    }

    public void Book_UserData28(string value) {
        Record("Book_UserData28", value);
    }

    public void Book_UserData29(string value) {
        Record("Book_UserData29", value);
    }

    public void Book_UserData30() {
        Record("Book_UserData30");
    }

    /// <summary>
    /// The int stage index is boxed and written by its ToString, so Book_UserData31(2, "3", "10")
    /// gives "UserData Book_UserData31 2, 3, 10".
    /// </summary>
    public void Book_UserData31(int stageIndex, string current, string total) {
        Record("Book_UserData31", stageIndex, current, total);
    }

    public void Family_UserData1() {
        Record("Family_UserData1");
    }

    public void Family_UserData2() {
        Record("Family_UserData2");
    }

    public void Family_UserData3() {
        Record("Family_UserData3");
    }

    public void Family_UserData4() {
        Record("Family_UserData4");
    }

    public void Family_UserData5() {
        Record("Family_UserData5");
    }

    public void Family_UserData6() {
        Record("Family_UserData6");
    }

    public void Family_UserData7() {
        Record("Family_UserData7");
    }

    public void Family_UserData8() {
        Record("Family_UserData8");
    }

    public void Family_UserData9() {
        Record("Family_UserData9");
    }

    public void Family_UserData10() {
        Record("Family_UserData10");
    }

    public void Family_UserData11() {
        Record("Family_UserData11");
    }

    public void Family_UserData12() {
        Record("Family_UserData12");
    }

    public void Family_UserData13() {
        Record("Family_UserData13");
    }

    public void Family_UserData14() {
        Record("Family_UserData14");
    }

    public void Family_UserData15() {
        Record("Family_UserData15");
    }

    public void Family_UserData16() {
        Record("Family_UserData16");
    }

    public void Family_UserData17() {
        Record("Family_UserData17");
    }

    public void Game_UserData1() {
        Record("Game_UserData1");
    }

    public void Game_UserData2(string value) {
        Record("Game_UserData2", value);
    }

    public void Game_UserData3() {
        Record("Game_UserData3");
    }

    public void Game_UserData5() {
        Record("Game_UserData5");
    }

    /// <summary>
    /// value may be any object and appears as its ToString text; a type that does not override
    /// ToString shows only its type name.
    /// </summary>
    public void Game_UserData6(string name, object value) {
        Record("Game_UserData6", name, value);
    }

    public void Main_UserData1() {
        Record("Main_UserData1");
    }

    public void Main_UserData2() {
        Record("Main_UserData2");
    }

    public void Main_UserData7() {
        Record("Main_UserData7");
    }

    public void Main_UserData8() {
        Record("Main_UserData8");
    }

    public void Main_UserData9() {
        Record("Main_UserData9");
    }

    public void Main_UserData10() {
        Record("Main_UserData10");
    }

    public void Main_UserData13() {
        Record("Main_UserData13");
    }

    public void Main_UserData14() {
        Record("Main_UserData14");
    }

    public void Main_UserData15() {
        Record("Main_UserData15");
    }

    public void Main_UserData16() {
        Record("Main_UserData16");
    }

    public void ReadTree_UserData1() {
        Record("ReadTree_UserData1");
    }

    public void ReadTree_UserData2() {
        Record("ReadTree_UserData2");
    }

    public void ReadTree_UserData3() {
        Record("ReadTree_UserData3");
    }

    /// <summary>
    /// When value is left out, null still goes in as the second item, and string.Join writes it as
    /// empty text. So Score_UserData5("star") logs "UserData Score_UserData5 star, " with a
    /// trailing separator.
    /// </summary>
    public void Score_UserData5(string name, string value = null) {
        Record("Score_UserData5", name, value);
    }

    public void Score_UserData6(string value) {
        Record("Score_UserData6", value);
    }

    public void TreeMap_UserData1() {
        Record("TreeMap_UserData1");
    }

    public void TreeMap_UserData2() {
        Record("TreeMap_UserData2");
    }

    public void TreeMap_UserData3() {
        Record("TreeMap_UserData3");
    }

    public void TreeMap_UserData4(string value) {
        Record("TreeMap_UserData4", value);
    }

    public void TreeMap_UserData5(string value) {
        Record("TreeMap_UserData5", value);
    }

    public void TreeMap_UserData6(string value) {
        Record("TreeMap_UserData6", value);
    }

    public void TreeMap_UserData7() {
        Record("TreeMap_UserData7");
    }

    public void TreeMap_UserData8() {
        Record("TreeMap_UserData8");
    }

    public void TreeMap_UserData9() {
        Record("TreeMap_UserData9");
    }

    public void TreeMap_UserData10() {
        Record("TreeMap_UserData10");
    }

    public void TreeMap_UserData11() {
        Record("TreeMap_UserData11");
    }

    public void TreeMap_UserData12() {
        Record("TreeMap_UserData12");
    }

    /// <summary>
    /// Same one-value pattern as the other groups: the value follows the event name after a single
    /// space.
    /// </summary>
    public void VideoGuild_UserData1(string value) {
        Record("VideoGuild_UserData1", value);
    }

    public void VideoGuild_UserData2() {
        Record("VideoGuild_UserData2");
    }

    // Each event goes to the log, with what came with it.
    private void Record(string name, params object[] values) {
        // The line starts with "UserData " and the name; any items follow after one space, joined
        // by ", ". The length check keeps value-less events free of a trailing space. Each event
        // name is a string literal in its method, so renaming a method does not change what is
        // logged.
        DebugLogManager.DebugInfo("UserData " + name + (values.Length > 0 ? " " + string.Join(", ", values) : ""));
    }
}
