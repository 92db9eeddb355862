using System;
using UnityEngine;

// Downloads the edition of the scanned book that the AI scan chose.
public class AIBookDataManager : SingletonMonoBehaviour<AIBookDataManager> {

    public void AIDownLoadZIP() {
        throw new NotImplementedException("see issue 7");
    }
}
