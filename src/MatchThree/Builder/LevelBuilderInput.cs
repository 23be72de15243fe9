/*
 * Drives rubber-band selection on the builder grid. Each frame it turns the mouse into a world
 * point and, while the button is held, draws a four-line box from the press point to the current
 * point. After release it selects the cells inside the box one frame later. The selection lives in
 * SelectedCells, which cell clicks also edit and LevelBuilderHandler reads. Holding Shift adds to
 * it instead of replacing it. The static Clicked flag, raised by cell clicks, makes the next
 * Update skip and cancels any box selection still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Builder
{
    public class LevelBuilderInput : MonoBehaviour
    {
        public static LevelBuilderInput instance;
        /// <summary>
        /// Edges of the box by index: 0 is top, 1 is right, 2 is bottom, 3 is left. At least four
        /// images are needed.
        /// </summary>
        public Image[] lines;
        Vector3 mouseDown;
        Vector3 lastMousePosition;
        Vector3 topRight, bottomLeft;
        public RectTransform canvas;
        public List<LevelBuilderCell> SelectedCells = new List<LevelBuilderCell>();

        public bool ShiftPressed;
        public static bool Clicked;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            // A cell click skips one whole frame, including the Shift update, and drops the box of
            // that same press: its lines and the selection it may have queued below.
            if (Clicked)
            {
                Clicked = false;
                countFramesDelay = 0;
                foreach (Image image in lines)
                    image.gameObject.SetActive(false);
                return;
            }

            Vector3 mousePosition = Input.mousePosition;
            // Depth 10 gives ScreenToWorldPoint a plane to project onto. The point is then
            // flattened to z = 0 so later comparisons are 2D.
            mousePosition.z = 10;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0;

            if (Input.GetMouseButtonDown(0))
                OnMouseDown(mousePosition);
            else if (Input.GetMouseButton(0))
            {
                if (lastMousePosition != mousePosition)
                    OnMouseMoved(mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
                OnMouseUp(mousePosition);

            // Shift is read after mouse handling, so the countdown below, and any selection it
            // triggers, uses this frame's Shift state.
            ShiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            // On the release frame, OnMouseUp sets the counter to 2 and this block lowers it to 1.
            // The next frame lowers it to 0 and selects. A cell click in between sets Clicked,
            // which zeroes the counter, so that click is not also taken as a box.
            if (countFramesDelay > 0)
            {
                countFramesDelay--;
                if (countFramesDelay == 0)
                    SetSelectedCells();
            }
        }

        private void OnMouseDown(Vector3 mousePosition)
        {
            mouseDown = mousePosition;
            OnMouseMoved(mousePosition);
        }
        private void OnMouseMoved(Vector3 mousePosition)
        {
            lastMousePosition = mousePosition;
            ShowLine();
        }
        private void OnMouseUp(Vector3 mousePosition)
        {
            foreach (Image image in lines)
                image.gameObject.SetActive(false);

            countFramesDelay = 2;
        }

        private void ShowLine()
        {
            // The higher point gives topRight its y and the larger x gives its x; bottomLeft takes
            // the others. For example, a press at (3,1) and a current point at (1,4) give topRight
            // (3,4) and bottomLeft (1,1).
            topRight = lastMousePosition.y > mouseDown.y ? lastMousePosition : mouseDown;
            topRight.x = lastMousePosition.x > mouseDown.x ? lastMousePosition.x : mouseDown.x;
            bottomLeft = lastMousePosition.y > mouseDown.y ? mouseDown : lastMousePosition;
            bottomLeft.x = lastMousePosition.x > mouseDown.x ? mouseDown.x : lastMousePosition.x;

            // Converted to canvas space only for placing the images; topRight and bottomLeft stay
            // in world space for SetSelectedCells.
            Vector3 topRightC = canvas.InverseTransformPoint(topRight);
            Vector3 bottomLeftC = canvas.InverseTransformPoint(bottomLeft);
            topRightC.z = 0;
            bottomLeftC.z = 0;

            Vector3 dif = topRightC - bottomLeftC;

            foreach (Image image in lines)
                image.gameObject.SetActive(true);

            float width = 5;
            // Each line is centered on the midpoint of its edge and is 5 units thick.
            lines[0].transform.localPosition = topRightC - new Vector3(dif.x / 2, 0, 0);
            lines[0].rectTransform.sizeDelta = new Vector2(dif.x, width);
            lines[1].transform.localPosition = topRightC - new Vector3(0, dif.y / 2, 0);
            lines[1].rectTransform.sizeDelta = new Vector2(width, dif.y);
            lines[2].transform.localPosition = bottomLeftC + new Vector3(dif.x / 2, 0, 0);
            lines[2].rectTransform.sizeDelta = new Vector2(dif.x, width);
            lines[3].transform.localPosition = bottomLeftC + new Vector3(0, dif.y / 2, 0);
            lines[3].rectTransform.sizeDelta = new Vector2(width, dif.y);
        }



        int countFramesDelay;
        private void SetSelectedCells()
        {
            if (!ShiftPressed)
            {
                foreach (LevelBuilderCell cell in SelectedCells)
                    cell.SelectedIndicator.SetActive(false);
                SelectedCells.Clear();
            }

            foreach (LevelBuilderCell cell in LevelBuilderHandler.instance.AllCells)
            {
                if (cell == null)
                    continue;

                // The test uses each cell's center with strict bounds, so a cell counts only when
                // its center lies strictly inside the box.
                if (cell.transform.position.x < topRight.x &&
                    cell.transform.position.x > bottomLeft.x &&
                    cell.transform.position.y < topRight.y &&
                    cell.transform.position.y > bottomLeft.y)
                {
                    if (SelectedCells.Contains(cell))
                        continue;

                    SelectedCells.Add(cell);
                    cell.SelectedIndicator.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Toggles: with Shift held, an already selected cell is removed. Without Shift, the list
        /// is cleared first, so the cell is always added.
        /// </summary>
        public void SelectCell(LevelBuilderCell selectedCell)
        {
            Clicked = true;

            if (!ShiftPressed)
            {
                foreach (LevelBuilderCell cell in SelectedCells)
                    cell.SelectedIndicator.SetActive(false);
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
