using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// One cell of the board: whether it exists, its jelly and cover, and the object in it.
    /// </summary>
    public class Tile : MonoBehaviour
    {
        public enum TileCover { Non, Ice, Lock, Cloud }

        public int X, Y;
        public bool Exists;
        public bool Jelly;
        public TileCover Cover;
        public PlayObject MainObject;

        public PlayObject GetMainObject()
        {
            return MainObject;
        }

        /// <summary>
        /// A mission key stands somewhere above in this column, so clearing here brings it down.
        /// </summary>
        public bool IsUnderKey()
        {
            for (int y = Y + 1; y < 9; y++)
            {
                var above = Board.instance.BoardTiles[X][y].MainObject;
                if (above != null && above.MainType == PlayObject.PlayObjectType.Key)
                    return true;
            }
            return false;
        }

        public bool IsContainJelly()
        {
            return Jelly;
        }

        public bool IsNextToBox()
        {
            return IsNextTo(PlayObject.PlayObjectType.Box);
        }

        public bool IsNextToIce()
        {
            return IsNextTo(PlayObject.PlayObjectType.IceBlock);
        }

        private bool IsNextTo(PlayObject.PlayObjectType type)
        {
            foreach (var tile in Board.instance.Neighbours(this))
                if (tile.MainObject != null && tile.MainObject.MainType == type)
                    return true;
            return false;
        }

        /// <summary>
        /// Holds a piece or boost that can be tapped: not hidden by a cloud.
        /// </summary>
        public bool IsPlayable()
        {
            return MainObject != null && Cover != TileCover.Cloud && (MainObject.MainType == PlayObject.PlayObjectType.Normal || MainObject.IsBoost());
        }

        /// <summary>
        /// Covered pieces and fixed objects hold their place.
        /// </summary>
        public bool CanFall()
        {
            return Cover == TileCover.Non && !MainObject.IsFixed();
        }

        public void SetGraphics()
        {
            var sprite = GetComponent<SpriteRenderer>();
            sprite.sprite = null;
            if (Jelly)
                sprite.sprite = ReferanceHandler.instance.JellyFrame;
            if (Cover == TileCover.Ice)
                sprite.sprite = ReferanceHandler.instance.Ice;
            if (Cover == TileCover.Lock)
                sprite.sprite = ReferanceHandler.instance.Lock;
            if (Cover == TileCover.Cloud)
                sprite.sprite = ReferanceHandler.instance.Cloud;
        }

        /// <summary>
        /// For screenshot sets laid out by hand: draws the tile and the object placed under it.
        /// </summary>
        public void SetGraphicsSS()
        {
            MainObject = GetComponentInChildren<PlayObject>(true);
            SetGraphics();
            if (MainObject != null)
                MainObject.SetGraphics();
        }
    }
}
