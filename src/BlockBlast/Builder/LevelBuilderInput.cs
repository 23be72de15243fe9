/*
 * Handles cell selection in the level editor by dragging a rectangle with the left mouse button.
 * While the mouse is dragged, the box is drawn with four line images in canvas space. Shortly
 * after release, every cell whose center lies inside the box is selected, and holding Shift adds
 * to the current selection instead of replacing it. Single clicks on cells go through SelectCell
 * or LevelBuilderCell.OnClick and set the static Clicked flag, which makes the next Update skip
 * drag handling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlast.Builder
{
    public class LevelBuilderInput : MonoBehaviour
    {
        public static LevelBuilderInput instance;
        #region selection
        public Image[] lines;
        /// <summary>
        /// Drag anchor and the latest drag point, both in world space.
        /// </summary>
        private Vector3 mouseDown;
        private Vector3 lastMousePosition;
        /// <summary>
        /// Box corners in world space, kept after release so that SetSelectedCells can test cells
        /// against them.
        /// </summary>
        private Vector3 topRight;
        private Vector3 bottomLeft;
        public RectTransform canvas;
        public List<LevelBuilderCell> SelectedCells = new List<LevelBuilderCell>();

        public bool ShiftPressed;
        /// <summary>
        /// Static so cells can raise it without a reference to this object; the next Update
        /// consumes it.
        /// </summary>
        public static bool Clicked;

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            // Skips one whole frame after a cell click and drops the box of that same press: its
            // lines and any selection it queued, so the click is not also handled as a drag.
            if (Clicked)
            {
                Clicked = false;
                countFramesDelay = 0;
                foreach (var item in lines)
                {
                    item.gameObject.SetActive(false);
                }
                return;
            }
            Vector3 mousePosition = Input.mousePosition;
            // A depth of 10 is given for the conversion, then z is dropped so that only x and y
            // count in later comparisons.
            mousePosition.z = 10f;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0f;
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                if (lastMousePosition != mousePosition)
                {
                    OnMouseMoved(mousePosition);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(mousePosition);
            }
            ShiftPressed = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
            if(countFramesDelay > 0)
            {
                countFramesDelay--;
                if(countFramesDelay == 0)
                {
                    SetSelectedCells();
                }
            }
        }

        void OnMouseDown(Vector3 mousePosition)
        {
            mouseDown = mousePosition;
            OnMouseMoved(mousePosition);
        }

        void OnMouseMoved(Vector3 mousePosition)
        {
            lastMousePosition = mousePosition;
            ShowLine();
        }

        void OnMouseUp(Vector3 mousePosition)
        {
            foreach (var item in lines)
            {
                item.gameObject.SetActive(false);
            }
            // The countdown step in this same Update drops the value to 1, and the next Update
            // reaches 0 and applies the selection.
            countFramesDelay = 2;
        }

        #region draw 
        /// <summary>
        /// Orders the two corners so that topRight holds the larger x and y and bottomLeft the
        /// smaller, whichever way the drag went. It then converts both to canvas space and centers
        /// each line on one edge of the box, with a thickness of 5.
        /// </summary>
        private void ShowLine()
        {
            topRight = lastMousePosition.y > mouseDown.y ? lastMousePosition : mouseDown;
            topRight.x = lastMousePosition.x > mouseDown.x ? lastMousePosition.x : mouseDown.x;
            bottomLeft = lastMousePosition.y > mouseDown.y ? mouseDown : lastMousePosition;
            bottomLeft.x = lastMousePosition.x > mouseDown.x ? mouseDown.x : lastMousePosition.x;
            Vector3 topRightTransform = canvas.transform.InverseTransformPoint(topRight);
            Vector3 bottomLeftTransform = canvas.transform.InverseTransformPoint(bottomLeft);
            topRightTransform.z = 0f;
            bottomLeftTransform.z = 0f;
            Vector3 sizeLine = topRightTransform - bottomLeftTransform;
            foreach (var item in lines)
            {
                item.gameObject.SetActive(true);
            }
            float lineSize = 5;
            // up
            lines[0].transform.localPosition = topRightTransform - new Vector3(sizeLine.x / 2, 0, 0);
            lines[0].rectTransform.sizeDelta = new Vector2(sizeLine.x, lineSize);

            // left
            lines[1].transform.localPosition = topRightTransform - new Vector3(0, sizeLine.y / 2, 0);
            lines[1].rectTransform.sizeDelta = new Vector2(lineSize, sizeLine.y);

            // down
            lines[2].transform.localPosition = bottomLeftTransform + new Vector3(sizeLine.x / 2, 0, 0);
            lines[2].rectTransform.sizeDelta = new Vector2(sizeLine.x, lineSize);

            // right
            lines[3].transform.localPosition = bottomLeftTransform + new Vector3(0, sizeLine.y / 2, 0);
            lines[3].rectTransform.sizeDelta = new Vector2(lineSize, sizeLine.y);
        }

        /// <summary>
        /// A click without a drag gives a zero-size box, which selects nothing, so without Shift it
        /// only clears the selection. The test uses strict bounds on each cell's world position, so
        /// a cell whose center lies exactly on an edge is left out.
        /// </summary>
        private void SetSelectedCells()
        {
            if (!ShiftPressed)
            {
                foreach (var cell in SelectedCells)
                {
                    cell.SelectedIndicator.SetActive(false);
                }
                SelectedCells.Clear();
            }
            foreach (var tile in LevelBuilderHandler.instance.AllCells)
            {
                if (tile == null)
                {
                    continue;
                }
                if (tile.transform.position.x < topRight.x && tile.transform.position.x > bottomLeft.x && tile.transform
                    .position.y < topRight.y && tile.transform.position.y > bottomLeft.y)
                {
                    if (!SelectedCells.Contains(tile))
                    {
                        SelectedCells.Add(tile);
                        tile.SelectedIndicator.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike LevelBuilderCell.OnClick, this toggles: a cell that is already selected is
        /// removed.
        /// </summary>
        public void SelectCell(LevelBuilderCell selectedCell)
        {
            Clicked = true;
            if (!ShiftPressed)
            {
                foreach (var cell in SelectedCells)
                {
                    cell.SelectedIndicator.SetActive(false);
                }
                SelectedCells.Clear();
            }
            if (!SelectedCells.Contains(selectedCell))
            {
                SelectedCells.Add(selectedCell);
                selectedCell.SelectedIndicator.SetActive(true);
            }
            else
            {
                SelectedCells.Remove(selectedCell);
                selectedCell.SelectedIndicator.SetActive(false);
            }
        }
        #endregion
        /// <summary>
        /// Frames left until the pending box selection is applied; 0 means nothing is pending.
        /// </summary>
        private int countFramesDelay;
        #endregion

    }
}
