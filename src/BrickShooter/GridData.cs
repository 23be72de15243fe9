/*
 * Holds the level layout as a 7-by-25 grid of cells read from JSON, where each entry gives a
 * column, a row and a block type number; Board reads it through GetCell.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace BrickShooter
{
	public class GridData
	{
		public int rows;
		public int score;
		public int moves;
		private List<List<GridCell>> GridCells;

		public void ParseJson(JSONClass json)
		{
			GridCells = new List<List<GridCell>>();
			for (int x = 0; x < Board.width; x++)
			{
				GridCells.Add(new List<GridCell>());
				for (int y = 0; y < Board.highet; y++)
				{
					GridCells[x].Add(new GridCell(x, y, Block.BlockType.Non));
				}
			}
			// Every cell starts as Non, so only listed cells get a block; a cell listed twice
			// keeps the last type.
			for (int i = 0; i < json.Count; i++)
			{
                int x = int.Parse(json[i]["X"]);
                int y = int.Parse(json[i]["Y"]);
                int m = int.Parse(json[i]["M"]);
                GridCells[x][y].x = x;
                GridCells[x][y].y = y;
                GridCells[x][y].type = (Block.BlockType)m;
            }
		}

		public GridCell GetCell(int x, int y)
		{
			if (GridCells.Count > x && GridCells[x].Count > y)
				return GridCells[x][y];
			// A request past the stored lists gets a new cell that is not stored, with type 0 or 1
			// at random.
			return new GridCell(x, y, (Block.BlockType)(UnityEngine.Random.Range(0, 2) == 0 ? 0 : 1));
		}
	}

	public class GridCell
	{
		public int x, y;
		public Block.BlockType type;

		public GridCell(int x, int y, Block.BlockType type)
		{
			this.x = x;
			this.y = y;
			this.type = type;
		}
	}
}
