/*
 * Drives the level editor from UI buttons: it checks the grid, reads level and user numbers from
 * input fields, and saves or loads LevelData by level number from a set folder, through
 * LevelData's default save, or from the web. Play and bot-test buttons hand the level's JSON to
 * the game scene through GameHandler statics, and the static UserId survives the scene change.
 * When the scene reloads after a bot test, Start turns BotHandler's results into a moves limit and
 * score threshold, saves them, and starts the next bot test, chaining up to RawStart + RawCount.
 * Batch methods generate random levels, filter bot-tested ones by moves and interleave two folders
 * into one numbered set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace BubbleShooter
{
    public class LevelBuilderHandler : MonoBehaviour
    {
        public static LevelBuilderHandler instance;

        /// <summary>
        /// OnClickLoadWeb sets it; OnClickLoad, OnClickSaveLocal and Awake clear it.
        /// </summary>
        public bool FromWeb;

        /// <summary>
        /// Static so the user number survives the trip to the game scene and back, where Start
        /// writes it into UserInputField again.
        /// </summary>
        public static int UserId;
        public InputField UserInputField;
        public InputField LevelInputField;
        public InputField WebLevelInputField;

        /// <summary>
        /// Cleared in Awake, so after each scene load PlayOnclick needs a load, save or bot step
        /// first.
        /// </summary>
        public static LevelData Data;

        public GameObject SaveBlocker;

        public bool JumpLevels;

        public string filePath;

        bool isConnected;

        /// <summary>
        /// First level number of a batch; CreateRawLevelsC refuses values of 55 or less.
        /// </summary>
        public int RawStart;
        /// <summary>
        /// Generation makes RawCount + 1 levels, RawStart through RawStart + RawCount.
        /// </summary>
        public int RawCount;

        void Awake()
        {
            FromWeb = false;
            Data = null;
            GameHandler.Editor = true;

            instance = this;
        }

        void Start()
        {
            EvaluateBotPreformance();
        }

        void EvaluateBotPreformance()
        {
            // Missing or empty BotMoves means no bot results; BotTestOnclick sets fresh empty
            // lists before each run.
            bool hasBotResults = true;
            if (BotHandler.BotMoves == null) hasBotResults = false;
            else if (BotHandler.BotMoves.Count == 0) hasBotResults = false;

            if (!hasBotResults)
            {
                // Back from the game scene without bot results: refill the fields and reload the
                // same level from filePath.
                if (GameHandler.CurrentLevel > 0 && UserId > 0)
                {
                    LevelInputField.text = GameHandler.CurrentLevel.ToString();
                    UserInputField.text = UserId.ToString();
                    OnClickLoad();
                }

                return;
            }

            int minMove = int.MaxValue;
            int maxMove = int.MinValue;
            int maxScore = int.MinValue;
            int minScore = int.MaxValue;

            // BotScores is read with the same index, so it must hold at least as many entries as
            // BotMoves.
            for (int i = 0; i < BotHandler.BotMoves.Count; i++)
            {
                if (BotHandler.BotMoves[i] < minMove)
                    minMove = BotHandler.BotMoves[i];

                if (BotHandler.BotMoves[i] > maxMove)
                    maxMove = BotHandler.BotMoves[i];

                if (BotHandler.BotScores[i] > maxScore)
                    maxScore = BotHandler.BotScores[i];

                if (BotHandler.BotScores[i] < minScore)
                    minScore = BotHandler.BotScores[i];
            }

            // Rounds the best move count down to a multiple of 5, then adds 5: minMove 47 gives
            // 50, and minMove 45 also gives 50.
            int Move = 5 * (minMove / 5) + 5;
            // The threshold sits 20% of the score spread below the best: max 1000 and min 600 give
            // 920.
            int score = (int)(maxScore - (maxScore - minScore) * 0.2f);

            Debug.Log(Move + "    " + score);

            LevelInputField.text = GameHandler.CurrentLevel.ToString();
            UserInputField.text = UserId.ToString();

            // Reloads the tested level from JsonBblFilterA, so the new limits are written onto
            // that copy and saved to JsonBblAfterBot.
            BotLoad();
            Data.ScoreThree = score;
            Data.MovesMax = Move;
            Data.SaveToPath("/Resources/JsonBblAfterBot/");

            // Starts the next level's bot test, which reloads the scene and reaches this method
            // again; with RawStart 56 and RawCount 10 the chain stops after level 66.
            if (GameHandler.CurrentLevel < RawStart + RawCount)
            {
                LevelInputField.text = (GameHandler.CurrentLevel + 1).ToString();
                BotTestOnclick();
            }
        }

        public void SetCellMainTypeOnClick(int index)
        {
            foreach (LevelBuilderGridCell item in LevelBuilderMouseInput.instance.SelectedCells)
            {
                item.SetMainType(index);
            }

            // Logs the group count after each edit; 1 means the balls form one piece reaching the
            // top row.
            Debug.Log(LevelBuilderGrid.instance.SearchUnconnectedBalls());
        }

        public void SetCellSubTypeOnClick(int index)
        {
            foreach (LevelBuilderGridCell item in LevelBuilderMouseInput.instance.SelectedCells)
            {
                item.SetSubType(index);
            }
        }

        public void OnClickSave()
        {
            // Only a single group that includes a row-1 ball passes; an empty grid gives 0 and is
            // rejected too.
            isConnected = LevelBuilderGrid.instance.SearchUnconnectedBalls() == 1;

            if (!isConnected)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "the balls are seperated and not all of them are connected to the top row";
                return;
            }

            if (LevelInputField.text.Length == 0)
            {
                Debug.LogError("no level input");
                return;
            }
            // The level number comes from the field; int.Parse throws on text that is not a whole
            // number.
            Data = new LevelData();
            Data.Level = int.Parse(LevelInputField.text);
            Data.SaveToPath(filePath);
        }

        public void OnClickSaveLocal()
        {
            isConnected = LevelBuilderGrid.instance.SearchUnconnectedBalls() == 1;
            FromWeb = false;

            if (!isConnected)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "the balls are seperated and not all of them are connected to the top row";
                return;
            }

            if (LevelInputField.text.Length == 0)
            {
                Debug.LogError("no level input");
                return;
            }
            Data = new LevelData();
            Data.Level = int.Parse(LevelInputField.text);
            // Uses LevelData's default save instead of filePath.
            Data.Save();
        }

        public void OnClickLoad()
        {
            FromWeb = false;

            if (LevelInputField.text.Length == 0)
            {
                Debug.LogError("no level input");
                return;
            }
            Data = new LevelData();
            Data.Level = int.Parse(LevelInputField.text);
            Data.LoadFromPath(Data.Level, true, filePath);
        }

        public void OnClickLoadWeb()
        {
            // Set before the field check, so it stays true even when the load stops early.
            FromWeb = true;

            if (WebLevelInputField.text.Length == 0)
            {
                Debug.LogError("no level input");
                return;
            }
            Data = new LevelData();
            Data.Level = int.Parse(WebLevelInputField.text);
            Data.Load(Data.Level, true);
        }

        public void PlayOnclick()
        {
            if (Data != null)
            {
                UserId = int.Parse(UserInputField.text);
                GameHandler.BotTest = false;
                GameHandler.CurrentLevelData = Data.Json.ToString();
                // The level number is read from LevelInputField even after a load typed into
                // WebLevelInputField.
                GameHandler.CurrentLevel = int.Parse(LevelInputField.text);

                SceneManager.LoadScene("GameBbl");
            }
            else
            {
                Debug.LogError("Level is null");
            }
        }

        public void BotTestOnclick()
        {
            // Replaces Data with the JsonBblFilterA copy of the level named in LevelInputField, so
            // the bot plays the level as stored there.
            BotLoad();

            if (Data != null)
            {
                UserId = int.Parse(UserInputField.text);
                GameHandler.BotTest = true;
                GameHandler.CurrentLevelData = Data.Json.ToString();
                GameHandler.CurrentLevel = int.Parse(LevelInputField.text);

                // New empty lists mean Start finds no results unless the game scene fills them.
                BotHandler.BotMoves = new List<int>();
                BotHandler.BotScores = new List<int>();

                SceneManager.LoadScene("GameBbl");
            }
            else
            {
                Debug.LogError("Level is null");
            }
        }

        void BotLoad()
        {
            if (LevelInputField.text.Length == 0)
            {
                Debug.LogError("no level input");
            }
            Data = new LevelData();
            Data.Level = int.Parse(LevelInputField.text);
            Data.LoadFromPath(Data.Level, true, "/Resources/JsonBblFilterA/");
        }

        public void CreateRawLevels()
        {
            StartCoroutine(CreateRawLevelsC());
        }

        IEnumerator CreateRawLevelsC()
        {
            // Levels 55 and below are never generated over.
            if(RawStart <= 55)
                yield break;
            
            for (int i = RawStart; i <= RawStart + RawCount; i++)
            {
                RandomLevelGenerater.instance.Random();

                LevelInputField.text = i.ToString();

                // Waits one fixed-update step before checking the generated grid.
                yield return new WaitForFixedUpdate();

                isConnected = LevelBuilderGrid.instance.SearchUnconnectedBalls() == 1;

                if (!isConnected)
                {
                    // A split layout retries the same level number with a new random fill, with no
                    // limit on retries.
                    i--;
                    continue;
                }

                Data = new LevelData();
                Data.Level = int.Parse(LevelInputField.text);
                Data.SaveToPath("/Resources/JsonBblPreBot/");
            }
        }

        /// <summary>
        /// Copies levels 0 to 599 from JsonBblAfterBot whose moves limit is 45 to 70 inclusive into
        /// JsonBblFilterA, renumbered from 1 without gaps and skipping missing files: kept levels 3
        /// and 9 become 1 and 2.
        /// </summary>
        public void DelteBotLevels()
        {
            int count = 1;

            for (int i = 0; i < 600; i++)
            {
                Data = new LevelData();
                Data.Level = i;
                bool loaded = Data.LoadFromPath(Data.Level, true, "/Resources/JsonBblAfterBot/");

                if (!loaded)
                {
                    continue;
                }

                if (Data.MovesMax <= 70 && Data.MovesMax >= 45)
                {
                    Data.Level = count;
                    count++;
                    Data.SaveToPath("/Resources/JsonBblFilterA/");
                }
            }
        }

        /// <summary>
        /// Merges JsonBblFilterA, read from level 56, and JsonBblAfterBot, read from level 0, into
        /// /JsonBubbles/ numbered from 56. Even output numbers prefer AfterBot and odd ones
        /// FilterA, so 56 takes AfterBot 0, 57 FilterA 56 and 58 AfterBot 1. A source index only
        /// advances when its file is used, so its first missing number ends that source.
        /// </summary>
        public void DelteDuplicateLevels()
        {
            int count = 56;

            int A = 56;
            int B = 0;

            string path1 = "/Resources/JsonBblFilterA/";
            string path2 = "/Resources/JsonBblAfterBot/";
            string path3 = "/JsonBubbles/";

            while (true)
            {
                Data = new LevelData();
                Data.Level = count;

                // Both candidates are loaded on every pass, though at most one is used.
                LevelData A_Obj = new LevelData();
                A_Obj.Level = A;
                bool isAppear1 = A_Obj.LoadFromPath(A_Obj.Level, true, path1);
                if (!isAppear1)
                {
                    A_Obj = null;
                }

                LevelData B_Obj = new LevelData();
                B_Obj.Level = B;
                bool isAppear2 = B_Obj.LoadFromPath(B_Obj.Level, true, path2);
                if (!isAppear2)
                {
                    B_Obj = null;
                }

                bool takeAfterBot = count % 2 == 0;
                bool anyLeft = true;
                
                // A_Obj or B_Obj is read only when its load succeeded. A missing source flips
                // takeAfterBot; if both are missing, anyLeft ends false and the loop stops.
                if(takeAfterBot && !isAppear2)
                {
                    takeAfterBot = false;
                }
                if(!takeAfterBot && !isAppear1)
                    takeAfterBot = true;

                if(takeAfterBot && !isAppear2)
                {
                    anyLeft = false;
                }
                if(!takeAfterBot && !isAppear1)
                    anyLeft = true;

                if(anyLeft)
                {
                    if(takeAfterBot)
                    {
                        Data.Json = B_Obj.Json;
                        B++;
                    }
                    else
                    {
                        Data.Json = A_Obj.Json;
                        A++;
                    }

                    Data.SaveToCopy(path3);
                    count++;
                }
                else
                {
                    break;
                }
            }
        }
    }
}
