/*
 * Builds a 9×9 grid of LevelBuilderCell copies inside CellsParent at Awake. It saves that grid to
 * per-level JSON files, together with the objective list and the score, colors and moves fields,
 * and reads it back. Save, load and play each pick a folder under Application.dataPath from the
 * CreateRaw and BCS flags; BCS wins because it is checked last. The board JSON holds only X, Y and
 * main type for each cell, so sub types are not stored. Edits apply to the cells LevelBuilderInput
 * has selected, and objectives pass through LevelBuilderObjectives, whose fields are synced before
 * each save.
 */
using System.Collections;
using System.Collections.Generic;
using BlockBlast;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MatchThree.Builder
{
    public class LevelBuilderHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; every static converter below reaches the grid through it, so they need
        /// this component to be awake first.
        /// </summary>
        public static LevelBuilderHandler instance;
        public RectTransform CellsParent;
        public GameObject prefab;

        public List<LevelBuilderCell> AllCells = new List<LevelBuilderCell>();

        public InputField MovesInputField, ColorsInputField;
        public InputField ScoreInputField;
        public InputField UserInputField;
        public InputField LevelInputField;
        public InputField WebLevelInputField;

        /// <summary>
        /// When on, loading reads the sorted folder but saving and playing use its saved subfolder.
        /// Loading also overwrites moves and score from the file's bd data.
        /// </summary>
        public bool BCS;
        public bool CreateRaw;
        public int RawStart, RawCount;
        public int BotLevelStart;
        public int BotLevelCount;
        private float CellSize;
        private Vector3 WorldSize;
        private void Awake()
        {
            instance = this;
            Create();
        }
        public void Create()
        {
            // The grid size is fixed, and cell size comes from the parent's width alone, so cells
            // are square. For example, a width of 900 gives a CellSize of 100.
            int x = 9, y = 9;
            WorldSize = CellsParent.GetComponent<RectTransform>().sizeDelta;
            CellSize = WorldSize.x / x;

            // The prefab is resized before any copy is made, so each copy takes this size.
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(CellSize, CellSize);

            CreateGrid(x, y);
        }
        private void CreateGrid(int sizeX, int sizeY)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    // Cells are added x-major, so the cell at (x, y) sits at index x*9 + y. For
                    // example, (2, 3) is at index 21.
                    AllCells.Add(null);
                    GameObject cellObject = Instantiate(prefab);
                    cellObject.transform.SetParent(CellsParent, false);
                    LevelBuilderCell cell = cellObject.GetComponent<LevelBuilderCell>();
                    cell.SetIndexes(x, y);
                    AllCells[AllCells.Count - 1] = cell;
                    cellObject.transform.localPosition = GetBrickFirstPosition(x, y);
                    cellObject.SetActive(true);
                }
            }
        }
        private Vector3 GetBrickFirstPosition(float x, float y)
        {
            // Centers the grid on the parent. With a size of 900 and a CellSize of 100, x = 0
            // gives 0 - 450 + 50 = -400, and x = 8 gives 800 - 450 + 50 = 400.
            float xPos = CellSize * x - WorldSize.x * 0.5f + CellSize * 0.5f;
            float yPos = CellSize * y - WorldSize.y * 0.5f + CellSize * 0.5f;

            return new Vector3(xPos, yPos, 0);
        }

        /// <summary>
        /// Each objective is keyed by its list position ("0", "1", …). Enums are stored as integer
        /// strings and flags as "1" or "0".
        /// </summary>
        public static JSONClass ConvertObjectivesToJson()
        {
            JSONClass res = new JSONClass();
            List<ObjectiveData> objectives = LevelBuilderObjectives.instance.ObjectivesDataList;
            for (int i = 0; i < objectives.Count; i++)
            {
                JSONClass obj = new JSONClass();

                obj["IsOn"] = objectives[i].IsOn ? "1" : "0";
                obj["ObjectiveType"] = ((int)objectives[i].ObjectiveType).ToString();
                obj["mainType"] = ((int)objectives[i].mainType).ToString();
                obj["subType"] = ((int)objectives[i].subType).ToString();
                obj["TotalCount"] = objectives[i].TotalCount.ToString();
                obj["TotalTypes"] = objectives[i].TotalTypes.ToString();

                res.Add(i.ToString(), obj);
            }
            return res;
        }
        public static List<ObjectiveData> ConvertJsonToObjectives(JSONClass json)
        {
            // Parsing goes through GameHandler, so the builder and the game read objectives the
            // same way.
            return GameHandler.GetObjectivesDataFromLevelJson(json);
        }
        public static JSONClass ConvertBoardToTileDataJson()
        {
            JSONClass res = new JSONClass();
            for (int i = 0; i < instance.AllCells.Count; i++)
            {
                JSONClass dataobj = new JSONClass();
                dataobj["X"] = instance.AllCells[i].IndexX.ToString();
                dataobj["Y"] = instance.AllCells[i].IndexY.ToString();
                dataobj["M"] = instance.AllCells[i].MainType.ToString();
                res.Add(i.ToString(), dataobj);
            }
            return res;
        }
        /// <summary>
        /// Each entry is matched to a cell by a linear search on X and Y. An entry whose
        /// coordinates match no cell is ignored. MainType is set directly rather than through
        /// SetMainType, so the cell's SubType is left as it was.
        /// </summary>
        public static void ConvertJsonToTileData(JSONClass json)
        {
            for (int i = 0; i < json.Count; i++)
            {
                int x = int.Parse(json[i]["X"]);
                int y = int.Parse(json[i]["Y"]);
                int m = int.Parse(json[i]["M"]);

                for (int j = 0; j < instance.AllCells.Count; j++)
                {
                    if (instance.AllCells[j].IndexX == x && instance.AllCells[j].IndexY == y)
                    {
                        instance.AllCells[j].MainType = m;
                        instance.AllCells[j].SetGraphics();
                    }
                }
            }
        }

        /// <summary>
        /// Holds the score text from the previous rulesFromUi call. When two calls in a row get the
        /// same score, the level field's text is logged as an error.
        /// </summary>
        string lastScore;
        private JSONClass rulesFromUi()
        {
            JSONClass res = new JSONClass();
            // Rule values are copied as raw text from the fields.
            res["score"] = ScoreInputField.text;
            res["colors"] = ColorsInputField.text;
            res["moves"] = MovesInputField.text;

            if (ScoreInputField.text == lastScore)
                Debug.LogError(LevelInputField.text);

            lastScore = ScoreInputField.text;
            return res;
        }
        private void rulesUiFromJson(JSONClass json)
        {
            ScoreInputField.text = json["score"];
            ColorsInputField.text = json["colors"];
            MovesInputField.text = json["moves"];
        }

        private bool HaveAnyObjective()
        {
            for (int j = 0; j < LevelBuilderObjectives.instance.ObjectivesDataList.Count; j++)
            {
                if (LevelBuilderObjectives.instance.ObjectivesDataList[j].IsOn)
                    return true;
            }
            return false;
        }


        public void CreateRawLevels()
        {
            StartCoroutine(CreateRawLevelsC());
        }

        IEnumerator CreateRawLevelsC()
        {
            // Loads each level from 1 to 203, waits one frame, and saves it back. This rewrites tm
            // to 0. When a file is missing, LoadLevel returns early, but the save still writes the
            // current board under that number.
            for (int i = 1; i <= 203; i++)
            {
                LevelInputField.text = i.ToString();
                LoadLevel();
                yield return null;
                SaveLevel();
            }
        }

        public void SaveLevel(int templateIndex = 0)
        {
            LevelBuilderObjectives.instance.SyncFromUi();
            // Keeps asking RandomLevelGenerater for objectives and re-syncing until at least one
            // is on, so a level is never saved with none active.
            while (!HaveAnyObjective())
            {
                RandomLevelGenerater.instance.SetRandomObjectives();
                LevelBuilderObjectives.instance.SyncFromUi();
            }

            int level = 0;
            try
            {
                level = int.Parse(LevelInputField.text);
            }
            catch
            {
                // Non-numeric level text ends the save without writing anything. Levels above
                // 10000 are not saved either.
                return;
            }
            if (level > 10000)
                return;

            string path = Application.dataPath + "/JsonBlockBlast/";
            if (CreateRaw)
                path = Application.dataPath + "/BlockBlast/Resources/raw/";
            if (BCS)
                path = Application.dataPath + "/BlockBlast/Resources/botcompleted/sorted/saved/";

            // File layout: tm is the template index, then board, objs and rules. The file is named
            // after the level number.
            JSONClass data = new JSONClass();
            data["tm"] = templateIndex.ToString();
            data["board"] = ConvertBoardToTileDataJson();
            data["objs"] = ConvertObjectivesToJson();
            data["rules"] = rulesFromUi();

            SaveAndReadFromFile.instance.WritingToFile(level.ToString(), data.ToString(), path);
        }
        public void LoadLevel()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
                level = int.Parse(LevelInputField.text);
            else
                return;

            string path = Application.dataPath + "/JsonBlockBlast/";
            if (CreateRaw)
                path = Application.dataPath + "/BlockBlast/Resources/raw/";
            if (BCS)
                path = Application.dataPath + "/BlockBlast/Resources/botcompleted/sorted/";

            string str = SaveAndReadFromFile.ReadFile(level, path);
            // The literal string "null" from ReadFile means there is nothing to load.
            if (str == "null")
                return;
            JSONClass data = JSON.Parse(str).AsObject;

            // The board is applied first, then the rules fields, then the objective list is
            // replaced as a whole and pushed to the UI.
            ConvertJsonToTileData(data["board"].AsObject);
            rulesUiFromJson(data["rules"].AsObject);

            LevelBuilderObjectives.instance.ObjectivesDataList = ConvertJsonToObjectives(data["objs"].AsObject);
            LevelBuilderObjectives.instance.SyncUiFromList();

            if (level > 10000)
            {
                LevelBuilderObjectives.instance.CollectColorTypesCount.text = "0";
                LevelBuilderObjectives.instance.CollectColorTypesInput.text = "0";
            }
            if (BCS)
            {
                // Integer division then doubling rounds down to an even number: a minm of 13 gives
                // 6, then 12; 14 stays 14.
                MovesInputField.text = ((int.Parse(data["bd"]["minm"].Value) / 2) * 2).ToString(); // make it even
                ScoreInputField.text = data["bd"]["mins"].Value;
            }
        }

        public void PlayLevel()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
                level = int.Parse(LevelInputField.text);
            else
                return;

            string path = Application.dataPath + "/JsonBlockBlast/";
            if (CreateRaw)
                path = Application.dataPath + "/BlockBlast/Resources/raw/";
            if (BCS)
                path = Application.dataPath + "/BlockBlast/Resources/botcompleted/sorted/saved/";

            string str = SaveAndReadFromFile.ReadFile(level, path);
            
            if (str == "null")
                return;
            JSONClass data = JSON.Parse(str).AsObject;
            // The parsed level is handed to the game through the static GameHandler.LevelJson
            // before the scene is loaded by name.
            GameHandler.LevelJson = data;

            SceneManager.LoadScene("BlockBlastGame");
        }


        public void StartBotPlay()
        {
            // Sets the bot tester's level range to start at BotLevelStart, with MaxLevel at
            // BotLevelStart + BotLevelCount, then starts it.
            BotTester.instance.Activate = true;
            BotTester.instance.CurrentLevel = BotLevelStart;
            BotTester.instance.MaxLevel = BotLevelStart + BotLevelCount;
            BotTester.instance.PlayLevelRaw();
        }


        /// <summary>
        /// Through SetMainType, choosing type 0 also clears each selected cell's sub type.
        /// </summary>
        public void SetCellMainTypeOnClick(int index)
        {
            foreach (LevelBuilderCell cell in LevelBuilderInput.instance.SelectedCells)
                cell.SetMainType(index);
        }
        public void SetCellSubTypeOnClick(int index)
        {
            foreach (LevelBuilderCell cell in LevelBuilderInput.instance.SelectedCells)
                cell.SetSubType(index);
        }
    }
}
