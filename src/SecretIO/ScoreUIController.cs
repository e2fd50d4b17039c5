/*
 * Turns score lists from the single-player and multiplayer games into the on-screen leaderboard,
 * the player's block count and rank, and a camera zoom that widens as the player's score grows.
 * Both update methods take the list in rank order, fill the fixed rank rows, move a leader marker
 * (PlayAddon3) to the unit of the first entry, and record the player's score and rank in
 * ScoreManager. A unit's index is its entry id minus one. currentLeader keeps that index between
 * calls, so the marker is cleared on the old leader before it is set on the new one.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

namespace SecretIO
{
    /// <summary>
    /// Score u i controller.
    /// </summary>
    public class ScoreUIController : MonoBehaviour
    {

        public RankListItem[] ranks;
        public Text capturedBlocks;
        public Text playerRank;
        public Text killCount;

        /// <summary>
        /// Unit index of the marked leader, or -1 when no marker is set.
        /// </summary>
        private int currentLeader = -1;
        /// <summary>
        /// Last camera size tweened to. It starts at the minimum, so the first update only tweens
        /// when the score calls for a larger size.
        /// </summary>
        private float currentSize = 0;
        /// <summary>
        /// True during the one-second wait of KillPlayer, so a second kill is not started while one
        /// is pending.
        /// </summary>
        private bool playerKilling;

        /// <summary>
        /// Gets the current leader index.
        /// </summary>
        /// <value>The current leader index.</value>
        public int CurrentLeaderIndex
        {
            get
            {
                return currentLeader;
            }
        }

        private void Start()
        {
            currentSize = Values.instance.MinimumCameraSize;
        }

        /// <summary>
        /// Updates the score list.
        /// </summary>
        /// <param name="scoreList">Score list.</param>
        public void UpdateScoreList(List<ScoreInfo> scoreList)
        {
            // A playerId of -1 means no player is in play, so the leader marker is removed and no
            // rows change.
            if (Values.instance.playerId == -1)
            {
                if (currentLeader != -1)
                {
                    if (GridManager.instance.Units[currentLeader] != null)
                        GridManager.instance.Units[currentLeader].PlayAddon3(false);
                    currentLeader = -1;
                }
                return;
            }

            // Sorts in place, highest score first, so index i is rank i + 1 and index 0 is the
            // leader.
            scoreList.Sort(delegate(ScoreInfo a, ScoreInfo b)
            {
                return b.score.CompareTo(a.score);
            });

            int playerId = Values.instance.playerId;

            // Rows beyond the number of entries are hidden; with 3 entries and 5 rows, rows 3 and
            // 4 are hidden.
            if (scoreList.Count < ranks.Length)
            {
                for (int i = scoreList.Count; i < ranks.Length; i++)
                    ranks[i].HideItem();
            }

            // Needs at least one entry, since the leader is read from index 0. Ids start at 1, so
            // id 3 marks unit 2.
            if (currentLeader != scoreList[0].id - 1)
            {
                if (currentLeader != -1 && GridManager.instance.Units[currentLeader] != null)
                    GridManager.instance.Units[currentLeader].PlayAddon3(false);

                currentLeader = scoreList[0].id - 1;
                GridManager.instance.Units[currentLeader].PlayAddon3(true);
            }

            bool playerFound = false;

            for (int i = 0; i < scoreList.Count; i++)
            {
                if (i < ranks.Length)
                    ranks[i].ShowItem(scoreList[i].name, scoreList[i].score, Values.instance.GetColor(scoreList[i].id));
                if (scoreList[i].id == playerId)
                {
                    capturedBlocks.text = LanguageHandler.language.scoreUI.capturedBlocks + " : " + scoreList[i].score;
                    playerRank.text = LanguageHandler.language.scoreUI.playerRank + " : " + (i + 1);

                    ScoreManager.instance.LastScore = scoreList[i].score;
                    ScoreManager.instance.LastRank = i + 1;
                    
                    // When the player leads with the maximum score, KillPlayer is started once,
                    // and playerKilling blocks restarts on later updates during its wait.
                    if (!playerKilling && i == 0)
                    {
                        if (ScoreManager.instance.LastScore == ScoreManager.instance.MaximumScore)
                        {
                            StartCoroutine(KillPlayer());
                        }
                    }


                    // Zoom follows the score only while the Game screen is shown.
                    if (UIScreenController.instance.CurrentScreenType == UIScreenType.Game)
                        SetCameraSize(scoreList[i].score);
                    playerFound = true;
                }
            }
        }

        /// <summary>
        /// Updates the multi player score list.
        /// </summary>
        /// <param name="scoreList">Score list.</param>
        public void UpdateMultiPlayerScoreList(ScoreInfo[] scoreList)
        {
            // Unlike the single-player list, this array is used in the order given without
            // sorting, and results go to the online score fields.
            if (Values.instance.playerId == -1)
            {
                if (currentLeader != -1)
                {
                    if (MultiplayerGridManager.instance.multiplayerUnits[currentLeader].gameObject.activeSelf)
                        MultiplayerGridManager.instance.multiplayerUnits[currentLeader].PlayAddon3(false);
                    currentLeader = -1;
                }
                return;
            }

            int playerId = Values.instance.playerId;

            if (scoreList.Length < ranks.Length)
            {
                for (int i = scoreList.Length; i < ranks.Length; i++)
                    ranks[i].HideItem();
            }

            if (currentLeader != scoreList[0].id - 1)
            {
                // Units are only touched while their GameObject is active, but currentLeader
                // changes either way.
                if (currentLeader != -1 && MultiplayerGridManager.instance.multiplayerUnits[currentLeader].gameObject.activeSelf)
                    MultiplayerGridManager.instance.multiplayerUnits[currentLeader].PlayAddon3(false);

                currentLeader = scoreList[0].id - 1;
                if (MultiplayerGridManager.instance.multiplayerUnits[currentLeader].gameObject.activeSelf)
                    MultiplayerGridManager.instance.multiplayerUnits[currentLeader].PlayAddon3(true);
            }

            bool playerFound = false;

            for (int i = 0; i < scoreList.Length; i++)
            {
                if (i < ranks.Length)
                    ranks[i].ShowItem(scoreList[i].name, scoreList[i].score, Values.instance.GetColor(scoreList[i].id));
                if (scoreList[i].id == playerId)
                {
                    capturedBlocks.text = LanguageHandler.language.scoreUI.capturedBlocks + " : " + scoreList[i].score;
                    playerRank.text = LanguageHandler.language.scoreUI.playerRank + " : " + (i + 1);

                    ScoreManager.instance.OnlineLastScore = scoreList[i].score;
                    ScoreManager.instance.OnlineLastRank = i + 1;

                    if (UIScreenController.instance.CurrentScreenType == UIScreenType.Game)
                        SetCameraSize(scoreList[i].score);
                    playerFound = true;
                }
            }
        }

        /// <summary>
        /// Updates the kill count.
        /// </summary>
        /// <param name="count">Count.</param>
        public void UpdateKillCount(int count)
        {
            // Single-player kills go to LastKill and online kills to OnlineLastKill, and both
            // share the same label.
            ScoreManager.instance.LastKill = count;
            killCount.text = LanguageHandler.language.scoreUI.killCount + " : " + count;
        }

        /// <summary>
        /// Updates the kill count.
        /// </summary>
        /// <param name="count">Count.</param>
        public void UpdateOnlineKillCount(int count)
        {
            ScoreManager.instance.OnlineLastKill = count;
            killCount.text = LanguageHandler.language.scoreUI.killCount + " : " + count;
        }

        /// <summary>
        /// Splits the range from minimum to maximum camera size into equal steps, one per
        /// threshold. The first threshold at or above the score picks the step. With sizes 10 to 20
        /// and 5 thresholds, the step is 2, and a score inside the third threshold gives 10 + 2*2 =
        /// 14. A score above every threshold gets the maximum size.
        /// </summary>
        private void SetCameraSize(int score)
        {
            #region camera size algorithm

            float size = Values.instance.MaximumCameraSize;
            float[] camValues = Values.instance.CameraResizeValues;
            // The loop stops at the first threshold not below the score, so the order of
            // CameraResizeValues decides which step is picked.
            float sizeMultiplier = (Values.instance.MaximumCameraSize - Values.instance.MinimumCameraSize) / camValues.Length;
            for (int i = 0; i < camValues.Length; i++)
            {
                if (score <= camValues[i])
                {
                    size = Values.instance.MinimumCameraSize + sizeMultiplier * (i);
                    break;
                }
            }
            #endregion


            // Tweens only when the size changes, so repeated updates at the same score start no
            // new tween.
            if (size != currentSize)
            {
                currentSize = size;
                DOTween.To(() => Camera.main.orthographicSize,
                    x => Camera.main.orthographicSize = x, currentSize, Values.instance.ZoomSpeed);
            }

        }

        /// <summary>
        /// After one real-time second, puts the player's id at the front of the GridManager death
        /// list if a player is still in play. Real time keeps the delay independent of the time
        /// scale.
        /// </summary>
        IEnumerator KillPlayer()
        {
            playerKilling = true;
            yield return new WaitForSecondsRealtime(1);

            if (Values.instance.playerId != -1)
            {
                GridManager.instance.DeathList.Insert(0,Values.instance.playerId);
            }
            playerKilling = false;
        }
    }
}
