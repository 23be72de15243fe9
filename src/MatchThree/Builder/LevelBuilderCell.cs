/*
 * One editor grid cell that stores its grid indexes and a main and sub type, and draws itself from
 * them. A click edits the selection list held by LevelBuilderInput. Without Shift, the old
 * selection is cleared first. A newly added cell raises the static Clicked flag. Setting the main
 * type re-runs the sub type setter, which forces sub type 0 on an empty cell and then redraws.
 * Types 7 to 13 get their sprites from ReferanceHandler.
 */
using MatchThree.Builder;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Builder
{
    public class LevelBuilderCell : MonoBehaviour
    {
        public GameObject SelectedIndicator;
        public Image main, front;
        public int IndexX, IndexY;
        public int MainType, SubType;

        /// <summary>
        /// Drawn once at start so each new copy shows its default types before any edit.
        /// </summary>
        private void Start()
        {
            SetGraphics();
        }
        public void OnClick()
        {
            if (!LevelBuilderInput.instance.ShiftPressed)
            {
                foreach (LevelBuilderCell cell in LevelBuilderInput.instance.SelectedCells)
                    cell.SelectedIndicator.SetActive(false);
                LevelBuilderInput.instance.SelectedCells.Clear();
            }
            // With Shift held, clicking a cell that is already selected does nothing: it is not
            // removed, and Clicked stays false.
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
        public void SetMainType(int type)
        {
            MainType = type;
            // Re-applied so that an empty cell drops its sub type.
            SetSubType(SubType);
        }
        /// <summary>
        /// Sub type is kept only on a non-empty cell. For example, SetSubType(3) on a cell with
        /// MainType 0 stores 0 and hides the front image.
        /// </summary>
        public void SetSubType(int type)
        {
            if (MainType == 0)
                SubType = 0;
            else
                SubType = type;

            SetGraphics();
        }
        public void SetGraphics()
        {
            front.gameObject.SetActive(SubType != 0);
            // The color is reset to white first so that types 7 to 13 do not keep the grey tint
            // left from the type 0 or type 1 styling. Main types that match no branch below keep
            // their previous sprite and only get the white color.
            main.color = Color.white;
            if (MainType == 0)
            {
                // Type 0 is drawn as a faint, mostly transparent grey.
                main.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if (MainType == 1)
            {
                main.color = new Color(0.8f, 0.8f, 0.8f, 1f);
                main.sprite = ReferanceHandler.instance.EditorEmpty;
            }
            if (MainType == 7) // box
                main.sprite = ReferanceHandler.instance.Box;
            if (MainType == 8) // ice block
                main.sprite = ReferanceHandler.instance.IceBlock;
            if (MainType == 9) // jelly hole
                main.sprite = ReferanceHandler.instance.JellyFrame;

            if (MainType == 10) // ice
                main.sprite = ReferanceHandler.instance.Ice;

            if (MainType == 11) // lock
                main.sprite = ReferanceHandler.instance.Lock;

            if (MainType == 12) // cloud
                main.sprite = ReferanceHandler.instance.Cloud;

            if (MainType == 13) // mission key
                main.sprite = ReferanceHandler.instance.MissionKey[0];
        }
    }
}
