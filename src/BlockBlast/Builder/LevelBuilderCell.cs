/*
 * Holds one editable cell of the level editor grid: its grid position and numeric main and sub
 * types, with its images redrawn from them whenever either type changes. Clicking it adds it to
 * LevelBuilderInput's shared selection, and the handler's type setters then apply to that
 * selection.
 */
using BlockBlast.Builder;
using BlockBlast.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlast.Builder
{
    public class LevelBuilderCell : MonoBehaviour
    {
        public GameObject SelectedIndicator;

        public Image main;
        public Image front;

        public int IndexX;
        public int IndexY;
        
        public int MainType;// start with 1 - alwayes normal || 0 - empty
        public int SubType;// start with 1 (changes depending on main type) || 0 - empty

        private void Start()
        {
            SetGraphics();
        }

        /// <summary>
        /// Without Shift, the shared selection is cleared first; a cell that is already selected
        /// stays selected rather than toggling. Setting Clicked makes LevelBuilderInput skip its
        /// next Update, so the click is not also handled as a box selection.
        /// </summary>
        public void OnClick()
        {
            if (!LevelBuilderInput.instance.ShiftPressed)
            {
                foreach (var cell in LevelBuilderInput.instance.SelectedCells)
                {
                    cell.SelectedIndicator.SetActive(false);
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

        public void SetIndexes(int x,int y)
        {
            IndexX = x;
            IndexY = y;
        }

        public void SetMainType(int type)
        {
            MainType = type;
            // Re-applied so that an empty cell drops its sub type.
            SetSubType(SubType);
        }

        /// <summary>
        /// A sub type is kept only on a non-empty cell; on MainType 0 it is forced to 0, which also
        /// hides the front image.
        /// </summary>
        public void SetSubType(int type)
        {
            if(MainType == 0)
            {
                // nop the type need to eqauls 0
                SubType = 0;
            }
            else
                SubType = type;
            SetGraphics();
        }
        #region UI
        /// <summary>
        /// Resets the color to white each time so an earlier tint does not carry over. Types 0 and
        /// 1 share the empty sprite and differ only in tint, types 7 to 13 each get their own
        /// sprite, and any other value keeps white with the previous sprite.
        /// </summary>
        public void SetGraphics()
        {
            front.gameObject.SetActive(SubType != 0);
            main.color = Color.white;
            if (MainType == 0)
            {
                main.color = new Color(.5f, .5f, .5f, .2f);
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if(MainType == 1)
            {
                main.color = new Color(.8f, .8f, .8f, 1f);
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if (MainType == 7)
            {
                main.sprite = ReferanceHandler.instance.Box;
            }
            if (MainType == 8)
            {
                main.sprite = ReferanceHandler.instance.IceBlock;
            }
            if (MainType == 9)
            {
                main.sprite = ReferanceHandler.instance.JellyFrame;
            }
            if (MainType == 10)
            {
                main.sprite = ReferanceHandler.instance.Ice;
            }
            if (MainType == 11)
            {
                main.sprite = ReferanceHandler.instance.Lock;
            }
            if (MainType == 12)
            {
                main.sprite = ReferanceHandler.instance.Cloud;
            }
            if (MainType == 13)
            {
                main.sprite = ReferanceHandler.instance.MissionKey[0];
            }
        }
        #endregion
    }
}
