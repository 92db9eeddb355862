/*
 * Tracks a running report score that starts at 100, plus counts of right answers and total
 * answers, all held in public fields that persist across calls. ScoreDeal matches each answer
 * event by name and passes it to a per-type method. That method increments TotalClickNum,
 * increments RightClickNum on a correct answer, and subtracts that type's fixed penalty on a wrong
 * one. Which event names are scored depends on CurStageIndex and on the current book's feature.
 * GetCorrectRate and GetCorrectRateToServer turn the two counters into a percentage string.
 */
using System;
using UnityEngine;

public class SchoolReportModel : Singleton<SchoolReportModel>
{
    /// <summary>
    /// Lowered by each wrong answer. The select, voice and question paths clamp it at a floor of
    /// 40, but the card-game paths subtract with no floor.
    /// </summary>
    public float CurScore = 100;
    /// <summary>
    /// Kept as a float so the rate division below is floating point and not integer division.
    /// </summary>
    public float RightClickNum = 0;
    public float TotalClickNum = 0;

    private float SelectScore = 5;//选择题答错或分数低于60分扣五分
    private float FollowScore = 5;//跟读题答错或分数低于60分扣五分
    private float QuestionScore = 5;//简答题答错扣五分
    private float HerocraftScore = 2;//翻翻卡游戏答错一题扣两分
    private float LineScore = 2;//连线游戏答错一题扣两分
    private float JigsawPuzzleScore = 2;//拼图游戏答错一题扣两分
    private float BiscuitScore = 2;//饼干游戏答错一题扣两分
    private float SpellWordScore = 2;//拼字游戏答错一题扣两分

    private float SelectTime = 5;//选择题完成时间：应该在5秒内完成（无阶梯分）
    private float FollowTime = 20;//跟读题在20秒内完成(无阶梯分)
    private float HerocraftTime = 5;//翻牌游戏单个动物在5秒内完成
    private float LineTime = 5;//连线游戏单个动物在5秒内完成
    private float JigsawPuzzleTime = 5;//拼图游戏单个动物在5秒内完成
    private float BiscuitTime = 5;//饼干游戏单个动物在5秒内完成
    private float FindTime = 3;//找图游戏单个动物在3秒内完成
    private float SpellWordTime = 5;//拼字游戏单个单词在5秒内完成

    /// <summary>
    /// Affects only the first block of ScoreDeal: stage 2 scores the quiz events unless the book
    /// has one of the two features tested there.
    /// </summary>
    public int CurStageIndex = 0;
    /// <summary>
    /// 获取正确率
    /// </summary>
    /// <returns></returns>
    public string GetCorrectRate()
    {
        Debug.Log("分数结果======" + RightClickNum + "====" + TotalClickNum);
        // With no answers yet, the rate stays 0 and the method returns "0.00%" instead of dividing
        // by zero.
        float rate = 0;
        if (TotalClickNum != 0)
        {
            // Example: 3 right out of 4 total gives 75, formatted as "75.00%". The format "#0.00"
            // always keeps at least one digit before the point.
            rate = RightClickNum / TotalClickNum * 100;
        }

        return rate.ToString("#0.00") + "%";
    }

    /// <summary>
    /// 获取正确率
    /// </summary>
    /// <returns></returns>
    public string GetCorrectRateToServer()
    {
        Debug.Log("分数结果======" + RightClickNum + "====" + TotalClickNum);
        float result = 0;
        if (TotalClickNum != 0)
        {
            result = RightClickNum / TotalClickNum * 100;
        }

        // Same figure as GetCorrectRate, but without the percent sign, e.g. "75.00".
        return result.ToString("#0.00");
    }

    /// <summary>
    /// pass is whether the answer was right. data carries the voice result for "Voice" and an
    /// integer count for the card games. time is forwarded only to the game methods. Unknown event
    /// names change nothing.
    /// </summary>
    public void ScoreDeal(string eventName,float time,bool pass,string data)
    {
        Debug.LogError("====================" + eventName);
        // The two feature conditions here and at the second if are exact opposites, so at most one
        // of the two blocks runs per call.
        if (CurStageIndex == 2 && GlobalVars.currReadBook.feature != GlobalVars.NEWQUALITYREAD3 && GlobalVars.currReadBook.feature != GlobalVars.UNITREAD)
        {
            // The outcome is reported before scoring. bool concatenation sends "True" or "False".
            Singleton<UserDataManageModel>.Instance.Score_UserData5(eventName, pass + "");
            if (eventName == "Select")//选择题正确率
            {
                GetSelectScore(pass);

                Debug.Log("Select======" + pass);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "Voice")//跟读题评测
            {
                GetFollowScore(pass, data);

                Debug.Log("Voice======" + data);
                Debug.Log("CurScore===" + CurScore);

            }
            else if (eventName == "Question")
            {
                GetQuestionScore(pass, data);

                Debug.Log("Question======" + data);
                Debug.Log("CurScore===" + CurScore);
            }


        }

        // For these two book features, scoring happens at any stage index, and the card-game
        // events are counted as well.
        if (GlobalVars.currReadBook.feature == GlobalVars.NEWQUALITYREAD3 || GlobalVars.currReadBook.feature == GlobalVars.UNITREAD)
        {
            if (eventName == "Select")//选择题正确率
            {
                GetSelectScore(pass);

                Debug.Log("Select======" + pass);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "Voice")//跟读题评测
            {
                GetFollowScore(pass, data);

                Debug.Log("Voice======" + data);
                Debug.Log("CurScore===" + CurScore);

            }
            else if (eventName == "Question")
            {
                GetQuestionScore(pass, data);

                Debug.Log("Question======" + data);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "FlipCardGame")//翻牌游戏
            {
                // data must be an integer string here. int.Parse throws on anything else, which
                // stops the rest of ScoreDeal.
                GetHerocraftScore(pass, time, int.Parse(data));

                Debug.Log("FlipCardGame======" + RightClickNum + "====" + TotalClickNum);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "LinkCardGame")//连线游戏
            {
                GetLineScore(pass, time, int.Parse(data));

                Debug.Log("LinkCardGame======" + RightClickNum + "====" + TotalClickNum);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "DragCardGame")//拼图游戏
            {
                GetJigsawPuzzleScore(pass, time, int.Parse(data));
                Debug.Log("DragCardGame======" + RightClickNum + "====" + TotalClickNum);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "FallCardGame")//饼干游戏
            {
                GetBiscuitScore(pass, time, int.Parse(data));

                Debug.Log("FallCardGame======" + RightClickNum + "====" + TotalClickNum);
                Debug.Log("CurScore===" + CurScore);
            }
            else if (eventName == "SpellWord")//拼字游戏
            {
                GetSpellWordScore(pass, time, int.Parse(data));

                Debug.Log("SpellWord======" + RightClickNum + "====" + TotalClickNum);
                Debug.Log("CurScore===" + CurScore);
            }
        }
    }

