/*
 * Fills the editor panel with a grid of cells matching the brick wall's column and row counts and
 * keeps them all in AllCells for the selection code to scan.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrickBreaker
{
    public class LevelBuilderGridBrick : MonoBehaviour
    {
        public static LevelBuilderGridBrick instance;
        public RectTransform BallsParent;
        public GameObject prefab;
        float CellWidth;
        Vector3 WorldSize;

        public List<LevelBuilderBrickCell> AllCells = new List<LevelBuilderBrickCell>();

        private void Awake()
        {
            instance = this;
            Create();
        }
        public void Create()
        {
            int XCount = BricksHandler.XCount;
            int YCount = BricksHandler.YCount;
            WorldSize = BallsParent.GetComponent<RectTransform>().sizeDelta;
            CellWidth = WorldSize.x / XCount;
            // Cells share the brick wall's 2:1 shape: a 550-wide panel gives cells of 50 by 25.
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(CellWidth, CellWidth / 2);
            CreateGrid(XCount, YCount);
        }

        void CreateGrid(int sizeX, int sizeY)
        {
            // Cells go in column by column, so cell (i, j) sits at AllCells index i * YCount + j;
            // with 15 rows, cell (2, 3) is at index 33.
            for (var i = 0; i < sizeX; i++)
            {
                for (var j = 0; j < sizeY; j++)
                {
                    AllCells.Add(null);
                    var cellObject = GameObject.Instantiate(prefab);
                    cellObject.transform.SetParent(BallsParent, false);
                    LevelBuilderBrickCell cell = cellObject.GetComponent<LevelBuilderBrickCell>();
                    cell.SetIndexes(i, j);
                    AllCells[AllCells.Count - 1] = cell;
                    cellObject.transform.localPosition = GetBrickFirstPosition(i, j);
                    cellObject.SetActive(true);
                }
            }
        }

        Vector3 GetBrickFirstPosition(float x, float y)
        {
            // Column 0 starts at the panel's left half-width, and each row steps down half a cell
            // width, which is the cell height.
            float xpos = CellWidth * x - WorldSize.x * 0.5f;
            float ypos = -(CellWidth * 0.5f * y);
            return new Vector3(xpos, ypos, 0);
        }
    }
}
