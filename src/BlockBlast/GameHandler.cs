using System;
using System.Collections;
using System.Collections.Generic;
using BlockBlast.BoostHandler;
using SimpleJSON;
using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// Runs a level of the blast game: builds the board from LevelJson, turns taps into moves,
    /// counts objectives, moves and score, and ends the level when the objectives are done (won)
    /// or the moves run out (lost).
    /// </summary>
    public class GameHandler : MonoBehaviour
    {
        /// <summary>
        /// TakeKey is the bot's name for the key objective the editor calls BringDown.
        /// </summary>
        public enum LevelObjective { BringDown, CollectColor, CollectIce, CollectBox, CollectJelly, TakeKey = BringDown }

        public static GameHandler instance;
        public static JSONClass LevelJson;
        public static int LevelNumber;

        /// <summary>
        /// Moves left; each move takes one.
        /// </summary>
        public int MaxMoves;
        public int ScoreMade;
        public int ScorePerObject = 10;
        /// <summary>
        /// Seconds per cell that objects fall, and per cell of distance from the tap before
        /// pieces go; the bot sets both to 0.
        /// </summary>
        public float MoveDownSpeed = 0.05f;
        public float DistanceDelay = 0.03f;

        public event Action OnCanClick;
        public event Action<bool> OnGameOver;

        private bool canClick;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            var rules = LevelJson["rules"];
            MaxMoves = int.Parse(rules["moves"]);
            var colors = int.Parse(rules["colors"]);
            LevelObjectives.instance.Analize(GetObjectivesDataFromLevelJson(LevelJson["objs"].AsObject), colors);
            Board.instance.Create(LevelJson["board"].AsObject, colors, LevelObjectives.instance.KeysWanted());
            if (BotTester.instance != null)
                BotTester.instance.LevelStarted();
            UIStartObjectivesPanel.instance.SetObjectiveCount(LevelObjectives.instance.AnalizedObjectives.Count);
            UIStartObjectivesPanel.instance.Show(CanClick);
        }

        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(JSONClass objs)
        {
            var list = new List<ObjectiveData>();
            for (int i = 0; i < objs.Count; i++)
            {
                var obj = objs[i];
                list.Add(new ObjectiveData
                {
                    IsOn = obj["IsOn"].Value == "1",
                    ObjectiveType = (LevelObjective)int.Parse(obj["ObjectiveType"]),
                    mainType = (PlayObject.PlayObjectType)int.Parse(obj["mainType"]),
                    subType = (PlayObject.PlayObjectColor)int.Parse(obj["subType"]),
                    TotalCount = int.Parse(obj["TotalCount"]),
                    TotalTypes = int.Parse(obj["TotalTypes"])
                });
            }
            return list;
        }

        private void CanClick()
        {
            canClick = true;
            if (OnCanClick != null)
                OnCanClick();
        }

        private void Update()
        {
            if (!canClick || !Input.GetMouseButtonDown(0))
                return;
            var tile = Board.instance.TileAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (tile == null)
                return;
            var group = GetGroup(tile);
            if (group.Count > 1 || (group.Count == 1 && tile.MainObject.IsBoost()))
                StartCoroutine(StartLogic(group, true));
        }

        /// <summary>
        /// The tile and every tile joined to it through touching pieces of its colour, or through
        /// touching boosts when it holds a boost; the tile itself comes first.
        /// </summary>
        public List<Tile> GetGroup(Tile tile)
        {
            var group = new List<Tile>();
            if (!tile.IsPlayable())
                return group;
            var boost = tile.MainObject.IsBoost();
            group.Add(tile);
            for (int i = 0; i < group.Count; i++)
            {
                foreach (var next in Board.instance.Neighbours(group[i]))
                {
                    if (group.Contains(next) || !next.IsPlayable())
                        continue;
                    if (boost ? next.MainObject.IsBoost() : next.MainObject.MainType == PlayObject.PlayObjectType.Normal && next.MainObject.SubType == tile.MainObject.SubType)
                        group.Add(next);
                }
            }
            return group;
        }

        /// <summary>
        /// Every group of two or more touching same-colour pieces, and every group of boosts.
        /// </summary>
        public List<List<Tile>> GetAllHints()
        {
            var hints = new List<List<Tile>>();
            var seen = new HashSet<Tile>();
            foreach (var column in Board.instance.BoardTiles)
            {
                foreach (var tile in column)
                {
                    if (!tile.Exists || seen.Contains(tile))
                        continue;
                    var group = GetGroup(tile);
                    seen.UnionWith(group);
                    if (group.Count > 1 || (group.Count == 1 && tile.MainObject.IsBoost()))
                        hints.Add(group);
                }
            }
            return hints;
        }

        /// <summary>
        /// Plays one move on a group: boosts fire, or the pieces go and a large group leaves a
        /// boost where it was tapped (the first tile). Then objects fall, keys at the bottom are
        /// taken, and the level ends or waits for the next move.
        /// </summary>
        public IEnumerator StartLogic(List<Tile> tiles, bool tapped)
        {
            canClick = false;
            MaxMoves--;
            var counter = new CounterByReferance();
            var hits = new List<Tile>(tiles);
            var boost = tiles[0].MainObject.IsBoost() ? PlayObject.PlayObjectType.Normal : BoostArea.ForGroup(tiles.Count);
            if (boost != PlayObject.PlayObjectType.Normal)
            {
                hits.Remove(tiles[0]);
                tiles[0].MainObject.ChangeType(boost, counter, DistanceDelay, PlayObject.PlayObjectColor.Non);
            }
            int farthest = Blast(hits, tiles[0]);
            yield return new WaitForSeconds(DistanceDelay * farthest);
            while (counter.Count > 0)
                yield return null;
            do
                yield return new WaitForSeconds(MoveDownSpeed * Board.instance.Fall());
            while (TakeKeys());

            if (LevelObjectives.instance.AllCompleted())
                GameOver(true);
            else if (MaxMoves <= 0 || !Shuffle())
                GameOver(false);
            else
                CanClick();
        }

        /// <summary>
        /// Hits the tiles, and the tiles of every boost among them; boxes, ice blocks and clouds
        /// next to a cleared piece are hit too. Returns the farthest cleared tile's distance.
        /// </summary>
        private int Blast(List<Tile> tiles, Tile origin)
        {
            var queue = new Queue<Tile>(tiles);
            var done = new HashSet<Tile>();
            var cleared = new List<Tile>();
            while (queue.Count > 0)
            {
                var tile = queue.Dequeue();
                if (!done.Add(tile))
                    continue;
                if (tile.MainObject != null && tile.MainObject.IsBoost())
                    foreach (var hit in BoostArea.Hits(tile.MainObject.MainType, tile))
                        queue.Enqueue(hit);
                if (Hit(tile))
                    cleared.Add(tile);
            }
            int farthest = 0;
            foreach (var tile in cleared)
            {
                farthest = Mathf.Max(farthest, Mathf.Abs(tile.X - origin.X) + Mathf.Abs(tile.Y - origin.Y));
                foreach (var next in Board.instance.Neighbours(tile))
                    if (!done.Contains(next) && (next.Cover == Tile.TileCover.Cloud || (next.MainObject != null && next.MainObject.IsFixed())))
                    {
                        done.Add(next);
                        Hit(next);
                    }
            }
            return farthest;
        }

        /// <summary>
        /// A cover breaks and keeps its piece; a box, ice block or piece goes and is counted; keys
        /// stay. Returns whether a piece was cleared.
        /// </summary>
        private bool Hit(Tile tile)
        {
            var obj = tile.MainObject;
            if (tile.Cover != Tile.TileCover.Non)
            {
                tile.Cover = Tile.TileCover.Non;
                tile.SetGraphics();
                return false;
            }
            if (obj == null || obj.MainType == PlayObject.PlayObjectType.Key)
                return false;
            ScoreMade += ScorePerObject;
            Board.instance.RemoveObject(tile);
            if (obj.MainType == PlayObject.PlayObjectType.Box)
                LevelObjectives.instance.Collect(LevelObjective.CollectBox);
            else if (obj.MainType == PlayObject.PlayObjectType.IceBlock)
                LevelObjectives.instance.Collect(LevelObjective.CollectIce);
            else
            {
                if (obj.MainType == PlayObject.PlayObjectType.Normal)
                    LevelObjectives.instance.Collect(LevelObjective.CollectColor, obj.SubType);
                if (tile.Jelly)
                {
                    tile.Jelly = false;
                    tile.SetGraphics();
                    LevelObjectives.instance.Collect(LevelObjective.CollectJelly);
                }
                return true;
            }
            return false;
        }

        private bool TakeKeys()
        {
            int keys = Board.instance.TakeKeys();
            for (int i = 0; i < keys; i++)
                LevelObjectives.instance.Collect(LevelObjective.TakeKey);
            return keys > 0;
        }

        /// <summary>
        /// With no group left, the pieces get new colours; false when no try gives one.
        /// </summary>
        private bool Shuffle()
        {
            for (int i = 0; i < 100 && GetAllHints().Count == 0; i++)
                foreach (var column in Board.instance.BoardTiles)
                    foreach (var tile in column)
                        if (tile.IsPlayable() && tile.MainObject.MainType == PlayObject.PlayObjectType.Normal)
                        {
                            tile.MainObject.SubType = Board.instance.RandomColor();
                            tile.MainObject.SetGraphics();
                        }
            return GetAllHints().Count > 0;
        }

        private void GameOver(bool win)
        {
            PlayerPrefs.SetInt("lstgmwn", win ? 1 : 0);
            if (OnGameOver != null)
                OnGameOver(win);
        }
    }
}
