using System;
using System.Collections.Generic;
using UnityEngine;

// A dubbing book's scores, one per page, and the dubbing's state.
public class DubbingModel : Singleton<DubbingModel> {

    public bool IsInit;
    public bool IsDubbingEnd;
    public List<int> ScoreList = new List<int>();
    public Sprite UserIcon;
    // The saved dubbing's id (voice_id of the save reply).
    public int ZIPSuccessId;

    public void AddScoreToDic(int pageIndex, int score) {
        throw new NotImplementedException("see issue 11");
    }

    public int GetDubbingScore() {
        throw new NotImplementedException("see issue 11");
    }
}
