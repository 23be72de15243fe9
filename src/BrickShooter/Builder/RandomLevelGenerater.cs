/*
 * Builds a random layout on the level builder grid. Every cell is cleared, the cells are regrouped
 * into rows, and plain bricks are scattered row by row. A chain of placers then turns some of
 * those bricks into special kinds. Each placer after CreateRandomBlocks picks only from cells
 * whose type is still Block, so the call order decides which kind gets first pick, and a cell
 * converted by one placer is never seen by a later one. The placers share one pattern: split the
 * rows into consecutive groups, give each group a small budget, and spend it on random bricks in
 * random rows of that group.
 */
namespace BrickShooter.Builder
{
    using System.Collections.Generic;
    using UnityEngine;

    public class RandomLevelGenerater : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to whichever instance woke last.
        /// </summary>
        public static RandomLevelGenerater instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Entry point that regenerates the whole layout through the LevelBuilderHandler singleton,
        /// replacing whatever the grid held before.
        /// </summary>
        public void Random()
        {
            PlaceRandomObjects();
        }

        /// <summary>
        /// Clears every cell, regroups the cells by y, runs the placers, then redraws every cell.
        /// </summary>
        private void PlaceRandomObjects()
        {
            var columns = LevelBuilderHandler.instance.AllCellsXY;
            var rows = new List<List<LevelBuilderCell>>();

            for (var x = 0; x < columns.Count; x++)
            {
                for (var y = 0; y < columns[x].Count; y++)
                {
                    var cell = columns[x][y];

                    // Clearing first matters because CreateRandomBlocks only ever adds Block and
                    // every later placer picks from cells typed Block. Bricks left from an earlier
                    // layout would otherwise be counted and converted again.
                    cell.SetMainType(Block.BlockType.Non);
                    cell.SetGraphics();
                }
            }

            // AllCellsXY is indexed [x][y]; this builds rows indexed [y][x], so every method below
            // works on rows of equal y. Columns of unequal length are handled by adding lists on
            // demand.
            for (var x = 0; x < columns.Count; x++)
            {
                for (var y = 0; y < columns[x].Count; y++)
                {
                    if (rows.Count <= y)
                    {
                        rows.Add(new List<LevelBuilderCell>());
                    }

                    rows[y].Add(columns[x][y]);
                }
            }

            // The order is significant. Each call reads only cells still typed Block, so
            // projectile bricks claim cells before collect, gift, move, stop, small, bomb and
            // triangle bricks, which come in that order.
            CreateRandomBlocks(rows);
            CreateBallsBlocks(rows);
            CreateObjectivesBlocks(rows);
            CreateGiftBlocks(rows);
            CreateMoveBlocks(rows);
            CreateStopBlocks(rows);
            CreateSmallBlocks(rows);
            CreateBombs(rows);
            CreateTriangles(rows);

            // The placers change types without calling SetGraphics, so this pass redraws each cell
            // once with its final type.
            for (var i = 0; i < columns.Count; i++)
            {
                for (var j = 0; j < columns[i].Count; j++)
                {
                    var cell = columns[i][j];

                    cell.SetGraphics();
                }
            }
        }

