/*
 * Keeps a 9 by 9 grid of Tile objects and the play objects parented to them. Create must run
 * first, because it makes BoardTiles and sets the colour count and KeysToCome that RandomColor and
 * Fall read later. Lookups go through GetTile, which returns null off the grid or on a cell that
 * does not exist, so Neighbours, TileAt and Fall treat holes like the edge. Fall moves objects
 * down and refills the cells open to the top, and TakeKeys removes keys that have reached the
 * lowest cell of their column.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// The 9 by 9 board: builds its tiles from the level JSON, lets objects fall and refills it.
    /// x runs left to right and y bottom to top, as in the editors.
    /// </summary>
    public class Board : MonoBehaviour
    {
        public static Board instance;

        public Tile[][] BoardTiles;
        public GameObject TilePrefab;
        public GameObject PlayObjectPrefab;
        public float CellSize = 0.6f;
        /// <summary>
        /// Keys still to drop in with the refill, one at a time.
        /// </summary>
        public int KeysToCome;
        private int colors;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Cell types: 0 no cell, 1 a piece, 7 box, 8 ice block, 9 jelly, 10 ice, 11 lock,
        /// 12 cloud, 13 mission key (a piece once the level's keys are placed); covers and jelly hold
        /// a piece. Keys the board lacks come with the refill.
        /// </summary>
        public void Create(JSONClass board, int colorsCount, int keys)
        {
            colors = colorsCount;
            KeysToCome = keys;
            BoardTiles = new Tile[9][];
            for (int x = 0; x < 9; x++)
            {
                BoardTiles[x] = new Tile[9];
                for (int y = 0; y < 9; y++)
                {
                    var tileObject = Instantiate(TilePrefab);
                    tileObject.transform.SetParent(transform, false);
                    // Centres the grid on the board: with CellSize 0.6, x = 0 sits at -2.4, x = 4
                    // at 0 and x = 8 at 2.4.
                    tileObject.transform.localPosition = new Vector3((x - 4) * CellSize, (y - 4) * CellSize, 0);
                    tileObject.SetActive(true);
                    BoardTiles[x][y] = tileObject.GetComponent<Tile>();
                    BoardTiles[x][y].X = x;
                    BoardTiles[x][y].Y = y;
                }
            }
            // Only cells listed in the JSON get a type, an object and their graphics set here.
            for (int i = 0; i < board.Count; i++)
            {
                var tile = BoardTiles[int.Parse(board[i]["X"])][int.Parse(board[i]["Y"])];
                var type = int.Parse(board[i]["M"]);
                tile.Exists = type != 0;
                tile.Jelly = type == 9;
                if (type >= 10 && type <= 12)
                    tile.Cover = (Tile.TileCover)(type - 9);
                if (type == 7)
                    NewObject(tile, PlayObject.PlayObjectType.Box, PlayObject.PlayObjectColor.Non);
                else if (type == 8)
                    NewObject(tile, PlayObject.PlayObjectType.IceBlock, PlayObject.PlayObjectColor.Non);
                else if (type == 13 && KeysToCome-- > 0)
                    NewObject(tile, PlayObject.PlayObjectType.Key, PlayObject.PlayObjectColor.Non);
                else if (tile.Exists)
                    NewObject(tile, PlayObject.PlayObjectType.Normal, RandomColor());
                tile.SetGraphics();
            }
        }

        public PlayObject.PlayObjectColor RandomColor()
        {
            // Random.Range with ints excludes its upper bound, so colors = 4 gives 1 to 4 and
            // never 0.
            return (PlayObject.PlayObjectColor)Random.Range(1, colors + 1);
        }

        public void NewObject(Tile tile, PlayObject.PlayObjectType type, PlayObject.PlayObjectColor color)
        {
            var obj = Instantiate(PlayObjectPrefab);
            obj.SetActive(true);
            tile.MainObject = obj.GetComponent<PlayObject>();
            tile.MainObject.MainType = type;
            tile.MainObject.SubType = color;
            tile.MainObject.SetGraphics();
            Place(tile.MainObject, tile);
        }

        private void Place(PlayObject obj, Tile tile)
        {
            obj.transform.SetParent(tile.transform, false);
            // The object sits at the centre of its tile, so moving it to another tile only needs a
            // new parent.
            obj.transform.localPosition = Vector3.zero;
        }

        public void RemoveObject(Tile tile)
        {
            // Expects the tile to hold an object; MainObject is cleared so Fall sees the cell as
            // empty.
            Destroy(tile.MainObject.gameObject);
            tile.MainObject = null;
        }

        public Tile GetTile(int x, int y)
        {
            // The bounds test comes first, and because || stops at the first true test, BoardTiles
            // is never read outside 0 to 8.
            if (x < 0 || y < 0 || x > 8 || y > 8 || !BoardTiles[x][y].Exists)
                return null;
            return BoardTiles[x][y];
        }

        public List<Tile> Neighbours(Tile tile)
        {
            var list = new List<Tile>();
            // Checked in the order left, right, below, above; holes and edges are left out.
            foreach (var t in new[] { GetTile(tile.X - 1, tile.Y), GetTile(tile.X + 1, tile.Y), GetTile(tile.X, tile.Y - 1), GetTile(tile.X, tile.Y + 1) })
                if (t != null)
                    list.Add(t);
            return list;
        }

        public Tile TileAt(Vector3 world)
        {
            var local = world - transform.position;
            // Rounds to the nearest cell. A local x of 1.2 with CellSize 0.6 gives 2 + 4 = column
            // 6, and points past the grid give null.
            return GetTile(Mathf.RoundToInt(local.x / CellSize) + 4, Mathf.RoundToInt(local.y / CellSize) + 4);
        }

        /// <summary>
        /// Each empty cell takes the nearest object above it that can fall, passing holes and
        /// stopping at fixed ones; cells open to the top get new pieces. Returns the longest fall
        /// in cells.
        /// </summary>
        public int Fall()
        {
            int longest = 0;
            for (int x = 0; x < 9; x++)
            {
                // Goes bottom to top, so a cell emptied by a fall is visited later in the same
                // pass and filled from further up.
                for (int y = 0; y < 9; y++)
                {
                    var tile = GetTile(x, y);
                    if (tile == null || tile.MainObject != null)
                        continue;
                    Tile from = null;
                    bool blocked = false;
                    // Skips holes and empty cells and stops at the first object. One that can fall
                    // is taken; any other object blocks the cell from being filled from above.
                    for (int up = y + 1; up < 9 && from == null && !blocked; up++)
                    {
                        var above = GetTile(x, up);
                        if (above == null || above.MainObject == null)
                            continue;
                        if (above.CanFall())
                            from = above;
                        else
                            blocked = true;
                    }
                    if (from != null)
                    {
                        tile.MainObject = from.MainObject;
                        from.MainObject = null;
                        Place(tile.MainObject, tile);
                        // The distance is the number of rows moved: an object from y = 7 landing
                        // at y = 2 counts 5.
                        longest = Mathf.Max(longest, from.Y - y);
                    }
                    else if (!blocked)
                    {
                        // A key is added only while none is on the board, so each pass can bring
                        // in at most one key.
                        if (KeysToCome > 0 && !HasKey())
                        {
                            KeysToCome--;
                            NewObject(tile, PlayObject.PlayObjectType.Key, PlayObject.PlayObjectColor.Non);
                        }
                        else
                            NewObject(tile, PlayObject.PlayObjectType.Normal, RandomColor());
                        // A new piece counts as falling from just above the grid, so filling y = 6
                        // counts 3 cells.
                        longest = Mathf.Max(longest, 9 - y);
                    }
                }
            }
            return longest;
        }

        private bool HasKey()
        {
            foreach (var column in BoardTiles)
                foreach (var tile in column)
                    if (tile.MainObject != null && tile.MainObject.MainType == PlayObject.PlayObjectType.Key)
                        return true;
            return false;
        }

        /// <summary>
        /// Takes off the keys that stand in the lowest cell of their column; returns how many.
        /// </summary>
        public int TakeKeys()
        {
            int taken = 0;
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    var tile = GetTile(x, y);
                    // Holes are skipped so the lowest existing cell of the column is the one
                    // checked.
                    if (tile == null)
                        continue;
                    if (tile.MainObject != null && tile.MainObject.MainType == PlayObject.PlayObjectType.Key)
                    {
                        RemoveObject(tile);
                        taken++;
                    }
                    // The loop stops after the first existing cell, whether it held a key or not,
                    // so a key higher up stays in place.
                    break;
                }
            }
            return taken;
        }
    }
}
