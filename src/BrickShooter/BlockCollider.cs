/*
 * Shapes a block's 2D polygon collider from the blocks around it. SetUp stores the block type,
 * caches the eight surrounding blocks through Board.GetBlock and builds the outline. Each
 * OnBoardChange event while enabled rebuilds the outline from those same cached neighbours. Square
 * blocks start from a square with corners at ±1, and triangle types start from three of those
 * corners. A corner with no valid block touching it becomes a rounded arc from CreatePoints, and
 * the finished points are scaled by maxSize before being written to Polycol.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BrickShooter
{
    public class BlockCollider : MonoBehaviour
    {
        public PolygonCollider2D Polycol;
        private Block.BlockType type;
        /// <summary>
        /// Neighbours are fetched once in SetUp; later rebuilds only re-test whether these same
        /// objects are still valid.
        /// </summary>
        private Block up;
        private Block upRight;
        private Block right;
        private Block downRight;
        private Block down;
        private Block downLeft;
        private Block left;
        private Block upLeft;

        /// <summary>
        /// Half-extent of the collider in local units: outline points are built on a ±1 square and
        /// multiplied by this, so the default gives a square 2.56 wide.
        /// </summary>
        public float maxSize = 1.28f;
        /// <summary>
        /// Radius of each rounded corner on the ±1 square before maxSize scaling; 0.3 puts the arc
        /// centres at ±0.7.
        /// </summary>
        public float circleMultiply = 0.3f;

        void OnEnable()
        {
            // Board.instance must already exist when this component is enabled; OnDisable removes
            // the handler so a disabled block stops rebuilding.
            Board.instance.OnBoardChange += SetCollider;
        }

        void OnDisable()
        {
            Board.instance.OnBoardChange -= SetCollider;
        }

        public void SetUp(int x, int y, Block.BlockType type)
        {
            this.type = type;
            // GetBlock returns null outside the 7-by-25 grid, so edge blocks get null neighbours,
            // which isBlockValid treats as empty.
            up = Board.instance.GetBlock(x, y + 1);
            upRight = Board.instance.GetBlock(x + 1, y + 1);
            right = Board.instance.GetBlock(x + 1, y);
            downRight = Board.instance.GetBlock(x + 1, y - 1);
            down = Board.instance.GetBlock(x, y - 1);
            downLeft = Board.instance.GetBlock(x - 1, y - 1);
            left = Board.instance.GetBlock(x - 1, y);
            upLeft = Board.instance.GetBlock(x - 1, y + 1);
            SetCollider();
        }

        public void SetCollider()
        {
            // Block2 and Block2Spin keep whatever points Polycol already holds.
            if (type == Block.BlockType.Block2 || type == Block.BlockType.Block2Spin)
                return;
            if(type == Block.BlockType.Triangle1)
            {
                SetColliderTriangleOne();
                return;
            }
            if(type == Block.BlockType.Triangle2)
            {
                SetColliderTriangleTwo();
                return;
            }
            if(type == Block.BlockType.Triangle3)
            {
                SetColliderTriangleThree();
                return;
            }
            if(type == Block.BlockType.Triangle4)
            {
                SetColliderTriangleFour();
                return;
            }

            List<Vector2> pointsArray = new List<Vector2>();
            // A corner stays sharp when any of the three cells touching it (the two side
            // neighbours or the diagonal) holds a valid block; it is rounded only when all three
            // are empty.
            bool isLeftOrUp = isBlockValid(left) || isBlockValid(up) || isBlockValid(upLeft);
            bool isRightOrUp = isBlockValid(right) || isBlockValid(up) || isBlockValid(upRight);
            bool isRightOrDown = isBlockValid(right) || isBlockValid(down) || isBlockValid(downRight);
            bool isLeftOrDown = isBlockValid(left) || isBlockValid(down) || isBlockValid(downLeft);

            // Corners are added clockwise from top-left, and each arc also runs clockwise, so the
            // points stay in order around the outline.
            if (isLeftOrUp)
                pointsArray.Add(new Vector2(-1f, 1f));
            else
                CreatePoints(new Vector2(-1f, 1f), 180f, circleMultiply, pointsArray);

            if (isRightOrUp)
                pointsArray.Add(new Vector2(1f, 1f));
            else
                CreatePoints(new Vector2(1f, 1f), 90f, circleMultiply, pointsArray);

            if (isRightOrDown)
                pointsArray.Add(new Vector2(1f, -1f));
            else
                CreatePoints(new Vector2(1f, -1f), 0f, circleMultiply, pointsArray);

            if (isLeftOrDown)
                pointsArray.Add(new Vector2(-1f, -1f));
            else
                CreatePoints(new Vector2(-1f, -1f), 270f, circleMultiply, pointsArray);

            // Example: the rounded top-right arc ends at (1, 0.7), which becomes (1.28, 0.896)
            // with the default maxSize.
            for (int i = 0; i < pointsArray.Count; i++)
                pointsArray[i] *= maxSize;
            Polycol.points = pointsArray.ToArray();
        }

        /// <summary>
        /// Upper-left half square with its right angle at top-left and its diagonal from top-right
        /// to bottom-left; only the right-angle corner can be rounded.
        /// </summary>
        public void SetColliderTriangleOne()
        {
            // This repeats SetCollider's check, so a direct call also does nothing for the Block2
            // types.
            if (type == Block.BlockType.Block2 || type == Block.BlockType.Block2Spin)
                return;

            List<Vector2> pointsArray = new List<Vector2>();
            bool isLeftOrUp = isBlockValid(left) || isBlockValid(up) || isBlockValid(upLeft);
            if (isLeftOrUp)
                pointsArray.Add(new Vector2(-1f, 1f));
            else
                CreatePoints(new Vector2(-1f, 1f), 180f, circleMultiply, pointsArray);

            pointsArray.Add(new Vector2(1f, 1f));
            pointsArray.Add(new Vector2(-1f, -1f));

            for (int i = 0; i < pointsArray.Count; i++)
                pointsArray[i] *= maxSize;
            Polycol.points = pointsArray.ToArray();
        }

        /// <summary>
        /// Lower-right half square; only the bottom-right corner can be rounded.
        /// </summary>
        public void SetColliderTriangleTwo()
        {
            if (type == Block.BlockType.Block2 || type == Block.BlockType.Block2Spin)
                return;

            List<Vector2> pointsArray = new List<Vector2>();
            bool isRightOrDown = isBlockValid(right) || isBlockValid(down) || isBlockValid(downRight);
            pointsArray.Add(new Vector2(1f, 1f));

            if (isRightOrDown)
                pointsArray.Add(new Vector2(1f, -1f));
            else
                CreatePoints(new Vector2(1f, -1f), 0f, circleMultiply, pointsArray);

            pointsArray.Add(new Vector2(-1f, -1f));

            for (int i = 0; i < pointsArray.Count; i++)
                pointsArray[i] *= maxSize;
            Polycol.points = pointsArray.ToArray();
        }

        /// <summary>
        /// Lower-left half square: top-left, bottom-right, then the bottom-left corner or its arc.
        /// </summary>
        public void SetColliderTriangleThree()
        {
            if (type == Block.BlockType.Block2 || type == Block.BlockType.Block2Spin)
                return;

            List<Vector2> pointsArray = new List<Vector2>();
            bool isLeftOrDown = isBlockValid(left) || isBlockValid(down) || isBlockValid(downLeft);
            pointsArray.Add(new Vector2(-1f, 1f));
            pointsArray.Add(new Vector2(1f, -1f));

            if (isLeftOrDown)
                pointsArray.Add(new Vector2(-1f, -1f));
            else
                CreatePoints(new Vector2(-1f, -1f), 270f, circleMultiply, pointsArray);

            for (int i = 0; i < pointsArray.Count; i++)
                pointsArray[i] *= maxSize;
            Polycol.points = pointsArray.ToArray();
        }

        /// <summary>
        /// Upper-right half square; only the top-right corner can be rounded.
        /// </summary>
        public void SetColliderTriangleFour()
        {
            if (type == Block.BlockType.Block2 || type == Block.BlockType.Block2Spin)
                return;

            List<Vector2> pointsArray = new List<Vector2>();
            bool isRightOrUp = isBlockValid(right) || isBlockValid(up) || isBlockValid(upRight);
            pointsArray.Add(new Vector2(-1f, 1f));

            if (isRightOrUp)
                pointsArray.Add(new Vector2(1f, 1f));
            else
                CreatePoints(new Vector2(1f, 1f), 90f, circleMultiply, pointsArray);

            pointsArray.Add(new Vector2(1f, -1f));

            for (int i = 0; i < pointsArray.Count; i++)
                pointsArray[i] *= maxSize;
            Polycol.points = pointsArray.ToArray();
        }

        /// <summary>
        /// Appends a 10-point quarter-circle arc for one corner of the ±1 square. The arc centre is
        /// the corner pulled inward to (1 - multiply) of its coordinates, and points sweep 90
        /// degrees clockwise from startAngle. Example for corner (1, 1), start 90 and multiply 0.3:
        /// centre (0.7, 0.7), first point (0.7, 1.0) on the top edge, last point (1.0, 0.7) on the
        /// right edge, so the arc meets both straight sides.
        /// </summary>
        private void CreatePoints(Vector2 point, float startAngle, float multiply, List<Vector2> pointsArray)
        {
            int count = 10;
            float radius = 1f;
            float centreScale = radius * 1f - multiply;
            point *= centreScale;
            startAngle = startAngle / 180f * Mathf.PI;
            float smallRotationAngle = -Mathf.PI / 2;
            // Nine steps between ten points gives -10 degrees each, so the last point lands
            // exactly at startAngle minus 90 degrees.
            float angleStep = smallRotationAngle / (count - 1);
            for (int i = 0; i < count; i++)
            {
                float newAngle = startAngle + angleStep * i;
                float x = radius * Mathf.Cos(newAngle);
                float y = radius * Mathf.Sin(newAngle);
                Vector2 newPoint = new Vector2(x, y) * multiply + new Vector2(point.x, point.y);
                pointsArray.Add(newPoint);
            }
        }

        /// <summary>
        /// A neighbour counts only if it exists, is active in the hierarchy and is not of type Non;
        /// blocks that Board hides near the top and bottom edges therefore count as empty here.
        /// </summary>
        private bool isBlockValid(Block block)
        {
            return (block != null && block.gameObject.activeInHierarchy && block.type != Block.BlockType.Non);
        }
    }
}
