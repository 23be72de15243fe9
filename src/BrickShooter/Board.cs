/*
 * Builds and scrolls the block grid, a 7-by-25 store of blocks seen through a 9-row window.
 * CreateGrid parses the level JSON, sizes cells from the screen spots, spawns one scaled block per
 * non-empty cell with random lives and sets each block up once all of them exist. It then starts
 * MoveUpC, which raises the grid into view and chains into MoveOneDown. Each finished move raises
 * OnBoardChange and sets Finish. Update hides blocks near the top and bottom edges every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace BrickShooter
{
	public class Board : MonoBehaviour
	{
		public event System.Action OnBoardChange;

		public const float width = 7;
        public const float highet = 25;

        public const float boardWidth = 7;
        public const float boardHighet = 9;

        public const int visibleRows = 6;

		[HideInInspector]
		public static Board instance;
		public static GridData CurrentGridData;
		public float CellSize;

		/// <summary>
		/// Indexed [x][y]; empty cells hold null, and a block keeps its slot after its lives run
		/// out, so the queries also skip lives &lt;= 0.
		/// </summary>
		private List<List<Block>> Blocks = new List<List<Block>>();

		public Transform GridParent;

		public GameObject[] BlocksPrefabs;

		public RectTransform Canvas;
		public RectTransform TopSpot, BottomSpot, LeftSpot, RightSpot;

		public bool Finish;

		private int HighestBlockY;

		public bool test;

		private bool up;

		void Awake()
		{
			Finish = false;
			instance = this;
		}

		public void OnChange()
		{
			if (OnBoardChange != null)
				OnBoardChange();
		}

		/// <summary>
		/// Finds the nearest live block on each side of center in the same row (within 0.2 cell
		/// vertically), defaulting to LeftSpot and RightSpot. A block replaces the current pick
		/// only when it lies strictly between center and that pick, so the closest one wins
		/// whatever the loop order.
		/// </summary>
		public Transform[] GetSidesBlocks(Transform center)
		{
			Transform[] sides = new Transform[]{LeftSpot, RightSpot};
			Vector3 centerPos = center.position;
			for(int i = 0; i < Blocks.Count; i++)
			{
				for(int j = 0; j < Blocks[i].Count; j++)
				{
					if(Blocks[i][j] == null)
						continue;
					if (Blocks[i][j].lives <= 0)
						continue;
					if (Blocks[i][j].transform == center)
						continue;
					Vector3 blockPos =Blocks[i][j].transform.position;
					if (Mathf.Abs(blockPos.y - center.position.y) > CellSize * 0.2f)
						continue;
					Vector3 leftPos = sides[0].position;
					Vector3 rightPos = sides[1].position;
					if(blockPos.x > centerPos.x && blockPos.x < rightPos.x)
						sides[1] = Blocks[i][j].transform;
					if(blockPos.x < centerPos.x && blockPos.x > leftPos.x)
						sides[0] = Blocks[i][j].transform;
				}
			}
			return sides;
		}

		public List<Block> GetAreaBlocks(Vector2 topRight, Vector2 bottomLeft)
		{
			List<Block> blocks = new List<Block>();
			for(int i = 0; i < Blocks.Count; i++)
			{
				for(int j = 0; j < Blocks[i].Count; j++)
				{
					if(Blocks[i][j] == null)
						continue;
					if (Blocks[i][j].lives <= 0)
						continue;
					Vector3 pos = Blocks[i][j].transform.position;
					if(pos.x > bottomLeft.x && pos.x < topRight.x &&
						pos.y > bottomLeft.y && pos.y < topRight.y)
					{
						// Blocks above TopSpot are left out even when they fall inside the
						// rectangle.
						if(pos.y < TopSpot.position.y)
							blocks.Add(Blocks[i][j]);
					}
				}
			}
			return blocks;
		}

		public static void ParseGridData(JSONClass json)
		{
            CurrentGridData = new GridData();
			CurrentGridData.ParseJson(json["board"].AsObject);
		}

		private void SetBounds()
		{
			float width = RightSpot.position.x - LeftSpot.position.x;
			float highet = TopSpot.position.y - BottomSpot.position.y;
			// Cells are square and sized to fit both ways; for spots 7 apart across and 10 apart
			// vertically, min(1, 1.11) gives a CellSize of 1.
			CellSize = Mathf.Min((width / boardWidth), (highet / boardHighet));
			float globalScale = 1 / Canvas.transform.localScale.x;
			float distance = 3;
			TopSpot.transform.position = new Vector3(0, CellSize * boardHighet * 0.5f, Canvas.transform.position.z);
			BottomSpot.transform.position = new Vector3(0, -CellSize * boardHighet * 0.5f, Canvas.transform.position.z);
			RightSpot.transform.position = new Vector3(CellSize * boardWidth * 0.5f, 0, Canvas.transform.position.z);
			LeftSpot.transform.position = new Vector3(-CellSize * boardWidth * 0.5f, 0, Canvas.transform.position.z);

			
			// Each spot gets a wall collider 3 units thick, offset outward by half its thickness
			// so its inner face sits on the spot; sizes are multiplied by the inverse of the
			// canvas x scale.
			BoxCollider2D collider = TopSpot.gameObject.AddComponent<BoxCollider2D>();
			collider.size = new Vector2(globalScale * CellSize * boardWidth * 3, globalScale * distance);
			collider.offset = new Vector2(0, globalScale * distance * 0.5f);

			collider = BottomSpot.gameObject.AddComponent<BoxCollider2D>();
			collider.size = new Vector2(globalScale * CellSize * boardWidth * 3, globalScale * distance);
			collider.offset = new Vector2(0, -globalScale * distance * 0.5f);

			collider = RightSpot.gameObject.AddComponent<BoxCollider2D>();
			collider.size = new Vector2(globalScale * distance, globalScale * CellSize * boardHighet);
			collider.offset = new Vector2(globalScale * distance * 0.5f, 0);
			// Index 1 skips the spot's own RectTransform and sizes its first child to the wall
			// height plus 10.
			RightSpot.GetComponentsInChildren<RectTransform>()[1].sizeDelta = new Vector2(1000, collider.size.y + 10);

			collider = LeftSpot.gameObject.AddComponent<BoxCollider2D>();
			collider.size = new Vector2(globalScale * distance, globalScale * CellSize * boardHighet);
			collider.offset = new Vector2(-globalScale * distance * 0.5f, 0);
			LeftSpot.GetComponentsInChildren<RectTransform>()[1].sizeDelta = new Vector2(1000, collider.size.y + 10);

		}

		public void CreateGrid(JSONClass json)
		{
			ParseGridData(json);

			SetBounds();
			GridParent.transform.position = GetBottom();
			int collect = 0;
            int totalLives = 0;
			for (int x = 0; x < width; x++)
			{
				Blocks.Add(new List<Block>());
				for (int y = 0; y < highet; y++)
				{
					GridCell cell = CurrentGridData.GetCell(x, y);
					Blocks[x].Add(null);
					if (cell.type == Block.BlockType.Non)
						continue;
					HighestBlockY = y > HighestBlockY ? y : HighestBlockY;
					// The prefab index is the type value minus one, so BlocksPrefabs must be
					// ordered by type, starting after Non.
					Block block = Instantiate(BlocksPrefabs[(int)(cell.type - 1)]).GetComponent<Block>();
					block.transform.SetParent(GridParent);
					block.transform.localPosition = GetXYPosition(x, y);
					block.transform.localScale = new Vector3(CellSize / block.GetComponent<SpriteRenderer>().bounds.size.x, CellSize / block.GetComponent<SpriteRenderer>().bounds.size.y, 0);
					block.gameObject.SetActive(true);
					Blocks[x][y] = block;
					if (cell.type == Block.BlockType.BlockCollect)
						collect++;
					// Lives are (y + 3) adjusted by a roll: 0–4 keeps it, 5–6 adds -0.5 of it, 7–9
					// adds 0.5 of it, truncated, and a 9 on a stopper or projectile block doubles
					// it. Example: y = 4 gives 7, 4 or 10. Higher rows are tougher.
					int rand = Random.Range(0, 10);
					float multiply = 0;
					if (rand >= 5)
						multiply = -0.5f;
					if (rand >= 7)
						multiply = 0.5f;
					if (rand >= 9 && (cell.type == Block.BlockType.BlockStop || cell.type == Block.BlockType.BlockProjectile))
						multiply = 1;
					block.lives = y + 3 + (int)((y + 3) * multiply);
					// Each block adds its lives plus 10 to the total; maxScore is 90 percent of
					// that sum.
					totalLives += (block.lives + 10);
				}
			}
			GameHandler.instance.collectBlocks = collect;
			GameHandler.instance.maxScore = (int)(totalLives * 0.9f);

			// This second pass runs after every cell is filled, so setup code that finds
			// neighbours through GetBlock sees the whole grid.
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < highet; y++)
				{
					if (Blocks[x][y] != null)
						Blocks[x][y].SetUp(x, y);
				}
			}

			StartCoroutine(MoveUpC());
			Update();
		}

		public Block GetBlock(int x, int y)
		{
			// Bounds are checked against the float constants, so any x outside 0..6 or y outside
			// 0..24 gives null.
			if (x >= width || x < 0)
				return null;
			if (y >= highet || y < 0)
				return null;
			if (Blocks[x][y] != null)
				return Blocks[x][y];
			return null;
		}

		private Vector3 GetXYPosition(int x, int y)
		{
			// Centres the columns on x = 0: column 0 sits at -3 cells and column 6 at +3; row y
			// sits (y + 0.5) cells above GridParent.
			return new Vector3(CellSize * 0.5f + x * CellSize + -CellSize * width / 2, CellSize * 0.5f + y * CellSize, 0);
		}

		void Update()
		{
			for (int x = 0; x < Blocks.Count; x++)
			{
				for (int y = 0; y < Blocks[x].Count; y++)
				{
					if (Blocks[x][y] == null)
						continue;
					if (Blocks[x][y].lives <= 0)
						continue;
					// A live block is shown only while its centre is at least 0.4 cell inside both
					// the top and bottom spots.
					bool top = Blocks[x][y].transform.position.y > instance.TopSpot.position.y - CellSize * 0.4f;
					bool bottom = Blocks[x][y].transform.position.y < instance.BottomSpot.position.y + CellSize * 0.4f;
					Blocks[x][y].gameObject.SetActive(!top && !bottom);
				}
			}
		}

		public void MoveOneDown()
		{
			StartCoroutine(MoveOneDownC());
		}

		private void OnGridMoveFinish()
		{
			// OnBoardChange fires only once the grid has reached its final position, so collider
			// rebuilds see the settled layout.
			OnChange();
			Finish = true;
		}

		IEnumerator MoveUpC()
		{
			// Starts the grid low enough to put the highest occupied row in the top visible row;
			// for a HighestBlockY of 20, the grid starts 12 cells below GetBottom.
			float rowsDown = HighestBlockY - boardHighet + 1;
			Vector3 start = GetBottom() - new Vector3(0, CellSize * rowsDown, 0);
			GridParent.transform.position = start;
			// The rise uses only the lowest live block and brings it 3 cells above the bottom; bot
			// mode snaps there, while normal play waits 1 second and then animates over 3.
			Vector3 end = start + new Vector3(0, GetMoveDistance(true), 0);
			if (Bot.IsActive())
				GridParent.transform.position = end;
			else
			{
				yield return new WaitForSeconds(1);
				float startTime = Time.time;
				float normalize = 0;
				float duration = 3;
				while (normalize < 1)
				{
					normalize = (Time.time - startTime) / duration;
					normalize = normalize > 1 ? 1 : normalize;
					GridParent.transform.position = Vector3.Lerp(start, end, normalize);
					yield return null;
				}
			}
			MoveOneDown();
		}

		IEnumerator MoveOneDownC()
		{
			float startTime = Time.time;
			float normalize = 0;
			float duration = 0.5f;
			Vector3 start = GridParent.transform.position;
			Vector3 end = start + new Vector3(0, GetMoveDistance(false), 0);
			if (Bot.IsActive())
				GridParent.transform.position = end;
			else
			{
				// Outside bot mode, a move that would go upward is not applied and the step ends
				// at once; bot mode snaps to end in either direction.
				if (end.y > start.y)
				{
					OnGridMoveFinish();
					yield break;
				}

				while (normalize < 1)
				{
					normalize = (Time.time - startTime) / duration;
					normalize = normalize > 1 ? 1 : normalize;
					GridParent.transform.position = Vector3.Lerp(start, end, normalize);
					yield return null;
				}
			}
			OnGridMoveFinish();
		}

		private void ShowHideBlocks()
		{
			for (int x = 0; x < Blocks.Count; x++)
			{
				for (int y = 0; y < Blocks[x].Count; y++)
				{
					if (Blocks[x][y] == null)
						continue;
					if (Blocks[x][y].lives <= 0)
						continue;
					Vector3 pos = Blocks[x][y].transform.position;
					bool active = pos.y < TopSpot.position.y - CellSize * 0.9f && pos.y > BottomSpot.position.y + CellSize * 0.9f;
					Blocks[x][y].gameObject.SetActive(active);
				}
			}
		}

		/// <summary>
		/// Returns the vertical shift, negative for downward. minDist brings the lowest live block
		/// to 3 cells above the bottom, and maxDist brings the highest block, counted even with no
		/// lives, to 8 cells above; without ignoreTop the larger of the two wins. Example: a lowest
		/// live block at +5 and a highest block at +12 give -2 and -4, so the grid moves down 2
		/// cells.
		/// </summary>
		private float GetMoveDistance(bool ignoreTop)
		{
			float minHighetY = 100000;
			float maxHighetY = -100000;
			for (int x = 0; x < Blocks.Count; x++)
			{
				for (int y = 0; y < Blocks[x].Count; y++)
				{
					if (Blocks[x][y] == null)
						continue;
					Vector3 pos = Blocks[x][y].transform.position;
					maxHighetY = pos.y > maxHighetY ? pos.y : maxHighetY;
					if (Blocks[x][y].lives <= 0)
						continue;
					minHighetY = pos.y < minHighetY ? pos.y : minHighetY;
				}
			}
			float minYtarget = GetBottom().y + 3 * CellSize;
			float maxYtarget = GetBottom().y + 8 * CellSize;
			float minDist = minYtarget - minHighetY;
			float maxDist = maxYtarget - maxHighetY;
			if (ignoreTop)
				return minDist;

			return Mathf.Max(minDist, maxDist);
		}

		public Vector3 GetBottom()
		{
			return new Vector3(0, -CellSize * boardHighet * 0.5f, 0);
		}
	}
}
