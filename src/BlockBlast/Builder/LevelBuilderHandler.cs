/*
 * Builds the level editor's grid of LevelBuilderCell objects and moves levels between that grid,
 * the objectives editor and JSON files. Saving gathers the cells' main types, the
 * LevelBuilderObjectives list and the rule input fields into one JSON object keyed tm, board, objs
 * and rules, written under the level number. Loading reverses each part and pushes it back into
 * the UI. The class can also start a test play in the match-three scene or hand a range of levels
 * to BotTester.
 */
using BlockBlast.BoostHandler;
using BlockBlast.UI;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BlockBlast.Builder
{
    public class LevelBuilderHandler : MonoBehaviour
    {
        public static LevelBuilderHandler instance;
        #region orgenisation

        /// <summary>
        /// Filled by CreateGrid column by column, so the cell at (x, y) has index x * sizeY + y,
        /// which is also its key in the board JSON.
        /// </summary>
        public List<LevelBuilderCell> AllCells = new List<LevelBuilderCell>();
        public int sizeX = 9;
        public int sizeY = 9;
        public RectTransform CellsParent;
        public GameObject prefab;
        public InputField MovesInputField;
        public InputField ColorsInputField;
        public InputField ScoreInputField;
        public InputField UserInputField;
        public InputField LevelInputField;
        public InputField WebLevelInputField;

        public bool BCS;// copy bot if out of bounds
        public bool CreateRaw;
        public int RawStart;
        public int RawCount;

        /// <summary>
        /// Range handed to BotTester by StartBotPlay; the count makes the end exclusive.
        /// </summary>
        public int BotLevelStart;
        public int BotLevelCount;

        private void Awake()
        {
            instance = this;
            Create();
        }

        private float CellSize;
        private Vector3 WorldSize;
        /// <summary>
        /// Cells are square and sized from the parent's width: a 900-wide parent with sizeX 9 gives
        /// 100-unit cells. The prefab is resized before any copies are made, so every instance gets
        /// that size.
        /// </summary>
        public void Create()
        {
            WorldSize = CellsParent.GetComponent<RectTransform>().sizeDelta;
            CellSize = WorldSize.x / sizeX;
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(CellSize, CellSize);
            CreateGrid(sizeX, sizeY);
        }

        private void CreateGrid(int sizeX, int sizeY)
        {
            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeY; j++)
                {
                    AllCells.Add(null);
                    var cellObject = Instantiate(prefab);
                    cellObject.transform.SetParent(CellsParent, false);
                    var cell = cellObject.GetComponent<LevelBuilderCell>();
                    cell.SetIndexes(i, j);
                    AllCells[AllCells.Count - 1] = cell;
                    cellObject.transform.localPosition = GetBrickFirstPosition(i, j);
                    cellObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Centers the grid on the parent's pivot: with width 900 and cell size 100, column 0 sits
        /// at -450 + 50 = -400 and column 8 at 400.
        /// </summary>
        private Vector3 GetBrickFirstPosition(float x, float y)
        {
            float xLoc = (CellSize * x - (WorldSize.x * .5f)) + CellSize * .5f;
            float yLoc = (CellSize * y - (WorldSize.y * .5f)) + CellSize * .5f;
            return new Vector3(xLoc, yLoc);
        }
        #endregion


        #region read & write
        /// <summary>
        /// Each objective becomes an entry keyed by its list index, and every value is stored as a
        /// string, including IsOn as "1" or "0".
        /// </summary>
        public static JSONClass ConvertObjectivesToJson()
        {
            var json = new JSONClass();
            var dataList = LevelBuilderObjectives.instance.ObjectivesDataList;
            for (int i = 0; i < dataList.Count; i++)
            {
                var single = new JSONClass();
                single["IsOn"] = dataList[i].IsOn ? "1" : "0";
                single["ObjectiveType"] = ((int)dataList[i].ObjectiveType).ToString();
                single["mainType"] = ((int)dataList[i].mainType).ToString();
                single["subType"] = ((int)dataList[i].subType).ToString();
                single["TotalCount"] = dataList[i].TotalCount.ToString();
                single["TotalTypes"] = dataList[i].TotalTypes.ToString();
                json.Add(i.ToString(), single);
            }
            return json;
        }

        /// <summary>
        /// Parsing goes through GameHandler.GetObjectivesDataFromLevelJson rather than a separate
        /// editor reader.
        /// </summary>
        public static List<ObjectiveData> ConvertJsonToObjectives(JSONClass json)
        {
            return GameHandler.GetObjectivesDataFromLevelJson(json);
        }

        /// <summary>
        /// Only X, Y and MainType are written for each cell; SubType is not part of the saved
        /// board.
        /// </summary>
        public static JSONClass ConvertBoardToTileDataJson()
        {
            var json = new JSONClass();
            for (int i = 0; i < instance.AllCells.Count; i++)
            {
                var tile = new JSONClass();
                tile["X"] = instance.AllCells[i].IndexX.ToString();
                tile["Y"] = instance.AllCells[i].IndexY.ToString();
                tile["M"] = instance.AllCells[i].MainType.ToString();
                json.Add(i.ToString(), tile);
            }
            return json;
        }

        /// <summary>
        /// Applies each saved X, Y and M entry to the grid by matching coordinates, then refreshes
        /// the cell graphics.
        /// </summary>
        public static void ConvertJsonToTileData(JSONClass json)
        {
            for (int i = 0; i < json.Count; i++)
            {

                var X = int.Parse(json[i]["X"]);
                var Y = int.Parse(json[i]["Y"]);
                var M = int.Parse(json[i]["M"]);
                for (int j = 0; j < instance.AllCells.Count; j++)
                {
                    if (instance.AllCells[j].IndexX == X && instance.AllCells[j].IndexY == Y)// found him
                    {
                        instance.AllCells[j].MainType = M;
                        instance.AllCells[j].SetGraphics();
                    }
                }
            }
        }

        /// <summary>
        /// Rule fields are copied as raw text, so non-numeric input is saved unchanged. If the
        /// score equals the one from the previous call, the level field's text is logged as an
        /// error.
        /// </summary>
        private JSONClass rulesFromUi()
        {
            var json = new JSONClass();
            json["score"] = ScoreInputField.text;
            json["colors"] = ColorsInputField.text;
            json["moves"] = MovesInputField.text;
            if (ScoreInputField.text == lastScore)
            {
                Debug.LogError(LevelInputField.text);
            }

            lastScore = ScoreInputField.text;
            return json;
        }

        private string lastScore;

        private void rulesUiFromJson(JSONClass json)
        {
            ScoreInputField.text = json["score"];
            ColorsInputField.text = json["colors"];
            MovesInputField.text = json["moves"];
        }

        private bool HaveAnyObjective()
        {
            for (int i = 0; i < LevelBuilderObjectives.instance.ObjectivesDataList.Count; i++)
                if (LevelBuilderObjectives.instance.ObjectivesDataList[i].IsOn)
                    return true;
            return false;
        }

        public void CreateRawLevels()
        {
            // read and convert
            StartCoroutine(CreateRawLevelsC());
        }

        /// <summary>
        /// Batch job over levels 1 to 203: each level is loaded, given one frame, then saved back
        /// with template 0. Every file is rewritten through SaveLevel, which also makes sure it has
        /// an objective.
        /// </summary>
        IEnumerator CreateRawLevelsC()
        {
            for (int i = 1; i <= 203; i++)
            {
                LevelInputField.text = i.ToString();
                LoadLevel();
                yield return null;
                SaveLevel(0);
            }
        }

        public void SaveLevel(int templateIndex = 0)
        {
            // Pulls the objective UI into the data list before it is checked and serialized.
            LevelBuilderObjectives.instance.SyncFromUi();

            #region temp junk
            // If no objective is switched on, random objectives are generated and synced again
            // until one is, so a saved level always has an active objective.
            while (!HaveAnyObjective())
            {
                RandomLevelGenerater.instance.SetRandomObjectives();
                LevelBuilderObjectives.instance.SyncFromUi();
            }
            #endregion

            int level = 0;
            try
            {
                // A level field that is not an integer ends the save without writing anything.
                level = int.Parse(LevelInputField.text);
            }
            catch
            {
                return;
            }
            var path = Application.dataPath + "/JsonMatchThreeA/";

            var json = new JSONClass();
            json["tm"] = templateIndex.ToString();
            json["board"] = ConvertBoardToTileDataJson();
            json["objs"] = ConvertObjectivesToJson();
            json["rules"] = rulesFromUi();
            SaveAndReadFromFile.instance.WritingToFile(level.ToString(), json.ToString(), path);
        }

        /// <summary>
        /// An empty level field does nothing, and the text "null" from ReadFile is taken as no
        /// level.
        /// </summary>
        public void LoadLevel()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
            {
                level = int.Parse(LevelInputField.text);
            }
            else
                return;
            var path = Application.dataPath + "/JsonMatchThreeA/";
            var jsonText = SaveAndReadFromFile.ReadFile(level, path);
            if (jsonText == "null")//no level
                return;
            var json = JSON.Parse(jsonText).AsObject;

            ConvertJsonToTileData(json["board"].AsObject);
            rulesUiFromJson(json["rules"].AsObject);
            LevelBuilderObjectives.instance.ObjectivesDataList = ConvertJsonToObjectives(json["objs"].AsObject);
            LevelBuilderObjectives.instance.SyncUiFromList();
            // With BCS on, the bot results under "bd" replace the rules. Moves become the bot's
            // minimum rounded down to an even number (27 / 2 * 2 gives 26 by integer division),
            // and the score becomes the bot's minimum score.
            if (BCS)
            {
                MovesInputField.text = (int.Parse(json["bd"]["minm"].Value) / 2 * 2).ToString();
                ScoreInputField.text = json["bd"]["mins"].Value;
            }

        }

        /// <summary>
        /// Passes the JSON to GameHandler through its static LevelJson and loads the match-three
        /// scene; unlike BotTester.PlayLevelRaw, it does not set LevelNumber.
        /// </summary>
        public void PlayLevel()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
            {
                level = int.Parse(LevelInputField.text);
            }
            else
                return;
            var path = Application.dataPath + "/JsonMatchThreeA/";
            var jsonText = SaveAndReadFromFile.ReadFile(level, path);
            if (jsonText == "null")//no level
                return;
            var json = JSON.Parse(jsonText).AsObject;
            GameHandler.LevelJson = json;
            SceneManager.LoadScene("MatchThreeGame");
        }

        /// <summary>
        /// Needs a BotTester instance to exist already. A start of 10 and a count of 5 makes the
        /// bot play levels 10 to 14.
        /// </summary>
        public void StartBotPlay()
        {
            BotTester.instance.Activate = true;
            BotTester.instance.CurrentLevel = BotLevelStart;
            BotTester.instance.MaxLevel = BotLevelStart + BotLevelCount;
            BotTester.instance.PlayLevelRaw();
        }

        #endregion

        /// <summary>
        /// Applies the given main type to every cell in the shared selection.
        /// </summary>
        public void SetCellMainTypeOnClick(int index)
        {
            foreach (var cell in LevelBuilderInput.instance.SelectedCells)
            {
                cell.SetMainType(index);
            }
        }

        public void SetCellSubTypeOnClick(int index)
        {
            foreach (var cell in LevelBuilderInput.instance.SelectedCells)
            {
                cell.SetSubType(index);
            }
        }
    }
}
