/*
 * Lets the editor select cells with a mouse drag box. Each frame the mouse is converted to world
 * space. Press and drag record the box corners and draw four Image lines as its outline on the
 * canvas. Release hides the lines and, one Update later, selects every cell strictly inside the
 * box, replacing the selection unless shift is held. A cell that handles its own click raises
 * Clicked, and the next Update then cancels the pending box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TouchControlsKit;

namespace BrickShooter.Builder
{
    public class LevelBuilderInput : MonoBehaviour
    {
        public static LevelBuilderInput instance;
        /// <summary>
        /// Four lines are expected: 0 top, 1 right, 2 bottom, 3 left.
        /// </summary>
        public Image[] lines;
        public List<LevelBuilderCell> SelectedCells = new List<LevelBuilderCell>();
        private Vector3 mouseDown;
        private Vector3 lastMousePosition;
        private Vector3 topRight;
        private Vector3 bottomLeft;
        public RectTransform canvas;
        /// <summary>
        /// Static, so cells can raise it without a reference to this component.
        /// </summary>
        public static bool Clicked;
        public bool ShiftPressed;
        /// <summary>
        /// Frames left before the box selection is applied; 0 means none is pending.
        /// </summary>
        int countFramesDelay;

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            // A click already handled by a cell sets Clicked. Skipping this Update keeps that
            // click from also starting a box, and the box of that same press is dropped: its lines
            // and the selection it may have queued.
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
            // Depth 10 from the camera for the conversion. z is then flattened so later
            // comparisons use only x and y.
            mousePosition.z = 10;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0;


            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                // The box is redrawn only when the mouse has moved.
                if (lastMousePosition != mousePosition)
                    OnMouseMoved(mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(mousePosition);
            }

            // Shift is read after the mouse handling, and SetSelectedCells below uses this frame's
            // value.
            ShiftPressed = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);

            // Release sets 2 and this Update lowers it to 1. The next Update reaches 0 and applies
            // the selection, unless Clicked cancels it in between.
            if (countFramesDelay > 0)
            {
                countFramesDelay--;
                if (countFramesDelay == 0)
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
            countFramesDelay = 2;
        }

        /// <summary>
        /// Corners are taken component by component: a press at (1,4) and the mouse at (3,2) give
        /// topRight (3,4) and bottomLeft (1,2). Each line sits at an edge midpoint in canvas space,
        /// 5 units thick.
        /// </summary>
        void ShowLine()
        {
            topRight = (lastMousePosition.y > mouseDown.y) ? lastMousePosition : mouseDown;
            topRight.x = lastMousePosition.x > mouseDown.x ? lastMousePosition.x : mouseDown.x;
            bottomLeft = (lastMousePosition.y > mouseDown.y) ? mouseDown : lastMousePosition;
            bottomLeft.x = (lastMousePosition.x > mouseDown.x) ? mouseDown.x : lastMousePosition.x;

            Vector3 tr = canvas.InverseTransformPoint(topRight);
            Vector3 bl = canvas.InverseTransformPoint(bottomLeft);

            tr.z = 0;
            bl.z = 0;
            Vector3 diff = tr - bl;

            foreach (var item in lines)
            {
                item.gameObject.SetActive(true);
            }
            float width = 5;

            lines[0].transform.localPosition = tr - new Vector3(diff.x / 2, 0, 0);
            lines[0].rectTransform.sizeDelta = new Vector2(diff.x, width);

            lines[1].transform.localPosition = tr - new Vector3(0, diff.y / 2, 0);
            lines[1].rectTransform.sizeDelta = new Vector2(width, diff.y);

            lines[2].transform.localPosition = bl + new Vector3(diff.x / 2, 0, 0);
            lines[2].rectTransform.sizeDelta = new Vector2(diff.x, width);

            lines[3].transform.localPosition = bl + new Vector3(0, diff.y / 2, 0);
            lines[3].rectTransform.sizeDelta = new Vector2(width, diff.y);
        }

        void SetSelectedCells()
        {

            if (!ShiftPressed)
            {
                foreach (LevelBuilderCell item in SelectedCells)
                {
                    item.SelectedIndicator.SetActive(false);
                }
                SelectedCells.Clear();
            }

            foreach (var item in LevelBuilderHandler.instance.AllCells)
            {
                if (item == null)
                {
                    continue;
                }
                // The comparisons are strict, so cells centered exactly on the box edge are left
                // out. Cell world positions are compared with the world-space corners.
                if (item.transform.position.x < topRight.x && item.transform.position.x > bottomLeft.x
                   && item.transform.position.y < topRight.y && item.transform.position.y > bottomLeft.y)
                {
                    if (!SelectedCells.Contains(item))
                    {
                        SelectedCells.Add(item);
                        item.SelectedIndicator.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike a cell's OnClick, this toggles: selecting an already selected cell removes it.
        /// Clicked is always raised.
        /// </summary>
        public void SelectCell(LevelBuilderCell selectedCell)
        {
            Clicked = true;
            if (!ShiftPressed)
            {
                foreach (LevelBuilderCell item in SelectedCells)
                {
                    item.SelectedIndicator.SetActive(false);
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
    }
}
