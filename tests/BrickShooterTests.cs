/*
 * Drives the brick shooter level editor and its game through text commands sent to Host.Exec on a
 * fresh copy of the test assets. It then checks the editor's cells, the level files on disk, the
 * game's counters and the result lines in StandIn.Logs. Each test calls StartEditor first, because
 * that call sets the asset path the other helpers read. Play writes a level file and starts it
 * from the editor, and ShootUp and Over let a test keep shooting until a result is logged. Run
 * checks every command's reply, so a failed command stops the test at that step.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using BrickShooter;
using BrickShooter.Builder;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BrickShooterTests
{
    /// <summary>
    /// Root of the copied assets, empty until StartEditor sets it, so LevelFile and Play only work
    /// after that call.
    /// </summary>
    string assets;

    /// <summary>
    /// Level 7 maps to &lt;assets&gt;/BrickShooter/JsonBrickShooter/level7.txt, the folder the
    /// editor saves to and loads from.
    /// </summary>
    string LevelFile(int level) { return Path.Combine(assets, "BrickShooter", "JsonBrickShooter", "level" + level + ".txt"); }

    /// <summary>
    /// Commands run in order, and a reply containing "error" fails the test at once, so later
    /// commands are never sent.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (var line in lines)
            Assert.DoesNotContain("error", Host.Exec(line));
    }

    void StartEditor()
    {
        assets = TestAssets.Copy();
        Host.Start("BrickShooterBuilder", assets);
        // Two frames run so the scene's singletons, such as LevelBuilderHandler.instance, can be
        // read right after StartEditor returns.
        Run("frames 2");
    }

    /// <summary>Drags a box around editor cells (x0, y0) to (x1, y1): cells are 0.4 units, 51.2 px, from (-1.2, -4.8).</summary>
    static void Box(int x0, int y0, int x1, int y1)
    {
        // Each corner is pushed out by 0.4 units, one cell, so the box fully covers the end cells:
        // Box(3, 0, 3, 1) presses at (2.6, -0.4) and releases at (3.4, 1.4). A frame runs between
        // press, move and release so the input code sees each state.
        Run(Mouse(x0 - 0.4f, y0 - 0.4f), "press", "frames 1", Mouse(x1 + 0.4f, y1 + 0.4f), "frames 1", "release", "frames 3");
    }

    static string Mouse(float x, float y)
    {
        // Editor cell (3, 12) sits at pixel (360, 640) and each unit is 51.2 px, so Mouse(0, 0)
        // gives "mouse 206.4 25.6"; the invariant culture keeps a dot as the decimal separator on
        // any locale.
        return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", 360 + 51.2f * (x - 3), 640 + 51.2f * (y - 12));
    }

    /// <summary>Writes a level of (x, y, type) cells and plays it from the editor until the board is ready.</summary>
    void Play(int level, int moves, params (int x, int y, Block.BlockType type)[] cells)
    {
        var json = new JSONClass();
        foreach (var c in cells)
        {
            // Cells are keyed by x * 25 + y, so (3, 1) goes under "76"; indexing a missing key on
            // the JSONClass creates that node.
            var cell = json["board"][(c.x * 25 + c.y).ToString()];
            cell["X"] = c.x.ToString();
            cell["Y"] = c.y.ToString();
            // Coordinates, the block type's integer value and the move count are all stored as
            // strings.
            cell["M"] = ((int)c.type).ToString();
        }
        json["rules"]["moves"] = moves.ToString();
        File.WriteAllText(LevelFile(level), json.ToString());
        // The level number goes into the Level field before PlayLevel is clicked, and five seconds
        // pass before the test reads the board.
        Run("set Level text " + level, "click Editor PlayLevel", "seconds 5");
    }

    /// <summary>Aims straight up from the launcher, which starts at x = 0, and waits for the turn to end.</summary>
    static void ShootUp()
    {
        // The press is held for two frames before release, and four seconds let the shot fly and
        // the turn end.
        Run("mouse 360 1000", "press", "frames 2", "release", "seconds 4");
    }

    /// <summary>The game has logged its result.</summary>
    static bool Over()
    {
        // A finished game, won or lost, logs a line starting with "BrickShooter level ", and the
        // shooting loops use this to stop once the level is over.
        return StandIn.Logs.Any(l => l.StartsWith("BrickShooter level "));
    }

    [Fact]
    public void EditorSelectsSetsTypesSavesAndLoads()
    {
        StartEditor();
        var editor = LevelBuilderHandler.instance;
        Assert.Equal(175, editor.AllCells.Count);
        Box(3, 0, 3, 1);
        // The shift-held click adds a third cell to the two chosen by Box; the load further down
        // shows that this cell is (0, 0).
        Run("key LeftShift down", "frames 1", "click Cell(Clone) OnClick", "key LeftShift up", "frames 1");
        Assert.Equal(3, LevelBuilderInput.instance.SelectedCells.Count);
        // Main type 9 is BlockCollect, and after both clicks the cell shows the BlockCollect
        // sprite from BrickShooterAssets with its front object active.
        Run("click Editor SetCellMainTypeOnClick 9", "click Editor SetCellSubTypeOnClick 1");
        var cell = editor.AllCellsXY[3][1];
        Assert.Equal(Block.BlockType.BlockCollect, cell.MainType);
        Assert.Same(BrickShooterAssets.instance.GetSprite(Block.BlockType.BlockCollect), cell.main.sprite);
        Assert.True(cell.front.gameObject.activeSelf);

        // Neither "abc" nor 10001 is saved as a level: afterwards the folder still holds only
        // level1.txt.
        Run("set Level text abc", "click Editor SaveLevel 0", "set Level text 10001", "click Editor SaveLevel 0");
        Assert.Equal(new[] { "level1.txt" }, Directory.GetFiles(Path.GetDirectoryName(LevelFile(0))).Select(Path.GetFileName));
        Run("set Level text 7", "set Moves text 12", "set Score text 300", "click Editor SaveLevel 0");
        var saved = JSON.Parse(File.ReadAllText(LevelFile(7)));
        // The saved board has exactly three entries, the three typed cells out of 175.
        Assert.Equal(3, saved["board"].Count);
        Assert.Equal("12", saved["rules"]["moves"].Value);

        // The selection is set back to type 0 and moves to 0 before level 7, still in the Level
        // field, is loaded, so the asserts prove the values came back from the file.
        Run("click Editor SetCellMainTypeOnClick 0", "set Moves text 0", "click Editor LoadLevel");
        Assert.Equal(Block.BlockType.BlockCollect, cell.MainType);
        Assert.Equal(Block.BlockType.BlockCollect, editor.AllCellsXY[0][0].MainType);
        Assert.Equal("12", editor.MovesInputField.text);

        // With BCS switched on, the "bd" section drives the inputs: minm 23 shows as 22 moves and
        // mins 150 as a score of 150, in place of the rules' 5 and 1.
        File.WriteAllText(LevelFile(8), "{\"board\":{},\"rules\":{\"moves\":\"5\",\"score\":\"1\"},\"bd\":{\"minm\":\"23\",\"mins\":\"150\"}}");
        Run("set Editor BCS true", "set Level text 8", "click Editor LoadLevel");
        Assert.Equal("22", editor.MovesInputField.text);
        Assert.Equal("150", editor.ScoreInputField.text);

        // A cell clicked on release, before or after the input's Update, drops the box of that press.
        Run(Mouse(0, 0), "press", "frames 1", "release", "click Cell(Clone)#5 OnClick", "frames 3");
        // A press and release at one spot followed by a cell click leaves the first box line
        // hidden.
        Assert.False(LevelBuilderInput.instance.lines[0].gameObject.activeSelf);
        Run("press", "frames 1", "release", "frames 1", "click Cell(Clone)#6 OnClick", "frames 3");
        // After the second press, release and click, only cell 6 stays selected.
        Assert.Equal(new[] { editor.AllCells[6] }, LevelBuilderInput.instance.SelectedCells);
    }

    [Fact]
    public void CreateRawLevelsSavesRandomLayoutsAboveLevelEight()
    {
        StartEditor();
        // RawStart 20 with RawCount 2 writes levels 20, 21 and 22, three files in all, and level
        // 23 is checked to be absent.
        Run("set Editor RawStart 20", "set Editor RawCount 2", "click Editor CreateRawLevels", "frames 10");
        for (int level = 20; level <= 22; level++)
        {
            var json = JSON.Parse(File.ReadAllText(LevelFile(level)));
            Assert.True(json["board"].Count > 7);
            // At most one collect block a group of six rows and one gift a group of three: 25 rows.
            var types = Enumerable.Range(0, json["board"].Count).Select(i => (Block.BlockType)int.Parse(json["board"].AsObject[i]["M"].Value)).ToList();
            Assert.InRange(types.Count(t => t == Block.BlockType.BlockCollect), 1, 5);
            Assert.InRange(types.Count(t => t == Block.BlockType.BlockGift), 1, 9);
            // Generated move counts fall between 18 and 28 inclusive.
            Assert.InRange(int.Parse(json["rules"]["moves"].Value), 18, 28);
        }
        Assert.False(File.Exists(LevelFile(23)));
        // A start of 8 writes no level 8 file.
        Run("set Editor RawStart 8", "click Editor CreateRawLevels", "frames 10");
        Assert.False(File.Exists(LevelFile(8)));
    }

    [Fact]
    public void PlayLevelIsWonByMouseWhenTheCollectBlocksAreGone()
    {
        StartEditor();
        Play(5, 5, (3, 0, Block.BlockType.BlockCollect), (3, 1, Block.BlockType.BlockCollect));
        var game = GameHandler.instance;
        Assert.Equal(2, game.collectBlocks);
        Run("mouse 360 1000", "press", "frames 2");
        // While the press is held, more than three dots of the BallPath aiming line are active.
        Assert.True(Host.Find("BallPath").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) > 3);
        // After the release the magnet button is switched off and four seconds pass, by which time
        // one of the five moves has been spent.
        Run("release", "frames 25", "set MagnetButton active false", "seconds 4");
        Assert.Equal(4, game.Moves);
        Assert.True(game.Score > 0);
        var upper = Board.instance.GetBlock(3, 1);
        Assert.Equal(upper.lives.ToString(), upper.GetComponentInChildren<TextMesh>().text);
        // At most three more shots are fired, stopping early once a result is logged.
        for (int i = 0; i < 3 && !Over(); i++)
            ShootUp();
        Assert.Equal(0, game.collectBlocks);
        // The magnet button, hidden while switched off, shows again on the next shot.
        Assert.True(Host.Find("MagnetButton").activeSelf);
        Assert.Contains(StandIn.Logs, l => l.StartsWith("BrickShooter level 5 won"));
        // A win stores 1 under "lstgmwn"; the loss test below checks that the value is reset to 0.
        Assert.Equal(1, PlayerPrefs.GetInt("lstgmwn"));
    }

    [Fact]
    public void PlayLevelIsLostWhenTheMovesRunOut()
    {
        StartEditor();
        Play(5, 1, (3, 8, Block.BlockType.BlockCollect));
        // The pref is set to 1 first, so the 0 read after the shot can only come from the loss.
        PlayerPrefs.SetInt("lstgmwn", 1);
        ShootUp();
        Assert.Contains(StandIn.Logs, l => l.StartsWith("BrickShooter level 5 lost"));
        Assert.Equal(0, PlayerPrefs.GetInt("lstgmwn"));
    }

    [Fact]
    public void LevelWithoutCollectBlocksIsWonByScore()
    {
        StartEditor();
        // The level holds only an ordinary block, so collectBlocks stays at zero and the level is
        // won once Score reaches maxScore.
        Play(5, 5, (3, 0, Block.BlockType.Block));
        for (int i = 0; i < 4 && !Over(); i++)
            ShootUp();
        Assert.True(GameHandler.instance.Score >= GameHandler.instance.maxScore);
        Assert.Contains(StandIn.Logs, l => l.StartsWith("BrickShooter level 5 won"));
    }

    [Fact]
    public void AreaBlockClearsTheBlocksAroundIt()
    {
        StartEditor();
        // An Area9 block at (3, 0) has ordinary blocks one step away at (2, 0), (3, 1) and (4, 1),
        // and another two columns away at (5, 0).
        Play(5, 5, (3, 0, Block.BlockType.Area9), (2, 0, Block.BlockType.Block), (4, 1, Block.BlockType.Block),
            (3, 1, Block.BlockType.Block), (5, 0, Block.BlockType.Block), (0, 6, Block.BlockType.BlockCollect));
        var area = Board.instance.GetBlock(3, 0);
        for (int i = 0; i < 3 && area.lives > 0; i++)
            ShootUp();
        Assert.Equal(0, area.lives);
        Assert.All(new[] { (2, 0), (4, 1), (3, 1) }, c => Assert.True(Board.instance.GetBlock(c.Item1, c.Item2).lives <= 0));
        // The block at (5, 0) lies outside the area and keeps its lives.
        Assert.True(Board.instance.GetBlock(5, 0).lives > 0);
    }

    [Fact]
    public void GiftsAddAMoveAndABallToTheLauncher()
    {
        StartEditor();
        // Twelve gift cells fill rows 4 and 5 of every column but 3, and their random gift types
        // are checked to include at least one ExtraMove.
        var others = new[] { 0, 1, 2, 4, 5, 6 }.SelectMany(x => new[] { (x, 4), (x, 5) }).ToArray();
        Play(5, 9, others.Select(c => (c.Item1, c.Item2, Block.BlockType.BlockGift))
            .Concat(new[] { (3, 0, Block.BlockType.BlockGift), (3, 1, Block.BlockType.BlockGift), (0, 6, Block.BlockType.BlockCollect) }).ToArray());
        Assert.Contains(BlockGift.GiftType.ExtraMove, others.Select(c => Board.instance.GetBlock(c.Item1, c.Item2).GetComponent<BlockGift>().giftType));
        // The two gifts in column 3 are set by hand, so the outcome of the shots does not depend
        // on chance.
        Board.instance.GetBlock(3, 0).GetComponent<BlockGift>().giftType = BlockGift.GiftType.ExtraMove;
        Board.instance.GetBlock(3, 1).GetComponent<BlockGift>().giftType = BlockGift.GiftType.Projectile2;
        int shots = 0;
        for (; shots < 6 && Board.instance.GetBlock(3, 1).lives > 0; shots++)
            ShootUp();
        Assert.Equal(0, Board.instance.GetBlock(3, 0).lives);
        // Each shot costs a move and the ExtraMove gift returns one, so after 3 shots 9 - 3 + 1 =
        // 7 moves remain.
        Assert.Equal(9 - shots + 1, GameHandler.instance.Moves);
        Assert.Equal(4, Shooter.instance.Projectiles.Count);
    }

    [Fact]
    public void BotPlaysEachLevelTenTimesAndWritesTheAverageMoves()
    {
        StartEditor();
        // Levels 5, 6 and 7 are given copies of level 1.
        foreach (var level in new[] { 5, 6, 7 })
            File.Copy(LevelFile(1), LevelFile(level));
        Run("set Bot active true", "set Editor BotLevelStart 5", "set Editor BotLevelCount 2", "click Bot BotPlay");
        // Polls once per simulated second, up to 300 times, for the exact log line "BOT Finish ".
        for (int i = 0; i < 300 && !StandIn.Logs.Contains("BOT Finish "); i++)
            Run("seconds 1");
        foreach (var level in new[] { 5, 6 })
        {
            var line = StandIn.Logs.Single(l => l.StartsWith("BOT Level " + level + " "));
            var moves = JSON.Parse(File.ReadAllText(LevelFile(level)))["rules"]["moves"].Value;
            // Each bot level line ends with the average moves, which must equal the move count
            // written back to that level's file.
            Assert.EndsWith(" avrg " + moves, line);
        }
        // Twenty game results are logged in all, ten for each of levels 5 and 6.
        Assert.Equal(20, StandIn.Logs.Count(l => l.StartsWith("BrickShooter level")));
    }
}