        /// <summary>
        /// Works through the rows from index 0 upward and sizes each row by the bricks already
        /// placed in the two rows before it, aiming for 7 to 15 bricks across each three-row
        /// window.
        /// </summary>
        private void CreateRandomBlocks(List<List<LevelBuilderCell>> rows)
        {
            for (var r = 0; r < rows.Count; r++)
            {
                // These limits apply to the sum of this row and the two rows before it, not to
                // this row alone.
                var maxBricksInRow = 15;
                var minBricksInRow = 7;
                int bricksInRow;
                var blockCount = 0;

                // Counts bricks in rows r-2 and r-1. For r of 0 or 1 the start index is negative,
                // so the condition fails at once and blockCount stays 0.
                for (var i = r - 2; i < r && i >= 0; i++)
                {
                    for (var c = 0; c < rows[i].Count; c++)
                    {
                        var cell = rows[i][c];

                        if (cell.MainType != Block.BlockType.Non)
                        {
                            blockCount++;
                        }
                    }
                }


                // When the two earlier rows hold no bricks (always the case for rows 0 and 1), a
                // single draw from 2 to 6 is used. The int form of Random.Range excludes its max,
                // and the loop breaks at once.
                var startblockCount = blockCount == 0 ? 2 : 0;
                do
                {
                    bricksInRow = UnityEngine.Random.Range(startblockCount, 7);
                    if (blockCount == 0)
                    {
                        break;
                    }
                }
                // Otherwise draws from 0 to 6 repeat until the window total falls in 7..15. For
                // example, with 4 bricks above, only 3 to 6 are accepted, and with 1 brick above
                // only 6 is. A row never gets more than 6 bricks, so blockCount is at most 12 and
                // every value from 1 to 12 leaves at least one accepted draw.
                while (bricksInRow + blockCount > maxBricksInRow
                    || bricksInRow + blockCount < minBricksInRow);


                // A working copy of the row: each chosen cell is removed from it, so no cell is
                // picked twice.
                var cols = new List<LevelBuilderCell>();

                for (var c = 0; c < rows[r].Count; c++)
                {
                    var cell = rows[r][c];

                    cols.Add(cell);
                }

                // Ends early when the row has fewer cells than bricksInRow, so a short row simply
                // fills up.
                while (bricksInRow > 0 && cols.Count > 0)
                {
                    var col = UnityEngine.Random.Range(0, cols.Count);
                    var cell = cols[col];
                    cols.RemoveAt(col);
                    cell.SetMainType(Block.BlockType.Block);
                    bricksInRow--;
                }
            }
        }

        /// <summary>
        /// Turns plain bricks into projectile bricks, up to 3 per group of 3 rows, with a random
        /// cap of 1 or 2 per row.
        /// </summary>
        private void CreateBallsBlocks(List<List<LevelBuilderCell>> rows)
        {
            // One list per board row is kept even when it is empty, so groups are counted in board
            // rows, not in rows that contain bricks.
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var bricksBallsCountMin = 1;
            var groupCount = 3;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                var bricksBallsCount = bricksBallsCountMin * groupCount;
                // Random.Range(1, 3) yields 1 or 2. This is the most one row of the group may take
                // from the budget of 3.
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                // Copies the first start rows (fewer for the last group) so the group can be
                // consumed without touching tmpRows.
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                // Drops the same number of rows from the front, so the outer loop moves to the
                // next group and ends when every row has been used.
                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                // Picks a random unused row of the group, spends up to the cap there and returns
                // what the row could not hold. With a cap of 2, the first row takes 2 and the next
                // takes 1. If the first row held only 1 brick, 1 returns, the budget becomes 2 and
                // the next row may take 2. Budget still left when the group's rows run out is
                // dropped.
                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        cell.SetMainType(Block.BlockType.BlockProjectile);

                        ballsCount--;
                    }

