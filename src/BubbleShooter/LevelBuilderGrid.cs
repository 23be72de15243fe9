/*
 * Builds and manages the level-editor grid: a 10-column, 50-row staggered layout of cell objects
 * under BallsParent, kept both in a flat column-major list and in a per-column list indexed
 * [x][y]. Creation runs from Awake, sizes cells from the parent's width, and links neighbors only
 * after every cell exists. A slider scrolls the parent vertically. SearchUnconnectedBalls groups
 * the non-empty cells by adjacency so callers can check that the balls form one piece touching the
 * top row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BubbleShooter
{
    public class LevelBuilderGrid : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; cells read AllCellsDic through it when linking neighbors, and the last
        /// grid to wake replaces any earlier one.
        /// </summary>
        public static LevelBuilderGrid instance;

        /// <summary>
        /// Column-major: entry i*50+k is cell (i, k), and positions that get no cell hold null.
        /// </summary>
        public List<LevelBuilderGridCell> AllCells = new List<LevelBuilderGridCell>();
        /// <summary>
        /// Indexed [x][y]; positions that get no cell hold null here too.
        /// </summary>
        public List<List<LevelBuilderGridCell>> AllCellsDic = new List<List<LevelBuilderGridCell>>();

        public Slider GridSlider;
        public RectTransform BallsParent;

        public GameObject prefab;

        private float CellSize;
        private Vector3 WorldSize;

        private float TopMoveY;
        private float BottomMoveY;

        void Awake()
        {
            instance = this;

            Create();
        }

        public void Create()
        {
            int lenghtX = 10;
            int lenghtY = 50;

            WorldSize = BallsParent.GetComponent<RectTransform>().sizeDelta;
            // Ten cells fill the parent's width, so a width of 1000 gives CellSize 100.
            CellSize = WorldSize.x / lenghtX;

            // Slider value 0 puts the parent back at this starting height.
            TopMoveY = BallsParent.localPosition.y;
            // The scroll range spans 34 rows (50 - 16) at 0.85 * CellSize each. For example,
            // CellSize 100 puts BottomMoveY 2890 below TopMoveY.
            BottomMoveY = BallsParent.localPosition.y - (CellSize * 0.85f) * (lenghtY - 16);

            GridSlider.onValueChanged.AddListener(OnSliderMovment);

            // The prefab is resized before cloning so every instance starts at the cell size.
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(CellSize, CellSize);
            CreateGrid(lenghtX, lenghtY);
        }

        void CreateGrid(int sizeX, int sizeY)
        {
            for (int i = 0; i < sizeX; i++)
            {
                AllCellsDic.Add(new List<LevelBuilderGridCell>());

                for (int k = 0; k < sizeY; k++)
                {
                    // A null placeholder is appended for every position, so list indexes stay
                    // aligned with (i, k) even where no cell is made.
                    AllCells.Add(null);
                    AllCellsDic[i].Add(null);

                    // Row 0 is left empty, and odd rows have no column 0 because, unlike even
                    // rows, they are not shifted half a cell right.
                    if ((k % 2 == 1 && i == 0) || k == 0) // except edges
                        continue;

                    GameObject newBall = Instantiate(prefab);
                    newBall.transform.SetParent(BallsParent, false);

                    LevelBuilderGridCell cell = newBall.GetComponent<LevelBuilderGridCell>();

                    cell.SetIndexes(i, k);

                    AllCells[AllCells.Count - 1] = cell;
                    AllCellsDic[i][k] = cell;

                    newBall.transform.localPosition = GetBallFirstPosition(i, k);

                    newBall.SetActive(true);
                }
            }

            // Neighbor links need a second pass because SetNeighbors reads cells in later columns
            // and rows, which don't exist yet during the first loop.
            foreach (LevelBuilderGridCell item in AllCells)
            {
                if (item != null)
                    item.SetNeighbors(item.IndexX, item.IndexY);
            }
        }

        /// <summary>
        /// Returns null outside the 10 by 50 range and also for positions with no cell, such as
        /// anything in row 0.
        /// </summary>
        public LevelBuilderGridCell GetCell(int x, int y)
        {
            if (x < 0 || y < 0)
                return null;

            if (x >= AllCellsDic.Count)
                return null;

            if (y >= AllCellsDic[x].Count)
                return null;

            return AllCellsDic[x][y];
        }

        Vector3 GetBallFirstPosition(float x, float y)
        {
            // Even rows shift half a cell right and the grid is centered on the parent: with
            // CellSize 100 and width 1000, cell (0, 2) lands at x -450 and cell (1, 1) at x -400.
            float posX = (y % 2 == 0 ? CellSize * 0.5f : 0) + CellSize * x - WorldSize.x * 0.5f;
            // Rows sit 0.85 cells apart going downward, so row 3 is at y -255 for CellSize 100.
            float posY = -1 * (CellSize * 0.85f) * y;

            return new Vector3(posX, posY, 0);
        }

        void OnSliderMovment(float amount)
        {
            // Flags the mouse input so the drag box started by this slider press is discarded.
            LevelBuilderMouseInput.Clicked = true;

            float moveY = TopMoveY - BottomMoveY;

            // moveY is positive, so amount 1 raises the parent by the whole range: with CellSize
            // 100 it ends 2890 above TopMoveY, bringing the lower rows into view.
            BallsParent.localPosition = new Vector3(0, TopMoveY + moveY * amount, 0);
        }

        /// <summary>
        /// Returns the number of separate ball groups, or 0 when no ball sits in row 1, the highest
        /// row with cells; editor code treats 1 as a valid layout. Cells of MainType 0 are ignored,
        /// and an empty grid returns 0.
        /// </summary>
        public int SearchUnconnectedBalls()
        {
            List<List<LevelBuilderGridCell>> groups = new List<List<LevelBuilderGridCell>>();
            bool topRowHasBalls = false;

            for (int i = 0; i < AllCells.Count; i++)
            {
                if (AllCells[i] == null) continue;

                if (AllCells[i].MainType == 0) continue;

                if (AllCells[i].IndexY == 1)
                    topRowHasBalls = true;

                AddToGroups(AllCells[i], groups);
            }

            CombineGroups(groups);

            return topRowHasBalls ? groups.Count : 0;
        }

        /// <summary>
        /// Puts the ball in the first group holding one of its neighbors, or in a new group. A ball
        /// touching two groups joins only the first: balls at (0,2) and (0,4) form two groups, and
        /// (1,3) neighbors both but joins only the (0,2) group, so CombineGroups must run
        /// afterward.
        /// </summary>
        void AddToGroups(LevelBuilderGridCell ball, List<List<LevelBuilderGridCell>> groups)
        {
            List<LevelBuilderGridCell> groupToAdd = null;

            for (int i = 0; i < groups.Count; i++)
            {
                for (int k = 0; k < groups[i].Count; k++)
                {
                    // Groups are never empty, so this check runs for each group before the ball
                    // could be added twice.
                    if (groups[i].Contains(ball))
                        return;

                    if (ball.Neighbors.Contains(groups[i][k]))
                    {
                        groupToAdd = groups[i];
                        break;
                    }
                }

                if (groupToAdd != null)
                    break;
            }

            if (groupToAdd != null)
            {
                groupToAdd.Add(ball);
            }
            else
            {
                List<LevelBuilderGridCell> newGroup = new List<LevelBuilderGridCell>();
                newGroup.Add(ball);
                groups.Add(newGroup);
            }

        }

        /// <summary>
        /// Merges two groups once any of their cells are equal or adjacent, then restarts the whole
        /// scan by recursion because removing group j shifts the indexes. It ends when no pair of
        /// groups touches.
        /// </summary>
        void CombineGroups(List<List<LevelBuilderGridCell>> groups)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                for (int k = 0; k < groups[i].Count; k++)
                {
                    LevelBuilderGridCell first = groups[i][k];

                    for (int j = 0; j < groups.Count; j++)
                    {
                        if (i == j)
                            continue;

                        for (int u = 0; u < groups[j].Count; u++)
                        {
                            LevelBuilderGridCell second = groups[j][u];

                            if (first.Neighbors.Contains(second) || first == second)
                            {
                                for (int q = 0; q < groups[j].Count; q++)
                                {
                                    if (!groups[i].Contains(groups[j][q]))
                                        groups[i].Add(groups[j][q]);
                                }

                                groups.RemoveAt(j);
                                CombineGroups(groups);
                                return;
                            }
                        }
                    }
                }
            }
        }

    }
}
