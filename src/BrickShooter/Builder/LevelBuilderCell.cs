/*
 * One square of the editor grid, holding a block type and a subtype. Clicking it edits the
 * selection list shared through LevelBuilderInput: with shift held the cell is added, otherwise it
 * replaces the selection. The type and subtype decide its sprite, tint and front overlay. An empty
 * type forces the subtype to 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrickShooter.Builder
{
    public class LevelBuilderCell : MonoBehaviour
    {
        public GameObject SelectedIndicator;
        public Image main;
        public Image front;
        public int IndexX;
        public int IndexY;
        /// <summary>
        /// Non marks an empty cell; it is the one type the handler skips when saving the board.
        /// </summary>
        public Block.BlockType MainType = Block.BlockType.Non;
        public int SubType = 0;
        public Sprite EditorEmpty;


        /// <summary>
        /// Draws the cell from its serialized values once it starts.
        /// </summary>
        void Start()
        {
            SetGraphics();
        }


        /// <summary>
        /// Clicked is raised only when the cell is newly added. Only then does the input handler's
        /// next Update cancel the drag box. A cell that is already selected stays selected.
        /// </summary>
        public void OnClick()
        {
            if (!LevelBuilderInput.instance.ShiftPressed)
            {
                foreach (LevelBuilderCell item in LevelBuilderInput.instance.SelectedCells)
                {
                    item.SelectedIndicator.SetActive(false);
                }
                LevelBuilderInput.instance.SelectedCells.Clear();
            }
            if (!LevelBuilderInput.instance.SelectedCells.Contains(this))
            {
                LevelBuilderInput.instance.SelectedCells.Add(this);
                SelectedIndicator.SetActive(true);
                LevelBuilderInput.Clicked = true;
            }
        }

        public void SetIndexes(int x, int y)
        {
            IndexX = x;
            IndexY = y;
        }

        public void SetMainType(Block.BlockType type)
        {
            MainType = type;

            // Re-applied so that an empty cell drops its subtype.
            SetSubType(SubType);
        }

        public void SetSubType(int type)
        {
            // An empty cell cannot keep a subtype. SetMainType(Non) on a cell with SubType 3
            // passes 3 here, stores 0 and hides the front image.
            if (MainType == Block.BlockType.Non)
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
        /// The tint is reset to white first, so a cell filled after being empty loses the
        /// translucent gray. The front overlay is shown only for a nonzero subtype.
        /// </summary>
        public void SetGraphics()
        {
            front.gameObject.SetActive(SubType != 0);

            main.color = Color.white;
            if (MainType == Block.BlockType.Non)
            {
                main.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
                main.sprite = EditorEmpty;
            }
            else
            {
                main.sprite = BrickShooterAssets.instance.GetSprite(MainType);
            }
        }


    }
}
