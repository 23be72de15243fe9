using System.Collections.Generic;

namespace BlockBlast.BoostHandler
{
    /// <summary>
    /// Which boost a group makes, and which tiles a boost hits when it fires.
    /// </summary>
    public static class BoostArea
    {
        /// <summary>
        /// 5 or 6 pieces make a Horizontal or Vertical missile, 7 or more a Bomb.
        /// </summary>
        public static PlayObject.PlayObjectType ForGroup(int count)
        {
            if (count >= 7)
                return PlayObject.PlayObjectType.Bomb;
            if (count >= 5)
                return UnityEngine.Random.Range(0, 2) == 0 ? PlayObject.PlayObjectType.Horizontal : PlayObject.PlayObjectType.Vertical;
            return PlayObject.PlayObjectType.Normal;
        }

        /// <summary>
        /// Horizontal: the row; Vertical: the column; Bomb: the 3 by 3 square around the tile.
        /// </summary>
        public static List<Tile> Hits(PlayObject.PlayObjectType type, Tile tile)
        {
            var hits = new List<Tile>();
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    bool hit = type == PlayObject.PlayObjectType.Horizontal ? y == tile.Y
                        : type == PlayObject.PlayObjectType.Vertical ? x == tile.X
                        : System.Math.Abs(x - tile.X) <= 1 && System.Math.Abs(y - tile.Y) <= 1;
                    var target = Board.instance.GetTile(x, y);
                    if (hit && target != null)
                        hits.Add(target);
                }
            }
            return hits;
        }
    }
}
