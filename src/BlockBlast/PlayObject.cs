using System.Collections;
using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// What sits in a tile: a coloured piece, a boost, a box, an ice block or a mission key.
    /// </summary>
    public class PlayObject : MonoBehaviour
    {
        public enum PlayObjectType { Normal, Horizontal, Vertical, Bomb, Box, IceBlock, Key }
        public enum PlayObjectColor { Non, Red, Green, Blue, Yellow, Purple, Orange }

        public PlayObjectType MainType;
        public PlayObjectColor SubType;
        public Sprite[] BoostSprites;// Horizontal, Vertical, Bomb

        public bool IsBoost()
        {
            return MainType == PlayObjectType.Horizontal || MainType == PlayObjectType.Vertical || MainType == PlayObjectType.Bomb;
        }

        /// <summary>
        /// Boxes and ice blocks stay where they are; everything else falls.
        /// </summary>
        public bool IsFixed()
        {
            return MainType == PlayObjectType.Box || MainType == PlayObjectType.IceBlock;
        }

        /// <summary>
        /// The counter stays raised until the change is made, delay seconds later.
        /// </summary>
        public void ChangeType(PlayObjectType type, CounterByReferance counter, float delay, PlayObjectColor color)
        {
            counter.Count++;
            StartCoroutine(ChangeTypeLater(type, counter, delay, color));
        }

        IEnumerator ChangeTypeLater(PlayObjectType type, CounterByReferance counter, float delay, PlayObjectColor color)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            MainType = type;
            SubType = color;
            SetGraphics();
            counter.Count--;
        }

        public void SetGraphics()
        {
            var sprite = GetComponent<SpriteRenderer>();
            if (MainType == PlayObjectType.Normal)
                sprite.sprite = ReferanceHandler.instance.Balls[(int)SubType - 1];
            else if (IsBoost())
                sprite.sprite = BoostSprites[(int)MainType - 1];
            else if (MainType == PlayObjectType.Box)
                sprite.sprite = ReferanceHandler.instance.Box;
            else if (MainType == PlayObjectType.IceBlock)
                sprite.sprite = ReferanceHandler.instance.IceBlock;
            else
                sprite.sprite = ReferanceHandler.instance.MissionKey[0];
        }
    }
}
