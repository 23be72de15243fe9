/*
 * Plays levels automatically and gathers statistics for tuning them. PlayLevelRaw loads a raw
 * level JSON and the game scene. The persistent instance then gets LevelStarted, hooks
 * GameHandler's OnCanClick and OnGameOver, and picks a hint group each time a move is allowed.
 * Each game over folds that play's moves and score into running minimum, maximum and totals. After
 * RetryTimes plays of one level, the results are written as a "bd" block into a copy of the level
 * and the next level starts, until MaxLevel. Inspector toggles polled in Update run one-off batch
 * jobs that filter, renumber and shuffle level files.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine;

namespace BlockBlast
{
    public class BotTester : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; LevelBuilderHandler.StartBotPlay reaches the bot through it, and IsActive
        /// tests it for null first.
        /// </summary>
        public static BotTester instance;
        /// <summary>
        /// Number of plays per level before its results are written; OnFinishPlayLevelWithRetry
        /// divides its totals by it for the averages.
        /// </summary>
        const int RetryTimes = 10;
        /// <summary>
        /// Level being played; it is advanced only after all retries of that level are done.
        /// </summary>
        public int CurrentLevel;
        /// <summary>
        /// Exclusive end of the run: the bot keeps going only while CurrentLevel is below it, so a
        /// start of 5 and a MaxLevel of 8 plays levels 5, 6 and 7.
        /// </summary>
        public int MaxLevel;
        /// <summary>
        /// Set on the first game over of a play so that repeated OnGameOver calls and late
        /// OnCanClick calls do nothing until LevelStarted clears it.
        /// </summary>
        private bool finish;
        /// <summary>
        /// When false, LevelStarted returns at once and no handlers are attached, so the game plays
        /// normally.
        /// </summary>
        public bool Activate;

        // data
        private int MovesUsed;
        /// <summary>
        /// Minimums start very high so the first play always replaces them; all of these are reset
        /// after each level's retries.
        /// </summary>
        private int MinMoves;
        private int MaxMoves;
        private int TotalMoves;
        private int MinScore;
        private int MaxScore;
        private int TotalScore;
        /// <summary>
        /// Plays left for the current level, counting down from RetryTimes.
        /// </summary>
        private int Retry;

        /// <summary>
        /// The object survives scene loads, so these running statistics carry over the scene reload
        /// that every retry does.
        /// </summary>
        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Retry = RetryTimes;
            MinMoves = 10000;
            MaxMoves = 0;
            MinScore = 10000000;
            MaxScore = 0;
        }

        public static bool IsActive()
        {
            return instance != null && instance.Activate;
        }

        /// <summary>
        /// Meant to run once per loaded level: it speeds up time, zeroes the drop speed and delay
        /// values, resets the move count and subscribes to the game's events. OnGameOver
        /// unsubscribes, so each play has one subscription.
        /// </summary>
        public void LevelStarted()
        {
            if (!Activate)
                return;
            Time.timeScale = 99;
            GameHandler.instance.MoveDownSpeed = 0;
            GameHandler.instance.DistanceDelay = 0;
            finish = false;
            GameHandler.instance.OnCanClick += OnCanClick;
            GameHandler.instance.OnGameOver += OnGameOver;
            MovesUsed = 0;
        }

        private void OnCanClick()
        {
            if (finish)
                return;
            // Clamps the level's move limit to 50 before every bot move.
            if (GameHandler.instance.MaxMoves > 50)
                GameHandler.instance.MaxMoves = 50;
            PlayMove();
        }

        /// <summary>
        /// Chooses one hint group (a list of tiles) and starts GameHandler.StartLogic on it. A
        /// boost group of two or more tiles wins; otherwise an objective-helping group wins if one
        /// exists; otherwise it picks by coin flips among boosts, the largest group and a random
        /// group.
        /// </summary>
        private void PlayMove()
        {
            var AllHints = GameHandler.instance.GetAllHints();
            MovesUsed++;
            // sort 
            if(AllHints.Count > 1)
            {
                bool repest = true;
                while(repest)
                {
                    repest = false;
                    // Bubble sort, largest group first: counts [2,5,3] become [5,2,3] on the first
                    // pass and [5,3,2] on the second, and a pass with no swaps ends the loop.
                    for (int i = AllHints.Count - 1; i >= 1; i--)
                    {
                        var biger = AllHints[i];
                        var shorter = AllHints[i - 1];
                        if (biger.Count > shorter.Count)
                        {
                            AllHints[i - 1] = biger;
                            AllHints[i] = shorter;
                            repest = true;
                        }
                    }
                }
            }
            // find objectives
            var colorObjectives = new List<PlayObject.PlayObjectColor>();
            bool key = false;
            bool jelly = false;
            bool box = false;
            bool ice = false;
            // Records which kinds of unfinished objectives remain; for CollectColor, the
            // objective's SubType is the color wanted.
            for (int i = LevelObjectives.instance.AnalizedObjectives.Count - 1; i >= 0; i--)
            {
                var objective = LevelObjectives.instance.AnalizedObjectives[i];
                if (objective.IsCompleted())
                    continue;
                if (objective.ObjectiveType == GameHandler.LevelObjective.CollectColor)
                    colorObjectives.Add(objective.SubType);
                else if (objective.ObjectiveType == GameHandler.LevelObjective.TakeKey)
                    key = true;
                else if(objective.ObjectiveType == GameHandler.LevelObjective.CollectJelly)
                    jelly = true;
                else if (objective.ObjectiveType == GameHandler.LevelObjective.CollectBox)
                    box = true;
                else if (objective.ObjectiveType == GameHandler.LevelObjective.CollectIce)
                    ice = true;
            }
            List<Tile> colorObjectiveList = null;
            List<Tile> keyObjectiveList = null;
            List<Tile> jellyObjectiveList = null;
            List<Tile> boxObjectiveList = null;
            List<Tile> iceObjectiveList = null;
            var boost = new List<List<Tile>>();
            // For each objective kind, keeps the first group in largest-first order that holds a
            // tile helping it; groups whose first tile is a boost are collected separately.
            for (int hintIndex = 0; hintIndex < AllHints.Count; hintIndex++)
            {
                if (AllHints[hintIndex][0].GetMainObject().IsBoost())
                    boost.Add(AllHints[hintIndex]);
                for (int i = 0; i < AllHints[hintIndex].Count; i++)
                {
                    if (key && keyObjectiveList == null)
                        if (AllHints[hintIndex][i].IsUnderKey())
                            keyObjectiveList = AllHints[hintIndex];
                    if (colorObjectives.Count > 0 && colorObjectiveList == null)
                        if (AllHints[hintIndex][i].GetMainObject() != null)
                            if (colorObjectives.Contains(AllHints[hintIndex][i].GetMainObject().SubType))
                                colorObjectiveList = AllHints[hintIndex];
                    if (jelly && jellyObjectiveList == null)
                        if (AllHints[hintIndex][i].IsContainJelly())
                            jellyObjectiveList = AllHints[hintIndex];
                    if (box && boxObjectiveList == null)
                        if (AllHints[hintIndex][i].IsNextToBox())
                            boxObjectiveList = AllHints[hintIndex];
                    if (ice && iceObjectiveList == null)
                        if (AllHints[hintIndex][i].IsNextToIce())
                            iceObjectiveList = AllHints[hintIndex];
                }
            }
           
            // Holds at most one candidate per objective kind, so each remaining kind is equally
            // likely to be picked, however many groups help it.
            var allObjeciveList = new List<List<Tile>>();
            if(colorObjectiveList != null)
                allObjeciveList.Add(colorObjectiveList);
            if (keyObjectiveList != null)
                allObjeciveList.Add(keyObjectiveList);
            if (jellyObjectiveList != null)
                allObjeciveList.Add(jellyObjectiveList);
            if (boxObjectiveList != null)
                allObjeciveList.Add(boxObjectiveList);
            if (iceObjectiveList != null)
                allObjeciveList.Add(iceObjectiveList);
            // sort boosts
            if (boost.Count > 1)
            {
                bool repest = true;
                while (repest)
                {
                    repest = false;
                    for (int i = boost.Count - 1; i >= 1; i--)
                    {
                        var biger = boost[i];
                        var shorter = boost[i - 1];
                        if (biger.Count > shorter.Count)
                        {
                            boost[i - 1] = biger;
                            boost[i] = shorter;
                            repest = true;
                        }
                    }
                }
            }
            
            // select
            List<Tile> objectiveSelected = null;
            if (allObjeciveList.Count > 0)
            {
                // Random.Range with integers excludes the upper bound, so the index is always 0 to
                // Count-1.
                var randonIndex = UnityEngine.Random.Range(0, allObjeciveList.Count);
                objectiveSelected = allObjeciveList[randonIndex];
            }

            var boostSelected = false;
            List<Tile> selection = null;
            if (boost.Count > 0)
            {
                // A coin flip usually decides, but a boost group of two or more tiles is always
                // chosen and also clears the objective pick, so nothing below can override it.
                boostSelected = UnityEngine.Random.Range(0, 2) == 0 || boost[0].Count > 1;
                if (boost[0].Count > 1)
                    objectiveSelected = null;
            }
            if (boostSelected)
            {
                var randomindex = UnityEngine.Random.Range(0, boost.Count);
                // If the largest boost group has several tiles, that group is used; otherwise a
                // single boost is picked at random.
                selection = boost[0].Count > 1 ? boost[0] : boost[randomindex];
            }
            else
            {
                // else get first best one

                var randomindex = UnityEngine.Random.Range(0, AllHints.Count);
                var takeLargest = UnityEngine.Random.Range(0, 2) == 0;
                // Half the time the largest group is used, otherwise any group at random.
                selection = takeLargest ? AllHints[0] : AllHints[randomindex];
            }
            // An objective candidate overrides both branches above, unless it was cleared by a
            // multi-tile boost.
            if (objectiveSelected != null)
                selection = objectiveSelected;
            if (selection != null)
                GameHandler.instance.StartCoroutine(GameHandler.instance.StartLogic(selection, false));
            else
                Debug.Log("bot selection is null");
        }

        /// <summary>
        /// Records the finished play, then either replays the same level or, after RetryTimes
        /// plays, stores the level's results and moves on. With 10 retries, plays 1 to 9 reload
        /// level N, and the tenth writes N's data and loads N+1 if it is below MaxLevel.
        /// </summary>
        private void OnGameOver(bool win)
        {
            if (finish)
                return;
            finish = true;
            GameHandler.instance.OnCanClick -= OnCanClick;
            GameHandler.instance.OnGameOver -= OnGameOver;
            CalculateDataOnEnd(CurrentLevel);
            Retry--;
            if(Retry == 0)
            {
                // Runs before CurrentLevel is advanced, so the data is written for the level just
                // finished.
                OnFinishPlayLevelWithRetry();
                // go to other level
                CurrentLevel++;
            }
            if(CurrentLevel < MaxLevel)
            {
                // replay level
                PlayLevelRaw();
            }
            else
            {
                Debug.Log("bot finish");
            }
        }

        /// <summary>
        /// Reads level CurrentLevel from the raw folder, hands it to GameHandler through its static
        /// fields, and loads the game scene, where LevelStarted is expected next. The text "null"
        /// is taken as no level and ends the run without a message.
        /// </summary>
        public void PlayLevelRaw()
        {
            var level = CurrentLevel;
            var path = Application.dataPath + "/BlockBlast/Resources/raw/";
            var rawJsonText = SaveAndReadFromFile.ReadFile(level, path);
            if (rawJsonText == "null")//no level
                return;
            var json = JSON.Parse(rawJsonText).AsObject;
            GameHandler.LevelJson = json;
            GameHandler.LevelNumber = level;
            SceneManager.LoadScene("BlockBlastGame");
        }

        private void CalculateDataOnEnd(int level)
        {
            // Folds this play's move count and GameHandler.ScoreMade into the running minimum,
            // maximum and totals.
            MaxMoves = MovesUsed > MaxMoves ? MovesUsed : MaxMoves;
            MinMoves = MovesUsed < MinMoves ? MovesUsed : MinMoves;
            TotalMoves += MovesUsed;
            var score = GameHandler.instance.ScoreMade;
            MaxScore = score > MaxScore ? score : MaxScore;
            MinScore = score < MinScore ? score : MinScore;
            TotalScore += score;
        }

        private void OnFinishPlayLevelWithRetry()
        {
            // The averages are truncated to integers: a total of 237 moves gives 23.
            var avragemoves = (int)(TotalMoves / (float)RetryTimes);
            var avragescore = (int)(TotalScore / (float)RetryTimes);
            Debug.Log("level " + CurrentLevel + " min " + MinMoves +" max " + MaxMoves + " avrg " + avragemoves
                +" - min " + MinScore +" max " + MaxScore + " avrg " + avragescore);
            AddBotData(MinScore, MaxScore, avragescore, MinMoves, MaxMoves, avragemoves);
            MinScore = 100000000;
            MaxScore = 0;
            TotalScore = 0;
            MinMoves = 10000;
            MaxMoves = 0;
            TotalMoves = 0;
            Retry = RetryTimes;
        }

        /// <summary>
        /// Re-reads the raw level, adds the statistics under "bd" (minm, maxm, avm, mins, maxs,
        /// avs, all stored as strings), and writes the result under the same number into the
        /// prosseced folder. The raw file is left as it was. CopyWonLevels and
        /// LevelBuilderHandler.LoadLevel with BCS read this block later.
        /// </summary>
        public void AddBotData(int minscore, int maxscore, int avragescore, int minmoves, int maxmoves, int avragemoves)
        {
            var level = CurrentLevel;
            var path = Application.dataPath + "/BlockBlast/Resources/raw/";
            var rawJsonText = SaveAndReadFromFile.ReadFile(level, path);
            if (rawJsonText == "null")//no level
                return;
            var json = JSON.Parse(rawJsonText).AsObject;

            var botData = new JSONClass();
            botData["minm"] = minmoves.ToString();
            botData["maxm"] = maxmoves.ToString();
            botData["avm"] = avragemoves.ToString();
            botData["mins"] = minscore.ToString();
            botData["maxs"] = maxscore.ToString();
            botData["avs"] = avragescore.ToString();

            json.Add("bd", botData);
            var savePath = Application.dataPath + "/BlockBlast/Resources/prosseced/";
            SaveAndReadFromFile.instance.WritingToFile(level.ToString(), json.ToString(), savePath);
        }
        #region sorting

        /// <summary>
        /// Inspector toggles: Update clears each one before it runs its job, so ticking a box runs
        /// that job once.
        /// </summary>
        public bool moveLevels;
        public bool sortLevels;
        public bool sortSavedLevels;
        public bool randomMissles;
        public void Update()
        {
            if(moveLevels)
            {
                moveLevels = false;
                CopyWonLevels();
            }
            if (sortLevels)
            {
                sortLevels = false;
                SortLevels();
            }
            if(sortSavedLevels)
            {
                sortSavedLevels = false;
                SortSavedLevels();
            }
            if (randomMissles)
            {
                randomMissles = false;
                RandomMissles();
            }
        }

        /// <summary>
        /// Walks a 9 by 9 board. Each Normal object has a 1 in 4 chance to become Horizontal or
        /// Vertical with equal odds, so about 12.5% of normal objects turn into each kind.
        /// </summary>
        public void RandomMissles()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    var tile = Board.instance.BoardTiles[i][j];
                    if (tile.GetMainObject() != null)
                        if (tile.GetMainObject().MainType == PlayObject.PlayObjectType.Normal)
                            if(UnityEngine.Random.Range(0,4) == 0)
                            {
                                if(UnityEngine.Random.Range(0, 2) == 0)
                                    tile.GetMainObject().ChangeType(PlayObject.PlayObjectType.Horizontal, new CounterByReferance(), 0f, PlayObject.PlayObjectColor.Non);
                                else
                                    tile.GetMainObject().ChangeType(PlayObject.PlayObjectType.Vertical, new CounterByReferance(), 0f, PlayObject.PlayObjectColor.Non);
                            }
                }
            }
        }

        /// <summary>
        /// Scans level numbers 0 to 1999 in the prosseced folder and copies those whose bot minimum
        /// moves is strictly between 12 and 45 (13 to 44) into botcompleted, keeping their numbers.
        /// </summary>
        public void CopyWonLevels()
        {
            for (int i = 0; i < 2000; i++)
            {
                var level =  i;
                var path = Application.dataPath + "/BlockBlast/Resources/prosseced/";
                var rawJsonText = SaveAndReadFromFile.ReadFile(level, path);
                if (rawJsonText == "null")//no level
                    continue;
                var jsonNode = JSON.Parse(rawJsonText).AsObject;
                var minMoves = int.Parse(jsonNode["bd"]["minm"]);
                var inRange = minMoves < 45 && minMoves > 12;

                if (inRange)
                {
                    var savePath = Application.dataPath + "/BlockBlast/Resources/botcompleted/";
                    SaveAndReadFromFile.instance.WritingToFile(level.ToString(), jsonNode.ToString(), savePath);
                }
            }
        }

        /// <summary>
        /// Renumbers the botcompleted levels into sorted with no gaps, starting at 1 and keeping
        /// ascending order: files 3, 7 and 10 become 1, 2 and 3.
        /// </summary>
        public void SortLevels()
        {
            int currentLevelSate = 1;
            for (int i = 0; i < 2000; i++)
            {
                var level = i;
                var path = Application.dataPath + "/BlockBlast/Resources/botcompleted/";
                var rawJsonText = SaveAndReadFromFile.ReadFile(level, path);
                if (rawJsonText == "null")//no level
                    continue;
                var jsonNode = JSON.Parse(rawJsonText).AsObject;

                // save as
                var savePath = Application.dataPath + "/BlockBlast/Resources/botcompleted/sorted/";
                SaveAndReadFromFile.instance.WritingToFile(currentLevelSate.ToString(), jsonNode.ToString(), savePath);
                currentLevelSate++;
            }
        }

        /// <summary>
        /// Loads levels 0 to 499 from each of the folders aaa1 to aaa5, then writes them in random
        /// order into sort, numbered from 31 upward. Each picked entry is removed from the list, so
        /// the order is a shuffle with no repeats.
        /// </summary>
        public void SortSavedLevels()
        {
            var levels = new List<JSONClass>();
            for (int j = 1; j <= 5; j++)
            {
                for (int i = 0; i < 500; i++)
                {
                    var level = i;
                    var path = Application.dataPath + "/BlockBlast/Resources/readyforreview/aaa" + j+"/";
                    var rawJsonText = SaveAndReadFromFile.ReadFile(level, path);
                    if (rawJsonText == "null")//no level
                        continue;
                    var jsonNode = JSON.Parse(rawJsonText).AsObject;
                    levels.Add(jsonNode);
                }
            }
            int currentLevelSate = 31;
            while(levels.Count > 0)
            {
                var random = Random.Range(0, levels.Count);
                var json = levels[random];
                levels.RemoveAt(random);
                var savePath = Application.dataPath + "/BlockBlast/Resources/readyforreview/sort/";
                SaveAndReadFromFile.instance.WritingToFile(currentLevelSate.ToString(), json.ToString(), savePath);
                currentLevelSate++;
            }
        }

        #endregion
    }
}
