/*
 * Holds one editor grid cell's indexes and its main and sub type codes, and redraws its two images
 * from the sprites on ReferanceHandler whenever a type changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrickBreaker
{
    public class LevelBuilderBrickCell : MonoBehaviour
    {
        public GameObject SelectedIndicator;
        public Image main;
        public Image front;
        public int IndexX, IndexY;
        public int MainType, SubType;
        public void SetIndexes(int x, int y)
        {
            IndexX = x;
            IndexY = y;

        }

        public void SetMainType(int type)
        {
            MainType = type;
            SetGraphics();
        }

        public void SetSubType(int type)
        {
            // An empty cell (MainType 0) can't carry a sub type, so any requested one is dropped.
            if (MainType == 0)
            {			
		SubType = 0;
            }
	    else 
	    {
		SubType = type;
	    }
            SetGraphics();
        }

        /// <summary>
        /// The front image shows only for a non-zero SubType, with sprites for 1 and 2. MainType 0
        /// draws the grey empty sprite, 1 to 6 pick Balls[MainType - 1] (3 gives Balls[2]), 7, 8
        /// and 9 pick the block, ice and spike sprites, and any other code keeps the previous
        /// sprite on a white tint.
        /// </summary>
        void SetGraphics()
        {
            front.gameObject.SetActive(SubType != 0);
            if (SubType == 1)
            {
                front.sprite = ReferanceHandler.instance.BallQuestion;
            }
            if (SubType == 2)
            {
                front.sprite = ReferanceHandler.instance.BallCream;
            }
            main.color = Color.white;
            if (MainType == 0)
            {
                main.color = Color.gray;
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if (MainType <= 6 && MainType > 0)
            {
                main.sprite = ReferanceHandler.instance.Balls[MainType - 1];
            }
            if (MainType == 7)
            {
                main.sprite = ReferanceHandler.instance.BallBlock;
            }
            if (MainType == 8)
            {
                main.sprite = ReferanceHandler.instance.BallIce;
            }
            if (MainType == 9)
            {
                main.sprite = ReferanceHandler.instance.BallSpike;
            }
        }
    }
}
