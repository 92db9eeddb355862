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

    // the pages of ScoreList, in the same order: a page dubbed again replaces its score
    private List<int> scorePages = new List<int>();

    // Keeps the page's dubbing score (one per page: a re-dub replaces it).
    public void AddScoreToDic(int pageIndex, int score) {
        if (scorePages.Count != ScoreList.Count) {
            // ScoreList was cleared for a new book
            scorePages.Clear();
            ScoreList.Clear();
        }
        int at = scorePages.IndexOf(pageIndex);
        if (at >= 0) {
            ScoreList[at] = score;
        } else {
            scorePages.Add(pageIndex);
            ScoreList.Add(score);
        }
    }

    // The dubbing's score: the mean of its pages' scores (0 before any page).
    public int GetDubbingScore() {
        if (ScoreList.Count == 0) {
            return 0;
        }
        int sum = 0;
        foreach (int score in ScoreList) {
            sum += score;
        }
        return (int)Math.Round((double)sum / ScoreList.Count, MidpointRounding.AwayFromZero);
    }
}