    private void GetSelectScore(bool isRight)
    {
        TotalClickNum++;

        if (!isRight)
        {
            CurScore -= SelectScore;
        }
        else
        {
            RightClickNum++;
        }

        // Keeps quiz deductions from pushing the score below 40. For example, 38 after a penalty
        // becomes 40.
        if (CurScore < 40)
        {
            CurScore = 40;
        }

    }

    /// <summary>
    /// isRight is not read here: correctness comes only from the number after the comma in data.
    /// </summary>
    private void GetFollowScore(bool isRight, string data)
    {
        TotalClickNum++;

        // Data with no comma still counts as an answer in TotalClickNum, but it leaves the score
        // and RightClickNum unchanged.
        if (data.Contains(","))
        {
            string[] parts = data.Split(',');
            // The second comma-separated field must be an integer score, or int.Parse throws.
            int score = int.Parse(parts[1].ToString());
            Debug.Log("跟读题===" + data + "=====" + score);
            if (score < 60)
            {
                CurScore -= FollowScore;
            }
            else
            {
                RightClickNum++;
                // A passing score still costs one point per 5 missing, using integer division. For
                // example, 85 gives (100-85)/5 = 3 points off, and 99 gives 0.
                CurScore -= int.Parse(((100 - score) / 5).ToString());
            }
            if (CurScore < 40)
            {
                CurScore = 40;
            }

        }

    }

    private void GetQuestionScore(bool isRight, string data)
    {
        TotalClickNum++;
        if (!isRight)
        {
            CurScore -= QuestionScore;
        }
        else
        {
            RightClickNum++;
        }
        if (CurScore < 40)
        {
            CurScore = 40;
        }
    }

    /// <summary>
    /// 翻输卡的分数
    /// </summary>
    /// <param name="isRight"></param>
    /// <param name="costtime"></param>
    /// <param name="num"></param>
    private void GetHerocraftScore(bool isRight, float costtime, float num)
    {
        // Each card-game method below follows the same pattern: count the answer, then either
        // count it as right or subtract that game's 2-point penalty. The score has no 40 floor
        // here.
        TotalClickNum++;
        if (!isRight)
        {
            CurScore -= HerocraftScore;
        }
        else
        {
            RightClickNum++;
        }

    }

    /// <summary>
    /// 连线题游戏分数计算
    /// </summary>
    /// <param name="isRight"></param>
    /// <param name="costtime"></param>
    /// <param name="num"></param>
    private void GetLineScore(bool isRight, float costtime, float num)
    {
        TotalClickNum++;

        if (!isRight)
        {
            CurScore -= LineScore;
        }
        else
        {
            RightClickNum++;
        }
    }

    /// <summary>
    /// 拼图游戏分数计算
    /// </summary>
    /// <param name="isRight"></param>
    /// <param name="costtime"></param>
    /// <param name="num"></param>
    private void GetJigsawPuzzleScore(bool isRight, float costtime, float num)
    {
        TotalClickNum++;

        if (!isRight)
        {
            CurScore -= JigsawPuzzleScore;
        }
        else
        {
            RightClickNum++;
        }
    }

    /// <summary>
    /// 饼干游戏分数计算
    /// </summary>
    /// <param name="isRight"></param>
    /// <param name="costtime"></param>
    /// <param name="num"></param>
    private void GetBiscuitScore(bool isRight, float costtime, float num)
    {
        TotalClickNum++;

        if (!isRight)
        {
            CurScore -= BiscuitScore;
        }
        else
        {
            RightClickNum++;
        }

    }


    /// <summary>
    /// 拼字游戏分数计算
    /// </summary>
    /// <param name="isRight"></param>
    /// <param name="costtime"></param>
    /// <param name="num"></param>
    private void GetSpellWordScore(bool isRight, float costtime, float num)
    {
        TotalClickNum++;
        if (!isRight)
        {
            CurScore -= SpellWordScore;
        }
        else
        {
            RightClickNum++;
        }
    }


    /// <summary>
    /// 找图游戏分数计算
    /// </summary>
    private void GetFindTime(bool isRight, float costtime, float num)
    {
        if (costtime > FindTime * num)
        {
            CurScore--;
            float cur = (costtime - FindTime * num) / FindTime;
            if (cur > 4)
            {
                CurScore -= 4;
            }
            else
            {
                CurScore -= (int)cur;
            }
        }
    }
}