                    // Whatever ballsCount the row could not place goes back into the group budget.
                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern with groups of 6 rows, converting at most one brick per group into a
        /// collect brick.
        /// </summary>
        private void CreateObjectivesBlocks(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var bricksBallsCountMin = 1;
            var groupCount = 6;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                // 1 * 6 / 6 is 1. Random.Range(1, 1) returns its min, so the cap is 1 as well. If
                // the chosen row has no bricks, the 1 returns and another row of the group is
                // tried.
                var bricksBallsCount = bricksBallsCountMin * groupCount / groupCount;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        cell.SetMainType(Block.BlockType.BlockCollect);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern with groups of 3 rows, converting at most one brick per group into a
        /// gift brick.
        /// </summary>
        private void CreateGiftBlocks(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var bricksBallsCountMin = 1;
            var groupCount = 3;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                // Budget and cap are both 1, since Random.Range(1, 1) returns 1. A group whose
                // rows all lack bricks gets no gift.
                var bricksBallsCount = bricksBallsCountMin * 1;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        cell.SetMainType(Block.BlockType.BlockGift);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Places move bricks, favouring the row of each 6-row group that has the most plain
        /// bricks. A candidate is accepted only if a side neighbour is empty.
        /// </summary>
        private void CreateMoveBlocks(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            // Drawn once per call (1 to 3) and reused for every group, so all groups share the
            // same budget size.
            var balls = UnityEngine.Random.Range(1, 4);
            var groupCount = 6;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                var bricksBalls = balls;
                // Random.Range(balls, balls) returns balls, so the first row tried may take the
                // whole budget.
                var bricksBallsLeft = UnityEngine.Random.Range(balls, bricksBalls);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                // A bubble sort by brick count, largest first. For counts [2,5,3] the first pass
                // gives [5,2,3], the second gives [5,3,2], and a third pass with no swap ends it.
                if (tmpsecRows.Count > 1)
                {
                    bool change = default(bool);

                    do
                    {
                        change = false;

                        for (var i = tmpsecRows.Count - 1; i >= 1; i--)
                        {
                            var a = tmpsecRows[i];
                            var b = tmpsecRows[i - 1];

                            if (a.Count > b.Count)
                            {
                                change = true;

                                tmpsecRows[i - 1] = a;
                                tmpsecRows[i] = b;
                            }
                        }

                    } while (change);
                }

                while (bricksBalls > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBalls, bricksBallsLeft);

                    bricksBalls -= ballsCount;

                    // Always takes the front row, which after sorting is the remaining row with
                    // the most candidates.
                    var index = 0;
                    var row = tmpsecRows[index];

                    tmpsecRows.RemoveAt(index);

                    // A row with 7 or more candidates is passed over entirely, and its full share
                    // carries on to the next row.
                    if (row.Count < 7)
                    {
                        while (row.Count > 0 && ballsCount > 0)
                        {
                            var col = UnityEngine.Random.Range(0, row.Count);
                            var cell = row[col];
                            row.RemoveAt(col);

                            // Looks in the full rows, not the candidate lists, so neighbours of
                            // any type count. A neighbour is missing at the row edge, and that
                            // side then does not count as empty.
                            var left = GetCell(rows, cell.IndexY, cell.IndexX - 1);
                            var right = GetCell(rows, cell.IndexY, cell.IndexX + 1);

                            var valid = (left != null && left.MainType == Block.BlockType.Non)
                                || (right != null && right.MainType == Block.BlockType.Non);

                            // A rejected candidate has already been removed from the list, so it
                            // costs nothing from the budget and is not tried again.
                            if (valid)
                            {
                                cell.SetMainType(Block.BlockType.MoveBlock);
                                ballsCount--;
                            }
                        }
                    }

                    // Unplaced moves, including the whole share of a skipped row, roll over to the
                    // next fullest row.
                    bricksBalls += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern with groups of 10 rows, each getting 0 or 1 stop brick.
        /// </summary>
        private void CreateStopBlocks(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var groupCount = 10;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                // Random.Range(0, 2) gives 0 or 1, drawn again for each group. When it is 0, the
                // inner loop does not run and the group gets none.
                var bricksBallsCountMin = UnityEngine.Random.Range(0, 2);
                var bricksBallsCount = bricksBallsCountMin;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        cell.SetMainType(Block.BlockType.BlockStop);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern with groups of 2 rows, each getting 0 or 1 small brick.
        /// </summary>
        private void CreateSmallBlocks(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var groupCount = 2;

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                var bricksBallsCountMin = UnityEngine.Random.Range(0, 2);
                var bricksBallsCount = bricksBallsCountMin;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        // Random.Range(0, 2) == 1 selects Block2, and 0 selects Block2Spin.
                        var type = UnityEngine.Random.Range(0, 2) == 1 ? Block.BlockType.Block2 : Block.BlockType.Block2Spin;
                        cell.SetMainType(type);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern for bombs. The group size is drawn once per call, and each group
        /// draws its own count.
        /// </summary>
        private void CreateBombs(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            // 2 or 3 rows per group for this whole call.
            var groupCount = UnityEngine.Random.Range(2, 4);

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                // 0 to 2 bombs per group. The cap equals the budget, so one row takes them all
                // unless it runs short.
                var bricksBallsCountMin = UnityEngine.Random.Range(0, 3);
                var bricksBallsCount = bricksBallsCountMin;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        var types = new Block.BlockType[]
                        {
                            Block.BlockType.Horizontal,
                            Block.BlockType.Vertical,
                            Block.BlockType.Area9,
                        };

                        // Each placed bomb independently gets one of the three kinds with equal
                        // chance.
                        var typeIndex = UnityEngine.Random.Range(0, types.Length);

                        cell.SetMainType(types[typeIndex]);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Same group pattern for triangle bricks, with a group size of 1 to 3 rows drawn once per
        /// call.
        /// </summary>
        private void CreateTriangles(List<List<LevelBuilderCell>> rows)
        {
            var tmpRows = new List<List<LevelBuilderCell>>();

            for (var r = 0; r < rows.Count; r++)
            {
                tmpRows.Add(new List<LevelBuilderCell>());

                for (var c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c].MainType == Block.BlockType.Block)
                    {
                        tmpRows[r].Add(rows[r][c]);
                    }
                }
            }

            var groupCount = UnityEngine.Random.Range(1, 4);

            var end = 0;
            var start = end + groupCount;
            while (tmpRows.Count > 0)
            {
                // 0 to 3 triangles per group, drawn again for each group. As with bombs, the first
                // row picked may take all of them.
                var bricksBallsCountMin = UnityEngine.Random.Range(0, 4);
                var bricksBallsCount = bricksBallsCountMin;
                var bricksBallsLeft = UnityEngine.Random.Range(bricksBallsCountMin, bricksBallsCount);

                var tmpsecRows = new List<List<LevelBuilderCell>>();
                for (var r = 0; r < tmpRows.Count && r < start; r++)
                {
                    tmpsecRows.Add(new List<LevelBuilderCell>());
                    for (var c = 0; c < tmpRows[r].Count; c++)
                    {
                        tmpsecRows[r].Add(tmpRows[r][c]);
                    }
                }

                for (var r = 0; r < tmpsecRows.Count; r++)
                {
                    tmpRows.RemoveAt(0);
                }

                while (bricksBallsCount > 0 && tmpsecRows.Count > 0)
                {
                    var ballsCount = Mathf.Min(bricksBallsCount, bricksBallsLeft);
                    bricksBallsCount -= ballsCount;
                    var index = UnityEngine.Random.Range(0, tmpsecRows.Count);
                    var row = tmpsecRows[index];
                    tmpsecRows.RemoveAt(index);

                    while (row.Count > 0 && ballsCount > 0)
                    {
                        var col = UnityEngine.Random.Range(0, row.Count);
                        var cell = row[col];
                        row.RemoveAt(col);

                        var types = new Block.BlockType[]
                        {
                            Block.BlockType.Triangle1,
                            Block.BlockType.Triangle2,
                            Block.BlockType.Triangle3,
                            Block.BlockType.Triangle4,
                        };
                        var typeIndex = UnityEngine.Random.Range(0, types.Length);

                        cell.SetMainType(types[typeIndex]);

                        ballsCount--;
                    }

                    bricksBallsCount += ballsCount;
                }
            }
        }

        /// <summary>
        /// Returns null when y is past the last row or x lies outside row y. CreateMoveBlocks
        /// relies on this so edge cells see a missing side instead of indexing out of range.
        /// </summary>
        private LevelBuilderCell GetCell(List<List<LevelBuilderCell>> rows, int y, int x)
        {
            if (rows.Count <= y)
            {
                return null;
            }

            if (rows[y].Count <= x)
            {
                return null;
            }

            if (x < 0 || y < 0)
            {
                return null;
            }

            return rows[y][x];
        }

    }
}
