/*
 * Builds the brick breaker game and its level editor. The game has three edge walls, a brick
 * prefab handed to BricksHandler, the ball and the paddle. The editor has a pixel-scaled canvas, a
 * cell prefab, the grid that holds it and mouse input with four selection lines.
 */
using BrickBreaker;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Walls at x = -2.5, 2.5 and y = 4.5, the brick field, the ball and the paddle.</summary>
    public static void BrickBreaker()
    {
        // The offset moves each 1-unit collider outward so its inner face lies on the given line:
        // the left wall is centred at -3 and spans -3.5 to -2.5.
        Wall("LeftEdge", new Vector3(-2.5f, 0), new Vector2(1, 20), new Vector2(-0.5f, 0));
        Wall("RightEdge", new Vector3(2.5f, 0), new Vector2(1, 20), new Vector2(0.5f, 0));
        Wall("TopEdge", new Vector3(0, 4.5f), new Vector2(20, 1), new Vector2(0, 0.5f));
        var brick = Art.Prefab("Brick", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Brick));
        brick.tag = "Brick";
        brick.GetComponent<SpriteRenderer>().sprite = Art.Blank();
        // 2.56 units matches the 256 px blank sprite at 100 px a unit.
        brick.GetComponent<BoxCollider2D>().size = new Vector2(2.56f, 2.56f);
        Art.Go("BricksHandler", null, typeof(BricksHandler)).GetComponent<BricksHandler>().BrickPrefab = brick;

        var ball = Art.Go("Ball", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Ball));
        ball.GetComponent<SpriteRenderer>().sprite = Art.Blank();
        ball.transform.position = new Vector3(0, -3);
        ball.GetComponent<Ball>().Speed = 5;
        // -1 sets every bit, so the mask covers every layer.
        ball.GetComponent<Ball>().mask = -1;

        var paddle = Art.Go("Paddle", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Paddle));
        paddle.tag = "Paddle";
        paddle.GetComponent<SpriteRenderer>().sprite = Art.Blank();
        paddle.GetComponent<BoxCollider2D>().size = new Vector2(2.56f, 2.56f);
        paddle.transform.position = new Vector3(0, -4);
        // Scaling y by 0.1 makes the 2.56 square collider 2.56 by 0.256 units.
        paddle.transform.localScale = new Vector3(1, 0.1f, 1);
        paddle.GetComponent<Paddle>().Speed = 5;
        paddle.GetComponent<Paddle>().a = 1;
    }

    static void Wall(string name, Vector3 position, Vector2 size, Vector2 offset)
    {
        var wall = Art.Go(name, null, typeof(BoxCollider2D));
        wall.transform.position = position;
        wall.GetComponent<BoxCollider2D>().size = size;
        wall.GetComponent<BoxCollider2D>().offset = offset;
    }

    /// <summary>The brick editor grid on a canvas of screen pixels (550 wide, its top at 200 px above the centre).</summary>
    public static void BrickBreakerBuilder()
    {
        AddReferanceHandler();
        var canvas = Art.Ui("Canvas");
        // 1280 canvas units span 10 world units.
        canvas.transform.localScale = Vector3.one * (10f / 1280);
        var parent = Art.Ui("BallsParent", canvas.transform);
        ((RectTransform)parent.transform).sizeDelta = new Vector2(550, 400);
        // 200 canvas units times 10/1280 puts the grid 1.5625 world units above the centre.
        parent.transform.localPosition = new Vector3(0, 200);

        // The cell is built as an asset with its RectTransform and script, and its Image parts are
        // added as children.
        var cell = StandIn.MakeAsset(new GameObject("Cell", typeof(RectTransform), typeof(LevelBuilderBrickCell)));
        var c = cell.GetComponent<LevelBuilderBrickCell>();
        c.main = Art.Part(cell, "Main", typeof(Image)).GetComponent<Image>();
        c.front = Art.Part(cell, "Front", typeof(Image)).GetComponent<Image>();
        c.SelectedIndicator = Art.Part(cell, "Selected", typeof(Image));
        c.SelectedIndicator.SetActive(false);
        var grid = Art.Go("Grid", null, typeof(LevelBuilderGridBrick)).GetComponent<LevelBuilderGridBrick>();
        grid.BallsParent = (RectTransform)parent.transform;
        grid.prefab = cell;

        var input = Art.Go("MouseInput", null, typeof(LevelBuilderMouseInputBrick)).GetComponent<LevelBuilderMouseInputBrick>();
        input.canvas = (RectTransform)canvas.transform;
        input.lines = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            input.lines[i] = Art.Ui("Line" + i, canvas.transform, typeof(Image)).GetComponent<Image>();
            input.lines[i].gameObject.SetActive(false);
        }
    }
}
