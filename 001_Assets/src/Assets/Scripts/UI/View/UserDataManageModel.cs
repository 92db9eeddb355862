using System;

// The statistics events: each screen reports what the child did.
public class UserDataManageModel : Singleton<UserDataManageModel> {

    public void Book_UserData1(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData2() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData3() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData4() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData5() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData6(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData7() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData8() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData9(string zipUrl, string bookName, string zipVersion) {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData13() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData14() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData24() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData25() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData26() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData28(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData29(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData30() {
        throw new NotImplementedException("see issue 3");
    }

    public void Book_UserData31(int stageIndex, string current, string total) {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData1() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData2() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData3() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData4() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData5() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData6() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData7() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData8() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData9() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData10() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData11() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData12() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData13() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData14() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData15() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData16() {
        throw new NotImplementedException("see issue 3");
    }

    public void Family_UserData17() {
        throw new NotImplementedException("see issue 3");
    }

    public void Game_UserData1() {
        throw new NotImplementedException("see issue 3");
    }

    public void Game_UserData2(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Game_UserData3() {
        throw new NotImplementedException("see issue 3");
    }

    public void Game_UserData5() {
        throw new NotImplementedException("see issue 3");
    }

    public void Game_UserData6(string name, object value) {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData1() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData2() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData7() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData8() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData9() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData10() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData13() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData14() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData15() {
        throw new NotImplementedException("see issue 3");
    }

    public void Main_UserData16() {
        throw new NotImplementedException("see issue 3");
    }

    public void ReadTree_UserData1() {
        throw new NotImplementedException("see issue 3");
    }

    public void ReadTree_UserData2() {
        throw new NotImplementedException("see issue 3");
    }

    public void ReadTree_UserData3() {
        throw new NotImplementedException("see issue 3");
    }

    public void Score_UserData5(string name, string value = null) {
        throw new NotImplementedException("see issue 3");
    }

    public void Score_UserData6(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData1() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData2() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData3() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData4(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData5(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData6(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData7() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData8() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData9() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData10() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData11() {
        throw new NotImplementedException("see issue 3");
    }

    public void TreeMap_UserData12() {
        throw new NotImplementedException("see issue 3");
    }

    public void VideoGuild_UserData1(string value) {
        throw new NotImplementedException("see issue 3");
    }

    public void VideoGuild_UserData2() {
        throw new NotImplementedException("see issue 3");
    }
}
