/*
 * Selects editor cells by click or by dragging a box. Update turns the mouse into a world point,
 * draws the box with four line images while the left button is held, and after release selects
 * every cell strictly inside it. A static Clicked flag, set by SelectCell and by the grid's
 * slider, cancels the box for that press. Holding Shift adds to the selection instead of replacing
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    public class LevelBuilderMouseInput : MonoBehaviour
    {
        public static LevelBuilderMouseInput instance;

        /// <summary>
        /// Cells the type buttons act on; each cell's SelectedIndicator is switched on and off with
        /// its membership.
        /// </summary>
        public List<LevelBuilderGridCell> SelectedCells = new List<LevelBuilderGridCell>();

        public Image[] lines; //top, right, bottom, left
        Vector3 mouseDown;
        Vector3 lastMousePosition;

        /// <summary>
        /// World-space box corners, written by ShowLine and read again by SetSelectedCells.
        /// </summary>
        Vector3 topRight;
        Vector3 bottomLeft;

        public RectTransform canvas;

        public bool ShiftPressed;
        /// <summary>
        /// Static so the grid's slider handler can set it without a reference.
        /// </summary>
        public static bool Clicked;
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
            // Set by a cell click or the slider. The whole frame is skipped, including the Shift
            // update, and the box of that same press is dropped: its lines and queued selection.
            if(Clicked)
            {
                Clicked = false;
                countFramesDelay = 0;
                foreach (Image item in lines)
                {
                    item.gameObject.SetActive(false);
                }
                return;
            }

            Vector3 position = Input.mousePosition;
            // Distance in front of the camera for the conversion; z is zeroed afterward so corners
            // compare in one plane.
            position.z = 10f;

            position = Camera.main.ScreenToWorldPoint(position);
            position.z = 0;

            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(position);
            }
            else if (Input.GetMouseButton(0))
            {
                // Button held: redraw only when the point has moved.
                if (lastMousePosition != position)
                    OnMouseMoved(position);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(position);
            }

            // Read after the input branches and before the pending selection below, so a box
            // applied this frame uses this frame's Shift state.
            ShiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            // On the release frame 2 drops to 1 here, so selection runs on the next frame, and a
            // click on that release can set Clicked first and cancel it.
            if (countFramesDelay > 0)
            {
                countFramesDelay--;
                if (countFramesDelay == 0)
                    SetSelectedCells();
            }
        }

        void OnMouseDown(Vector3 mousePosition)
        {
            mouseDown = mousePosition;
            // Draws a zero-size box at the press point.
            OnMouseMoved(mousePosition);
        }

        void OnMouseMoved(Vector3 mousePosition)
        {
            lastMousePosition = mousePosition;
            ShowLine();
        }

        void OnMouseUp(Vector3 mousePosition)
        {
            foreach (Image item in lines)
            {
                item.gameObject.SetActive(false);
            }

            // 2 rather than 1 because the countdown later in this same Update takes one off at
            // once.
            countFramesDelay = 2;
        }

        void ShowLine()
        {
            // Corners are built per axis so any drag direction works: dragging from (3,1) to (1,4)
            // gives topRight (3,4) and bottomLeft (1,1).
            topRight = lastMousePosition.y > mouseDown.y ? lastMousePosition : mouseDown;
            topRight.x = lastMousePosition.x > mouseDown.x ? lastMousePosition.x : mouseDown.x;

            bottomLeft = lastMousePosition.y > mouseDown.y ? mouseDown : lastMousePosition;
            bottomLeft.x = lastMousePosition.x > mouseDown.x ? mouseDown.x : lastMousePosition.x;

            // Converted to canvas-local space because the lines are placed by localPosition, which
            // assumes they sit directly under canvas.
            Vector3 vecTopRight = canvas.InverseTransformPoint(topRight);
            Vector3 vecBottomLeft = canvas.InverseTransformPoint(bottomLeft);

            vecTopRight.z = 0;
            vecBottomLeft.z = 0;

            Vector3 size = vecTopRight - vecBottomLeft;

            foreach (Image item in lines)
            {
                item.gameObject.SetActive(true);
            }

            float thickNess = 5f;

            // Each line is centered on its edge; the top one sits half the width left of the
            // top-right corner.
            lines[0].transform.localPosition = vecTopRight - new Vector3(size.x / 2, 0, 0);
            lines[0].rectTransform.sizeDelta = new Vector2(size.x, thickNess);

            lines[1].transform.localPosition = vecTopRight - new Vector3(0, size.y / 2, 0);
            lines[1].rectTransform.sizeDelta = new Vector2(thickNess, size.y);

            lines[2].transform.localPosition = vecBottomLeft + new Vector3(size.x / 2, 0, 0);
            lines[2].rectTransform.sizeDelta = new Vector2(size.x, thickNess);

            lines[3].transform.localPosition = vecBottomLeft + new Vector3(0, size.y / 2, 0);
            lines[3].rectTransform.sizeDelta = new Vector2(thickNess, size.y);
        }

        void SetSelectedCells()
        {
            if (!ShiftPressed)
            {
                foreach (LevelBuilderGridCell item in SelectedCells)
                {
                    item.SelectedIndicator.SetActive(false);
                }

                SelectedCells.Clear();
            }

            foreach (LevelBuilderGridCell cell in LevelBuilderGrid.instance.AllCells)
            {
                if (cell == null)
                    continue;
                // Strict world-space comparisons, so a cell whose pivot lies exactly on the box
                // edge is left out.
                if (cell.transform.position.x >= topRight.x)
                    continue;
                if (cell.transform.position.x <= bottomLeft.x)
                    continue;
                if (cell.transform.position.y >= topRight.y)
                    continue;
                if (cell.transform.position.y <= bottomLeft.y)
                    continue;

                // With Shift a box only adds cells and never deselects, unlike SelectCell.
                if (!SelectedCells.Contains(cell))
                {
                    SelectedCells.Add(cell);
                    cell.SelectedIndicator.SetActive(true);
                }
            }
        }

        public void SelectCell(LevelBuilderGridCell selectedCell)
        {
            // Makes the next Update skip and drop the box this same press would draw.
            Clicked = true;

            if (!ShiftPressed)
            {
                foreach (LevelBuilderGridCell item in SelectedCells)
                {
                    item.SelectedIndicator.SetActive(false);
                }

                SelectedCells.Clear();
            }

            // Without Shift the list was just cleared, so the cell is always added; with Shift a
            // second click on a cell removes it.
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
