/*
 * Runs the brick-breaker game and builder scenes through the host and checks brick layout, ball
 * and paddle motion, paddle sizing and the builder's cell selection and drawing. Sizes are checked
 * in brick widths of 5/11 world units, eleven across a play area from -2.5 to 2.5. The builder
 * tests read the selection from the input singleton as sorted "x,y" strings, so the order of
 * selection does not matter.
 */
using System.Linq;
using BrickBreaker;
using UnityEngine;
using Xunit;

public class BrickBreakerTests
{
    static void Run(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal("", Host.Exec(line));
    }

    static int BricksLeft() { return StandIn.AllComponents<Brick>().Count(); }

    [Fact]
    public void BallClearsBricksAndComesBackOffThePaddle()
    {
        Host.Start("BrickBreaker", TestAssets.Copy());
        Run("frames 1");
        var handler = BricksHandler.instnace;
        // 165 bricks, eleven across and fifteen down.
        Assert.Equal(165, BricksLeft());
        Assert.Equal(5f / 11, handler.BrickSize.x, 4);
        var ball = Host.Find("Ball");
        // The ball is as wide as a brick is tall.
        Assert.Equal(handler.BrickSize.y, ball.GetComponent<SpriteRenderer>().bounds.size.x, 4);
        Run("seconds 1");
        Assert.Equal(164, BricksLeft());
        // After one second one brick is gone and the ball is falling; after another it has bounced
        // off the paddle upward and to the right.
        Assert.True(ball.GetComponent<Rigidbody2D>().velocity.y < 0);
        Run("seconds 1");
        var v = ball.GetComponent<Rigidbody2D>().velocity;
        Assert.True(v.y > 0 && v.x > 0, v.ToString());
        Run("seconds 1.5");
        Assert.Equal(163, BricksLeft());
    }

    [Fact]
    public void BricksAreLaidOutBetweenTheEdges()
    {
        Host.Start("BrickBreaker", TestAssets.Copy());
        Run("frames 1");
        var xs = StandIn.AllComponents<Brick>().Select(b => b.transform.position.x).ToList();
        var ys = StandIn.AllComponents<Brick>().Select(b => b.transform.position.y).ToList();
        // The outer brick centres sit half a brick width (5/22) inside the edges, and the top row
        // centre half a brick height (5/44) under 4.5, so bricks are half as tall as they are
        // wide.
        Assert.Equal(-2.5f + 5f / 22, xs.Min(), 4);
        Assert.Equal(2.5f - 5f / 22, xs.Max(), 4);
        Assert.Equal(4.5f - 5f / 44, ys.Max(), 4);
        // The bottom row is fifteen brick heights (5/22 each) below 4.5, plus half a height back
        // up to its centre.
        Assert.Equal(4.5f - 15 * 5f / 22 + 5f / 44, ys.Min(), 4);
    }

    [Fact]
    public void PaddleFollowsThePointerAndStopsAtTheWall()
    {
        Host.Start("BrickBreaker", TestAssets.Copy());
        var paddle = Host.Find("Paddle").transform;
        Run("frames 2", "mouse 720 100", "press", "frames 6");
        // After six frames the paddle has moved six steps of 5/60 from -0.17 toward the pointer.
        Assert.Equal(-0.17f + 6 * 5f / 60, paddle.position.x, 2);
        Run("seconds 1");
        // It stops with its right edge on the wall: 2.5 minus half its width of three bricks.
        Assert.Equal(2.5f - 1.5f * 5 / 11, paddle.position.x, 4);
        Run("release", "mouse 0 100", "frames 5");
        // Once released, moving the pointer no longer moves the paddle.
        Assert.Equal(2.5f - 1.5f * 5 / 11, paddle.position.x, 4);
    }

    [Fact]
    public void SizeRequestChangesThePaddleWidth()
    {
        Host.Start("BrickBreaker", TestAssets.Copy());
        var paddle = Host.Find("Paddle");
        Run("frames 1");
        // The paddle starts three bricks wide.
        Assert.Equal(3 * 5f / 11, paddle.GetComponent<SpriteRenderer>().bounds.size.x, 4);
        Run("set Paddle a 2", "frames 1");
        // Size request 2 makes it four bricks wide, and a is set back to -1 once applied.
        Assert.Equal(4 * 5f / 11, paddle.GetComponent<SpriteRenderer>().bounds.size.x, 4);
        Assert.Equal(-1, paddle.GetComponent<Paddle>().a);
        Run("set Paddle a 7", "frames 1");
        // Request 7 makes it one brick wide.
        Assert.Equal(5f / 11, paddle.GetComponent<SpriteRenderer>().bounds.size.x, 4);
    }

