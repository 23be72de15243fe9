using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;


namespace BubbleShooter
{
    /// <summary>
    /// One editor cell. Neighbors can hold nulls for skipped grid positions.
    /// </summary>
    public class LevelBuilderGridCell : MonoBehaviour
    {
        public GameObject SelectedIndicator;
        public Image main;
        public Image front;
        public int IndexX;
        public int IndexY;

        /// <summary>
        /// SetGraphics also has sprites for types 8 and 9.
        /// </summary>
        public int MainType; // 0: empty, 1-to-6: balls, 7: block
        public int SubType;  // 0: none, 1: quest, 2:cream

        public List<LevelBuilderGridCell> Neighbors = new List<LevelBuilderGridCell>();

        public void SetIndexes(int x, int y)
        {
            IndexX = x;
            IndexY = y;
        }

        public void SetMainType(int type)
        {
            MainType = type;

            // Restrict before drawing, so the overlay shown matches the stored SubType.
            RestrictSubType();
            SetGraphics();
        }

        public void SetSubType(int type)
        {
            SubType = type;

            RestrictSubType();
            SetGraphics();
        }

        /// <summary>
        /// Empty cells and types above 6 lose their overlay.
        /// </summary>
        void RestrictSubType() // some balls can not be quest or cream
        {
            if (MainType == 0 || MainType > 6)
            {
                SubType = 0;
            }
        }

        void SetGraphics()
        {
            front.gameObject.SetActive(SubType != 0);

            if (SubType == 1)
                front.sprite = ReferanceHandler.instance.BallQuestion;

            if (SubType == 2)
                front.sprite = ReferanceHandler.instance.BallCream;

            // Reset to white every time, since only the empty type tints gray.
            main.color = Color.white;

            if (MainType == 0)
            {
                main.color = Color.gray;
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if (MainType <= 6 && MainType > 0)
                main.sprite = ReferanceHandler.instance.Balls[MainType - 1];

            if (MainType == 7)
                main.sprite = ReferanceHandler.instance.BallBlock;

            if (MainType == 8)
                main.sprite = ReferanceHandler.instance.BallIce;

            if (MainType == 9)
                main.sprite = ReferanceHandler.instance.BallSpike;
        }

        /// <summary>
        /// Even rows sit half a cell right, so their neighbors in the rows above and below are
        /// columns x and x+1; odd rows use x-1 and x. minX is the lowest allowed column: it is 1 on
        /// even rows because odd rows have no column-0 cell.
        /// </summary>
        public void SetNeighbors(int x, int y)
        {
            int rowShift = y % 2 == 0 ? 0 : -1;  //rowShift --> column shift for the kind of row we are on
            int minX = y % 2 == 0 ? 1 : 0;

            if (x > 0)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x - 1][y]);

            // On odd rows, the left neighbor of column 1 is the null slot at column 0.
            if(x < LevelBuilderGrid.instance.AllCellsDic.Count -1)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x + 1][y]);

            if(x + rowShift >= minX && x + rowShift < LevelBuilderGrid.instance.AllCellsDic.Count && y + 1 <  LevelBuilderGrid.instance.AllCellsDic[x].Count)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x + rowShift][y + 1]);

            if(x + rowShift + 1 >= minX && x + rowShift +1 < LevelBuilderGrid.instance.AllCellsDic.Count && y + 1 < LevelBuilderGrid.instance.AllCellsDic[x].Count)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x + rowShift + 1][y + 1]);

            if(x + rowShift >= minX && x + rowShift < LevelBuilderGrid.instance.AllCellsDic.Count && y - 1 >= 0)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x + rowShift][y - 1]);

            if(x + rowShift + 1 >= minX && x + rowShift + 1 < LevelBuilderGrid.instance.AllCellsDic.Count && y - 1 >= 0)    
                Neighbors.Add(LevelBuilderGrid.instance.AllCellsDic[x + rowShift + 1][y - 1]);
        }
    }
}
