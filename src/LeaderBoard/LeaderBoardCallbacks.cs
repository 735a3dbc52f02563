/*
 * Callback objects handed to leaderboard service calls, which report back through OnException or
 * OnSuccess. They share state only through static fields on LeaderboardManager: currentLevel and
 * currentScore are read when a response arrives, so they must hold the intended level and score
 * until then. GetScoresByUser_CB turns some error codes into follow-up calls (save a new score,
 * create the game, or retry the commit), while a successful lookup edits the user's existing score
 * by id. CreateGame_CB saves the pending score once the game exists. Both raise a leaderboard
 * event through the GameManager's EventManager.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;

using LeaderBoard;

namespace LeaderBoard {
    public class LeaderBoardCallbacks {
    }
}

namespace LeaderBoard {
    public class GetScoresByUser_CB : App42CallBack {
        public void OnException(Exception e) {
            // The cast throws InvalidCastException if anything other than an App42Exception is
            // passed in.
            App42Exception exception = (App42Exception)e;
            Debug.Log("Exception is (GetScoresByUser_CB) : " + exception);
            Debug.Log("AppErrorCode : " + exception.GetAppErrorCode());
            // The three code checks are separate ifs, not else-if, and the event below is raised
            // for every error, including those that also started a follow-up call.
            if (exception.GetAppErrorCode() == 3010) {
                LeaderboardManager.saveUserScore(LeaderboardManager.currentLevel, LeaderboardManager.currentScore);
            }

            // Creating the game leads to CreateGame_CB, whose OnSuccess then saves the same level
            // and score.
            if (exception.GetAppErrorCode() == 3002) {
                Debug.Log("-=LD_ERROR Create Game: GetScoresByUser_CB if (exception.GetAppErrorCode() == 3002)");
                LeaderboardManager.createGame(LeaderboardManager.currentLevel);
            }

            if (exception.GetAppErrorCode() == 0) {
                // The counter is only incremented in this class, so after five code-0 errors in a
                // row no further commits are retried from here.
                LeaderboardManager.countError0++;
                if (LeaderboardManager.countError0 <= 5) {
                    LeaderboardManager.CommitUserScore(LeaderboardManager.currentLevel, LeaderboardManager.currentScore);
                }
            }

            EventData eData = new EventData("app42 error");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", exception);
            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
        public void OnSuccess(object response) {
            Game game = (Game)response;
            Debug.Log("gameName is : " + game.GetName());

            for (int i = 0; i < game.GetScoreList().Count; i++) {
                Debug.Log("username is :  " + game.GetScoreList()[i].GetUserName());
                Debug.Log("value is : " + game.GetScoreList()[i].GetValue());
                Debug.Log("scoreId is :  " + game.GetScoreList()[i].GetScoreId());
            }
            // Takes the first score in the returned list and overwrites its value with
            // currentScore, so the user's existing entry is edited rather than a new one being
            // added.
            LeaderboardManager.EditScoreValueByID(game.GetScoreList()[0].GetScoreId(), LeaderboardManager.currentScore);
        }
    }
}

namespace LeaderBoard {
    public class CreateGame_CB : App42CallBack {
        public void OnException(Exception e) {
            App42Exception exception = (App42Exception)e;

            Debug.Log("APP42 Error creating game: " + exception);
            EventData eData = new EventData("app42 error");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", exception);
            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
        public void OnSuccess(object response) {
            // Saves only when the level is above zero and the score is zero or more; otherwise the
            // game is created without saving anything.
            if (LeaderboardManager.currentLevel > 0 && LeaderboardManager.currentScore >= 0) {
                LeaderboardManager.saveUserScore(LeaderboardManager.currentLevel, LeaderboardManager.currentScore);
            }

            EventData eData = new EventData("app42 event create game");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", response);
            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
    }
}