    static string Cells()
    {
        // Sorted as strings, so the joined text is the same whatever order the cells were selected
        // in.
        return string.Join(" ", LevelBuilderMouseInputBrick.instance.SelectedCells.Select(c => c.IndexX + "," + c.IndexY).OrderBy(s => s));
    }

    static void Drag(float x0, float y0, float x1, float y1)
    {
        // Each value is written in its default string form; the frames let the input see the
        // press, the move and the release.
        Run("mouse " + x0 + " " + y0, "press", "frames 1", "mouse " + x1 + " " + y1, "frames 1", "release", "frames 3");
    }

    [Fact]
    public void BuilderSelectsTheCellsInsideTheBoxAndShiftAdds()
    {
        Host.Start("BrickBreakerBuilder", TestAssets.Copy());
        Run("frames 1");
        var grid = LevelBuilderGridBrick.instance;
        Assert.Equal(165, grid.AllCells.Count);
        // Each builder cell is 50 by 25.
        Assert.Equal(new Vector2(50, 25), ((RectTransform)grid.AllCells[0].transform).sizeDelta);
        // Dragging from lower right to upper left still selects the enclosed cells.
        Drag(215, 770, 110, 830);
        Assert.Equal("1,1 1,2 2,1 2,2", Cells());
        // Cells are stored fifteen to a column, so AllCells[17] is cell (1, 2).
        Assert.True(grid.AllCells[1 * 15 + 2].SelectedIndicator.activeSelf);
        Drag(310, 780, 340, 760);
        // A new drag replaces the selection and hides the old indicators.
        Assert.Equal("5,3", Cells());
        Assert.False(grid.AllCells[1 * 15 + 2].SelectedIndicator.activeSelf);
        Run("key LeftShift down");
        Drag(110, 830, 165, 800);
        // With LeftShift held, the new cell is added to what was selected.
        Assert.Equal("1,1 5,3", Cells());
    }

    [Fact]
    public void SelectCellTogglesOneCell()
    {
        Host.Start("BrickBreakerBuilder", TestAssets.Copy());
        Run("frames 1");
        var input = LevelBuilderMouseInputBrick.instance;
        var cells = LevelBuilderGridBrick.instance.AllCells;
        input.SelectCell(cells[3]);
        input.SelectCell(cells[4]);
        // Without Shift each SelectCell replaces the selection; cells[4] is cell (0, 4).
        Assert.Equal("0,4", Cells());
        Run("key LeftShift down", "frames 2");
        input.SelectCell(cells[3]);
        input.SelectCell(cells[4]);
        // With Shift held, selecting cell 3 adds it and selecting cell 4 again removes it.
        Assert.Equal("0,3", Cells());
        Assert.False(cells[4].SelectedIndicator.activeSelf);

        // A cell clicked on release, before or after the input's Update, drops the box of that press.
        Run("key LeftShift up", "mouse 110 830", "press", "frames 1", "release");
        input.SelectCell(cells[5]);
        Run("frames 3");
        Assert.False(input.lines[0].gameObject.activeSelf);
        Run("press", "frames 1", "release", "frames 1");
        input.SelectCell(cells[6]);
        Run("frames 3");
        Assert.Equal("0,6", Cells());
    }

    [Fact]
    public void CellsDrawTheirTypes()
    {
        Host.Start("BrickBreakerBuilder", TestAssets.Copy());
        Run("frames 1");
        var refs = ReferanceHandler.instance;
        var cell = LevelBuilderGridBrick.instance.AllCells[0];
        cell.SetSubType(2);
        // A sub type is refused while the main type is 0.
        Assert.Equal(0, cell.SubType);
        cell.SetMainType(3);
        cell.SetSubType(2);
        // Type 3 draws the ball sprite for its sub type with the cream front shown; type 8 draws
        // ice, and type 0 the empty sprite in grey.
        Assert.Same(refs.Balls[2], cell.main.sprite);
        Assert.Same(refs.BallCream, cell.front.sprite);
        Assert.True(cell.front.gameObject.activeSelf);
        cell.SetMainType(8);
        Assert.Same(refs.BallIce, cell.main.sprite);
        cell.SetMainType(0);
        Assert.Same(refs.EditorEmpty, cell.main.sprite);
        Assert.Equal(Color.gray, cell.main.color);
    }
}
