/*
 * Lets the level editor select grid cells by dragging a box or clicking single cells. While the
 * left button is held, the drag's corners are tracked in world space and drawn as four outline
 * images on the canvas; on release the outline hides and, two frames later, every cell whose
 * position lies strictly inside the box is selected, added to the current selection when Shift is
 * held. A click on a cell goes through SelectCell, which raises the static Clicked flag so the
 * next Update drops the pending box selection instead of applying it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrickBreaker
{
    public class LevelBuilderMouseInputBrick : MonoBehaviour
    {
        public static LevelBuilderMouseInputBrick instance;
        public Image[] lines;
        public List<LevelBuilderBrickCell> SelectedCells = new List<LevelBuilderBrickCell>();
        Vector3 mouseDown, lastMousePosition;
        Vector3 topRight, bottomLeft;
        public RectTransform canvas;
        public bool ShiftPressed;
        public static bool Clicked;
        int countFramesDelay;
        private void Awake()
        {
            instance = this;
        }
        void Update()
        {
	    if (Clicked)
            {
		Clicked = false;
		// The box of the clicked press goes too: its lines and any selection it queued.
		countFramesDelay = 0;
		foreach (var line in lines)
		{
		    line.gameObject.SetActive(false);
		}
		return;
            }
            Vector3 currentMousePosition = Input.mousePosition;
            // ScreenToWorldPoint reads z as the distance from the camera; this projects the point
            // 10 units in front of it, then z is zeroed so comparisons use only x and y.
            currentMousePosition.z = 10;
            currentMousePosition = Camera.main.ScreenToWorldPoint(currentMousePosition);
            currentMousePosition.z = 0;
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(currentMousePosition);

            }
            else if (Input.GetMouseButton(0))
            {
                // Redraws only when the pointer has moved since the last update.
                if (lastMousePosition != currentMousePosition)
                {
                    OnMouseMoved(currentMousePosition);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(currentMousePosition);
            }

            // Read after the mouse handling but before the countdown below, so a delayed selection
            // uses the Shift state of the frame it runs in.
            ShiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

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
            foreach (var line in lines)
            {
                line.gameObject.SetActive(false);
            }
            // Defers the box selection two frames, giving a click on a cell through SelectCell
            // time to set Clicked, which zeroes this countdown before it applies.
            countFramesDelay = 2;
        }

        void ShowLine()
        {
            // Orders the corners per axis: press (1,3) and pointer (4,1) give topRight (4,3) and
            // bottomLeft (1,1).
            topRight = lastMousePosition.y > mouseDown.y ? lastMousePosition : mouseDown;
            topRight.x = lastMousePosition.x > mouseDown.x ? lastMousePosition.x : mouseDown.x;
            bottomLeft = lastMousePosition.y > mouseDown.y ? mouseDown : lastMousePosition;
            bottomLeft.x = lastMousePosition.x > mouseDown.x ? mouseDown.x : lastMousePosition.x;
            Vector3 topRightV = canvas.InverseTransformPoint(topRight);
            Vector3 bottomLeftV = canvas.InverseTransformPoint(bottomLeft);
            topRightV.z = 0;
            bottomLeftV.z = 0;
            Vector3 size = topRightV - bottomLeftV;
            foreach (var line in lines)
            {
                line.gameObject.SetActive(true);
            }
            float thick = 5;
            // lines[0] to lines[3] are the top, right, bottom and left edges, each centred on its
            // side and 5 canvas units thick; the array needs at least four images.
            lines[0].transform.localPosition = topRightV - new Vector3(size.x / 2, 0, 0);
            lines[0].rectTransform.sizeDelta = new Vector2(size.x, thick);

            lines[1].transform.localPosition = topRightV - new Vector3(0, size.y / 2, 0);
            lines[1].rectTransform.sizeDelta = new Vector2(thick, size.y);

            lines[2].transform.localPosition = bottomLeftV + new Vector3(size.x / 2, 0, 0);
            lines[2].rectTransform.sizeDelta = new Vector2(size.x, thick);

            lines[3].transform.localPosition = bottomLeftV + new Vector3(0, size.y / 2, 0);
            lines[3].rectTransform.sizeDelta = new Vector2(thick, size.y);

        }

        void SetSelectedCells()
        {
            if (!ShiftPressed)
            {
                foreach (var cell in SelectedCells)
                {
                    cell.SelectedIndicator.SetActive(false);
                }
                SelectedCells.Clear();
            }

            foreach (var cell in LevelBuilderGridBrick.instance.AllCells)
            {
                if (cell == null)
                {
                    continue;
                }
                // Compares each cell's world pivot against the box with strict inequalities, so a
                // cell exactly on an edge stays out; Contains keeps a Shift-extended selection
                // free of duplicates.
                if (cell.transform.position.x < topRight.x)
                {
                    if (cell.transform.position.x > bottomLeft.x)
                    {
                        if (cell.transform.position.y < topRight.y)
                        {
                            if (cell.transform.position.y > bottomLeft.y)
                            {
                                if (!SelectedCells.Contains(cell))
                                {
                                    SelectedCells.Add(cell);
                                    cell.SelectedIndicator.SetActive(true);
                                }

                            }
                        }
                    }
                }
            }
        }

        public void SelectCell(LevelBuilderBrickCell selectedCell)
        {
            Clicked = true;
            // Without Shift the old selection is cleared first, so the clicked cell always ends up
            // selected alone, even if it was selected before; with Shift a click toggles the cell
            // in or out.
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
    }
}
