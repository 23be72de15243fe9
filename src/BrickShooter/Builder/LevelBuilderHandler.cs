/*
 * Builds the 7 by 25 editor grid and converts between that grid, the rules input fields and the
 * level JSON files in the project's data folder. Saving writes a "board" object with X, Y and M
 * for each non-empty cell, plus a "rules" object holding the score and moves text. Loading clears
 * every cell before refilling it from the board. Playing passes the parsed file to the game and
 * switches scene without touching the grid. It also fills a range of levels with random layouts
 * and move counts, and applies toolbar type choices to the selected cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace BrickShooter.Builder
{
    public class LevelBuilderHandler : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by each Awake. The bot, the cells and the input code reach the grid through
        /// it.
        /// </summary>
        public static LevelBuilderHandler instance;
        public RectTransform CellsParent;
        public GameObject prefab;
        public List<LevelBuilderCell> AllCells = new List<LevelBuilderCell>();
        /// <summary>
        /// Indexed [x][y]. AllCells holds the same cells flattened in x-major order, so the flat
        /// index is x * 25 + y.
        /// </summary>
        public List<List<LevelBuilderCell>> AllCellsXY = new List<List<LevelBuilderCell>>();

        public InputField MovesInputField;
        public InputField ScoreInputField;
        public InputField UserInputField;
        public InputField LevelInputField;
        public InputField WebLevelInputField;

        /// <summary>
        /// When set, LoadLevel replaces the moves and score fields with values from the file's "bd"
        /// section.
        /// </summary>
        public bool BCS;

        private float CellSize;
        private Vector3 WorldSize;

        /// <summary>
        /// Level range used by CreateRawLevels.
        /// </summary>
        public int RawStart;
        public int RawCount;

        public int BotLevelStart;
        public int BotLevelCount;

        /// <summary>
        /// The grid is built in Awake, before the instantiated cells run their own Start.
        /// </summary>
        void Awake()
        {
            instance = this;

            Create();
        }

        public void Create()
        {

            int sizeX = 7;
            int sizeY = 25;

            WorldSize = (Vector3)CellsParent.GetComponent<RectTransform>().sizeDelta;
            // The cell side is the smaller fit so the whole grid fits the parent. A 700 by 1000
            // parent gives min(100, 40) = 40.
            CellSize = Mathf.Min(WorldSize.x / sizeX, WorldSize.y / sizeY);

            // Resizing the prefab before cloning gives every instance this size.
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(CellSize, CellSize);

            CreateGrid(sizeX, sizeY);
        }

        void CreateGrid(int sizeX, int sizeY)
        {
            for (int x = 0; x < sizeX; x++)
            {
                AllCellsXY.Add(new List<LevelBuilderCell>());
                for (int y = 0; y < sizeY; y++)
                {
                    AllCells.Add(null);

                    GameObject go = Instantiate(prefab);
                    go.transform.SetParent(CellsParent, false);

                    LevelBuilderCell cell = go.GetComponent<LevelBuilderCell>();
                    cell.SetIndexes(x, y);

                    AllCells[AllCells.Count - 1] = cell;

                    //  start key is bottom left
                    go.transform.localPosition = GetBrickFirstPosition(x, y);
                    go.SetActive(true);
                    AllCellsXY[x].Add(cell);
                }
            }
        }

        /// <summary>
        /// Centers each cell relative to the parent's center, with cell (0,0) at the bottom left.
        /// With CellSize 40 and width 700, x = 0 gives 0 - 350 + 20 = -330.
        /// </summary>
        Vector3 GetBrickFirstPosition(float x, float y)
        {
            float _x = CellSize * (x) - WorldSize.x * 0.5f + CellSize * 0.5f;
            float _y = CellSize * (y) - WorldSize.y * 0.5f + CellSize * 0.5f;

            return new Vector3(_x, _y, 0);
        }

        public static JSONClass ConvertObjectivesToJson()
        {
            return new JSONClass();
        }

        /// <summary>
        /// Keys are the cells' flat indexes, so they have gaps wherever a cell is empty. The
        /// subtype is not written.
        /// </summary>
        public static JSONClass ConvertBoardToTileDataJson()
        {
            JSONClass json = new JSONClass();
            for (int i = 0; i < instance.AllCells.Count; i++)
            {
                if (instance.AllCells[i].MainType == Block.BlockType.Non)
                {
                    continue;
                }

                JSONClass blockJson = new JSONClass();
                blockJson["X"] = instance.AllCells[i].IndexX.ToString();
                blockJson["Y"] = instance.AllCells[i].IndexY.ToString();
                blockJson["M"] = ((int)instance.AllCells[i].MainType).ToString();
                json.Add(i.ToString(), blockJson);
            }
            return json;
        }
        /// <summary>
        /// Every cell is reset to empty first, so cells absent from the JSON end up empty. Entries
        /// are read by position rather than by key. Each entry is matched by a linear search over
        /// all cells. SubType stays 0.
        /// </summary>
        public static void ConvertJsonToTileData(JSONClass json)
        {
            for (int i = 0; i < instance.AllCells.Count; i++)
            {
                instance.AllCells[i].MainType = Block.BlockType.Non;
                instance.AllCells[i].SubType = 0;
                instance.AllCells[i].SetGraphics();
            }

            for (int i = 0; i < json.Count; i++)
            {
                int x = int.Parse(json[i]["X"]);
                int y = int.Parse(json[i]["Y"]);
                int t = int.Parse(json[i]["M"]);

                for (int j = 0; j < instance.AllCells.Count; j++)
                {
                    if (instance.AllCells[j].IndexX == x && instance.AllCells[j].IndexY == y)
                    {
                        instance.AllCells[j].MainType = (Block.BlockType)t;
                        instance.AllCells[j].SetGraphics();
                    }
                }
            }
        }

        /// <summary>
        /// Holds the score text from the previous rulesFromUi call. When the same score appears
        /// twice in a row, the level field is logged as an error.
        /// </summary>
        string lastScore;
        JSONClass rulesFromUi()
        {
            JSONClass json = new JSONClass();
            json["score"] = ScoreInputField.text;
            json["moves"] = MovesInputField.text;
            if (ScoreInputField.text == lastScore)
            {
                Debug.LogError(LevelInputField.text);
            }
            lastScore = ScoreInputField.text;
            return json;
        }

        void rulesUiFromJson(JSONClass json)
        {
            ScoreInputField.text = json["score"];
            MovesInputField.text = json["moves"];
        }

        bool HaveAnyObjective()
        {
            return false;
        }

        public void CreateRawLevels()
        {
            StartCoroutine(CreateRawLevelsC());
        }

        /// <summary>
        /// Does nothing when RawStart is 8 or less. The range includes both ends: RawStart 20 with
        /// RawCount 5 saves levels 20 to 25, six in all. Moves are 18 to 28, because the integer
        /// Range excludes its maximum. One fixed update passes between generating and saving each
        /// level.
        /// </summary>
        private IEnumerator CreateRawLevelsC()
        {
          if (RawStart <= 8) yield break;
            int i = RawStart;
            while (i <= RawStart+RawCount)
            {

                RandomLevelGenerater.instance.Random();

                LevelInputField.text = i.ToString();
                MovesInputField.text = UnityEngine.Random.Range(18,29).ToString();

                yield return new WaitForFixedUpdate();

                SaveLevel();
                i++;

            }
        }


        /// <summary>
        /// A non-numeric level field, or a level above 10000, returns without saving. The file is
        /// named by the level number.
        /// </summary>
        public void SaveLevel(int templateIndex = 0)
        {
            int lvl = 0;
            try
            {
                lvl = int.Parse(LevelInputField.text);
            }
            catch
            {
                return;
            }

            if (lvl > 10000)
            {
                return;
            }

            string path = Application.dataPath + "/BrickShooter/JsonBrickShooter/";

            JSONClass json = new JSONClass();
            json["board"] = ConvertBoardToTileDataJson();
            json["rules"] = rulesFromUi();

            SaveAndReadFromFile.instance.WritingToFile(lvl.ToString(), json.ToString(), path);

        }

        /// <summary>
        /// An empty field returns, while a non-numeric one throws from int.Parse. A read result of
        /// "null" stops the load.
        /// </summary>
        public void LoadLevel()
        {
            int lvl = 0;
            if (LevelInputField.text.Length>0)
            {
                lvl = int.Parse(LevelInputField.text);
            }
            else
                return;

            string path = Application.dataPath + "/BrickShooter/JsonBrickShooter/";
            string toLoad = SaveAndReadFromFile.ReadFile(lvl, path);
            if (toLoad == "null")
            {
                return;
            }
            JSONClass json = JSON.Parse(toLoad).AsObject;

            ConvertJsonToTileData(json["board"].AsObject);
            rulesUiFromJson(json["rules"].AsObject);

            if (BCS)
            {

                // Halving and then doubling rounds minm down to an even number: 37 becomes 18 and
                // then 36.
                MovesInputField.text =( int.Parse(json["bd"]["minm"].Value) / 2 *2).ToString();
                ScoreInputField.text = json["bd"]["mins"].Value;
            }


        }

        /// <summary>
        /// Uses the same parse and read steps as LoadLevel, then sends the JSON to the game and
        /// loads its scene.
        /// </summary>
        public void PlayLevel()
        {
            int lvl = 0;
            if (LevelInputField.text.Length > 0)
            {
                lvl = int.Parse(LevelInputField.text);
            }
            else
                return;

            string path = Application.dataPath + "/BrickShooter/JsonBrickShooter/";
            string toLoad = SaveAndReadFromFile.ReadFile(lvl, path);
            if (toLoad == "null")
            {
                return;
            }
            JSONClass json = JSON.Parse(toLoad).AsObject;

            OverRideEvents.instance.OnPressedPlayLevelButton(lvl, json);
            SceneManager.LoadScene("BrickShooterGame");
        }
        /// <summary>
        /// The button index is cast to a block type and applied to every selected cell.
        /// </summary>
        public void SetCellMainTypeOnClick(int index)
        {
            foreach (var item in LevelBuilderInput.instance.SelectedCells)
            {
                item.SetMainType((Block.BlockType)index);
            }
        }

        public void SetCellSubTypeOnClick(int index)
        {
            foreach (var item in LevelBuilderInput.instance.SelectedCells)
            {
                item.SetSubType(index);
            }
        }
    }
}
