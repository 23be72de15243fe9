/*
 * Tests the bubble shooter editor, its play mode, the bot test, loading levels from a level server
 * and the level filtering commands. Each test runs on a fresh asset copy driven through Host
 * commands. Level builds the text of a level file with fixed score thresholds, move limits and a
 * grid of empty cells, and Write and Read move such texts between the test and the editor's
 * folders. Levels pass through JsonBubbles, Resources/JsonBblPreBot, JsonBblFilterA and
 * JsonBblAfterBot, and the tests read files in those folders to check each step. Editor must run
 * before Write or Read, since it sets the asset path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using BubbleShooter;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BubbleTests
{
    /// <summary>
    /// Asset root, to which the folder names passed to Write and Read, each starting and ending
    /// with "/", are appended directly.
    /// </summary>
    string assets;

    /// <summary>The editor on a fresh copy of the data, with the statics that outlive scenes cleared.</summary>
    LevelBuilderHandler Editor()
    {
        BotHandler.BotMoves = null;
        GameHandler.CurrentLevel = 0;
        LevelBuilderHandler.UserId = 0;
        assets = TestAssets.Copy();
        Host.Start("BubbleShooterBuilder", assets);
        // This command goes straight to Host.Exec, so its reply is not checked the way Run checks
        // replies.
        Host.Exec("frames 2");
        return LevelBuilderHandler.instance;
    }

    /// <summary>A level file: every grid cell empty but those given as "x,y,type".</summary>
    static string Level(int mmax, params string[] cells)
    {
        var json = new JSONClass();
        // Keys are added in this order, and a saved file is later compared with this text
        // character for character, so both the order and the string values matter.
        json["s3"] = "900"; json["s2"] = "600"; json["s1"] = "300";
        json["mmax"] = mmax.ToString(); json["mmin"] = "10";
        // x runs from 0 to 9 and y from 1 to 49, skipping x = 0 on odd rows: 490 - 25 = 465 empty
        // cells, the count the editor grid shows.
        for (int x = 0; x < 10; x++)
            for (int y = 1; y < 50; y++)
                if (x > 0 || y % 2 == 0) json["g"][x.ToString()][y.ToString()] = "0-0";
        foreach (var c in cells.Select(s => s.Split(',')))
            json["g"][c[0]][c[1]] = c[2] + "-0";
        return json.ToString();
    }

    void Write(string folder, int level, string text)
    {
        // With folder "/JsonBubbles/" and level 4 this writes <assets>/JsonBubbles/level4.txt.
        File.WriteAllText(Path.Combine(assets + folder, "level" + level + ".txt"), text);
    }

    JSONNode Read(string folder, int level)
    {
        return JSON.Parse(File.ReadAllText(Path.Combine(assets + folder, "level" + level + ".txt")));
    }

    static void Run(params string[] commands)
    {
        // Unlike the brick shooter tests, every reply here must be empty.
        foreach (var line in commands)
            Assert.Equal("", Host.Exec(line));
    }

    static void Drag(int x1, int y1, int x2, int y2)
    {
        // Press, move and release each get a frame, and three more frames let the selection
        // settle.
        Run($"mouse {x1} {y1}", "press", "frames 1", $"mouse {x2} {y2}", "frames 1", "release", "frames 3");
    }

    [Fact]
    public void EditorGridSliderSelectionTypesAndSplitRefusal()
    {
        Editor();
        var grid = LevelBuilderGrid.instance;
        // There are 500 slots, 10 by 50, and 465 of them hold cells; row 0 and column 0 of odd
        // rows stay empty, as the next two asserts show.
        Assert.Equal(500, grid.AllCells.Count);
        Assert.Equal(465, grid.AllCells.Count(c => c != null));
        Assert.Null(grid.GetCell(0, 1));
        Assert.Null(grid.GetCell(4, 0));
        // An inner cell such as (5, 4) has all six neighbours.
        Assert.Equal(6, grid.GetCell(5, 4).Neighbors.Count(n => n != null));

        Run("set Slider value 1");
        // At slider value 1 the ball parent moves to 560 + 42.5 * 34 = 2005, checked to two
        // decimals, and the slider is reset before the drag.
        Assert.Equal(560 + 42.5f * 34, grid.BallsParent.localPosition.y, 2);
        Run("set Slider value 0", "frames 1");

        Drag(100, 1170, 620, 1100);
        // The box from pixel (100, 1170) to (620, 1100) selects 19 cells.
        Assert.Equal(19, LevelBuilderMouseInput.instance.SelectedCells.Count);
        Run("click Editor SetCellMainTypeOnClick 2", "click Editor SetCellSubTypeOnClick 1");
        Assert.True(grid.GetCell(9, 2).MainType == 2 && grid.GetCell(9, 2).SubType == 1);
        Assert.True(grid.GetCell(1, 1).SelectedIndicator.activeSelf);

        // Selecting one cell directly replaces the box selection, which hides the indicator on (1,
        // 1).
        LevelBuilderMouseInput.instance.SelectCell(grid.GetCell(5, 11));
        Assert.False(grid.GetCell(1, 1).SelectedIndicator.activeSelf);
        Run("click Editor SetCellMainTypeOnClick 7", "click Editor SetCellSubTypeOnClick 2");
        // Sub type 2 is not applied to a cell of main type 7: its sub type stays 0 and "2" is the
        // last log line.
        Assert.Equal(0, grid.GetCell(5, 11).SubType);
        Assert.Equal("2", StandIn.Logs.Last());

        Run("set Level InputField.text 3", "click Editor OnClickSave");
        Assert.True(Host.Find("Message").activeSelf);
        Assert.Contains("seperated", Host.Find("Message/Text").GetComponent<UnityEngine.UI.Text>().text);
        // The save is refused: the message panel shows text containing "seperated" and no level 3
        // file is written.
        Assert.False(File.Exists(assets + "/JsonBubbles/level3.txt"));

        // A cell clicked on release, before or after the input's Update, drops the box of that press.
        var input = LevelBuilderMouseInput.instance;
        // SelectCell is called after the release but before the frames run, so the click falls
        // between the press and the input's next Update.
        Run("mouse 100 1170", "press", "frames 1", "release");
        input.SelectCell(grid.GetCell(5, 12));
        Run("frames 3");
        Assert.False(input.lines[0].gameObject.activeSelf);
        Run("press", "frames 1", "release", "frames 1");
        input.SelectCell(grid.GetCell(5, 13));
        Run("frames 3");
        // Only (5, 13) stays selected.
        Assert.Equal(new[] { grid.GetCell(5, 13) }, input.SelectedCells);
    }

    [Fact]
    public void SaveSaveLocalAndLoadRoundTrip()
    {
        Editor();
        Write("/JsonBubbles/", 4, Level(40, "5,1,3", "4,2,1", "5,3,9"));
        Run("set Level InputField.text 4", "click Editor OnClickLoad");
        var data = LevelBuilderHandler.Data;
        // Loading fills Data's thresholds and move limits from the file's s3, s2, s1, mmax and
        // mmin.
        Assert.Equal((900, 600, 300, 40, 10), (data.ScoreThree, data.ScoreTwo, data.ScoreOne, data.MovesMax, data.MovesMin));
        Assert.Equal(9, LevelBuilderGrid.instance.GetCell(5, 3).MainType);

        // Save writes to JsonBubbles and SaveLocal writes to Resources/Json, and the two level 5
        // files must match.
        Run("set Level InputField.text 5", "click Editor OnClickSave", "click Editor OnClickSaveLocal");
        var saved = Read("/JsonBubbles/", 5);
        Assert.Equal(Read("/Resources/Json/", 5).ToString(), saved.ToString());
        Assert.Equal("3-0", saved["g"]["5"]["1"].Value);
        // The saved move maximum is "100", not the 40 that was loaded.
        Assert.Equal("100", saved["mmax"].Value);

        Run("set Level InputField.text 4", "click Editor OnClickLoad");
        LevelBuilderHandler.Data.SaveToPath("/JsonBubbles/");
        // Reloading level 4 and writing it back yields exactly the text Level produced.
        Assert.Equal(Level(40, "5,1,3", "4,2,1", "5,3,9"), File.ReadAllText(assets + "/JsonBubbles/level4.txt"));
    }

    [Fact]
    public async System.Threading.Tasks.Task LoadWebStoresOnAndLoadsFromTheLevelServer()
    {
        // Binding port 0 lets the system pick a free port, and the listener is stopped so the
        // server process can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        var handler = Editor();
        // The server is given its URL and a storage folder inside the asset copy.
        var server = Process.Start(new ProcessStartInfo("dotnet")
            { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "LevelServer.dll"), url, assets + "/server" }, RedirectStandardOutput = true });
        try
        {
            using var client = new HttpClient();
            // Reading the first output line waits until the server announces it is listening.
            Assert.StartsWith("Level server on", server.StandardOutput.ReadLine());
            Run("set Editor Url " + url);
            Write("/JsonBubbles/", 6, Level(35, "2,1,4", "2,2,4"));
            // With FromWeb on, Data.Save sends the level to the server, which then returns the
            // same text at level/6.
            Run("set Level InputField.text 6", "click Editor OnClickLoad", "set Editor FromWeb true");
            LevelBuilderHandler.Data.Save();
            Assert.Equal(Level(35, "2,1,4", "2,2,4"), await client.GetStringAsync(url + "level/6"));

            Write("/JsonBubbles/", 5, Level(10));
            Run("set Level InputField.text 5", "click Editor OnClickLoad");
            // Level 5 is empty, so (2, 1) is type 0 before the web load.
            Assert.Equal(0, LevelBuilderGrid.instance.GetCell(2, 1).MainType);
            Run("set WebLevel InputField.text 6", "click Editor OnClickLoadWeb");
            Assert.True(handler.FromWeb);
            // Loading web level 6 replaces both the grid and Data with the server's copy.
            Assert.Equal(4, LevelBuilderGrid.instance.GetCell(2, 2).MainType);
            Assert.Equal(35, LevelBuilderHandler.Data.MovesMax);

            Run("set WebLevel InputField.text 7", "click Editor OnClickLoadWeb");
            // Level 7 was never stored, so the load logs " null level" and leaves the grid as it
            // was.
            Assert.Equal(" null level", StandIn.Logs.Last());
            Assert.Equal(4, LevelBuilderGrid.instance.GetCell(2, 2).MainType);
        }
        finally
        {
            // Kill(true) ends the server and its child processes even when an assert has failed.
            server.Kill(true);
        }
    }

    [Fact]
    public void CreateRawLevelsWritesConnectedLayoutsAboveLevel55()
    {
        var handler = Editor();
        // A start of 55 writes no file.
        Run("set Editor RawStart 55", "click Editor CreateRawLevels", "frames 10");
        Assert.Empty(Directory.GetFiles(assets + "/Resources/JsonBblPreBot/", "*.txt"));

        Run("set Editor RawStart 60", "set Editor RawCount 2", "click Editor CreateRawLevels", "frames 30");
        // RawStart 60 with RawCount 2 writes three levels, 60 to 62.
        Assert.Equal(new[] { "level60.txt", "level61.txt", "level62.txt" },
            Directory.GetFiles(assets + "/Resources/JsonBblPreBot/", "*.txt").Select(Path.GetFileName).OrderBy(f => f));
        for (int level = 60; level <= 62; level++)
        {
            // filePath points the editor's load at the folder of generated levels.
            handler.filePath = "/Resources/JsonBblPreBot/";
            Run("set Level InputField.text " + level, "click Editor OnClickLoad");
            // Each generated layout reports 1 from SearchUnconnectedBalls.
            Assert.Equal(1, LevelBuilderGrid.instance.SearchUnconnectedBalls());
        }
    }

    /// <summary>Blocks at (4..6, 1) hold (4,2) and (5,2) of colour 1; the block at (6,3) hangs from (5,2).</summary>
    static readonly string[] Hanging = { "4,1,7", "5,1,7", "6,1,7", "4,2,1", "5,2,1", "6,3,7" };

    [Fact]
    public void PlayPopsThreeDropsTheUnconnectedAndReturnsToTheEditor()
    {
        Editor();
        Write("/JsonBubbles/", 8, Level(20, Hanging));
        Run("set User InputField.text 2", "set Level InputField.text 8", "click Editor OnClickLoad", "click Editor PlayOnclick", "frames 2");
        var game = GameHandler.instance;
        // The moves text starts at the file's mmax of 20, and the shot colour is 1.
        Assert.Equal(("20", 1), (game.MovesText.text, game.ShotColor));

        // A shot from pixel (360, 900); 20 frames later one move has been used and seven sprite
        // renderers remain.
        Run("mouse 360 900", "press", "frames 2", "release", "frames 20");
        Assert.Equal(1, game.Moves);
        Assert.Equal(7, StandIn.AllComponents<SpriteRenderer>().Count());
        Run("frames 15");
        // After 15 more frames the score is 50 and 19 of the 20 moves are left.
        Assert.Equal(("50", "19"), (game.ScoreText.text, game.MovesText.text));
        Assert.Equal("won level 8 moves 1 score 50", StandIn.Logs.Last());
        Assert.Equal(1, PlayerPrefs.GetInt("lstgmwn"));
        // Winning logs the result, stores 1 under "lstgmwn", destroys the game and returns to the
        // editor.
        Assert.True(GameHandler.instance == null && LevelBuilderHandler.instance != null);
        // The editor grid shows the level as it was before play, with (5, 2) still type 1.
        Assert.Equal(1, LevelBuilderGrid.instance.GetCell(5, 2).MainType);
    }

    [Fact]
    public void AShotBouncesOffTheWallAFlatOneIsRefusedAndTheLastMoveWithoutAPopLoses()
    {
        Editor();
        Write("/JsonBubbles/", 9, Level(2, Hanging));
        Run("set User InputField.text 2", "set Level InputField.text 9", "click Editor OnClickLoad", "click Editor PlayOnclick", "frames 2");
        var game = GameHandler.instance;
        // The aim at (700, 130) is refused: no move is used and the game can still shoot.
        Run("mouse 700 130", "press", "frames 2", "release", "frames 2");
        Assert.True(game.Moves == 0 && game.CanShoot);
        Run("mouse 488 512", "press", "frames 2", "release", "frames 50");
        var balls = StandIn.AllComponents<SpriteRenderer>().Select(r => r.transform.position).ToList();
        Assert.Equal(8, balls.Count);
        // The shot aimed at (488, 512) comes to rest within 0.01 of (2, 4.075), with eight sprite
        // renderers present.
        Assert.Contains(balls, p => Vector3.Distance(p, new Vector3(2, 4.075f)) < 0.01f);
        // The second and last move, aimed the same way, pops nothing, so both texts read "0" and
        // the loss stores 0.
        Run("press", "frames 2", "release", "frames 50");
        Assert.Equal(("0", "0"), (game.ScoreText.text, game.MovesText.text));
        // The default of -1 tells a stored 0 apart from an unset key.
        Assert.Equal(0, PlayerPrefs.GetInt("lstgmwn", -1));
        Assert.NotNull(LevelBuilderHandler.instance);
    }

    [Fact]
    public void BotTestTurnsTenPlaysIntoTargetsAndChainsToTheLastLevel()
    {
        Editor();
        // Two filtered levels: 56 uses the Hanging layout and 57 has six balls of types 1 and 2.
        Write("/Resources/JsonBblFilterA/", 56, Level(100, Hanging));
        Write("/Resources/JsonBblFilterA/", 57, Level(100, "3,1,1", "4,1,2", "5,1,1", "6,1,2", "4,2,1", "5,2,2"));
        // The bot test starts at level 56 and runs for 300 frames.
        Run("set User InputField.text 3", "set Level InputField.text 56",
            "click Editor BotTestOnclick", "frames 300");
        // Ten bot plays of level 57 are recorded and logged as wins, and the editor comes back
        // with 57 in the Level field.
        Assert.Equal(10, BotHandler.BotMoves.Count);
        Assert.Equal(10, StandIn.Logs.Count(l => l.StartsWith("won level 57")));
        Assert.NotNull(LevelBuilderHandler.instance);
        Assert.Equal("57", LevelBuilderHandler.instance.LevelInputField.text);

        // Level 56's targets are written as mmax "5" and s3 "50".
        Assert.Equal(("5", "50"), (Read("/Resources/JsonBblAfterBot/", 56)["mmax"].Value, Read("/Resources/JsonBblAfterBot/", 56)["s3"].Value));
        var after = Read("/Resources/JsonBblAfterBot/", 57);
        int max = BotHandler.BotScores.Max(), min = BotHandler.BotScores.Min();
        // mmax is the lowest bot move count rounded down to a multiple of 5, plus 5: a minimum of
        // 3 gives 5, and a minimum of 7 gives 10.
        Assert.Equal((5 * (BotHandler.BotMoves.Min() / 5) + 5).ToString(), after["mmax"].Value);
        // s3 is the best score less a fifth of the spread, truncated: scores from 50 to 100 give
        // 100 - 10 = 90.
        Assert.Equal(((int)(max - (max - min) * 0.2f)).ToString(), after["s3"].Value);
        // The layout itself is copied unchanged.
        Assert.Equal("1-0", after["g"]["3"]["1"].Value);
        // The chain stops after 57, so no level 58 is written.
        Assert.False(File.Exists(assets + "/Resources/JsonBblAfterBot/level58.txt"));

        // A level played by hand afterwards is a plain reload: no targets written, no bot test.
        Write("/JsonBubbles/", 3, Level(20, Hanging));
        Run("set Level InputField.text 3", "click Editor OnClickLoad", "click Editor PlayOnclick", "frames 2",
            "mouse 360 900", "press", "frames 2", "release", "frames 40");
        Assert.Equal("won level 3 moves 1 score 50", StandIn.Logs.Last());
        Assert.False(File.Exists(assets + "/Resources/JsonBblAfterBot/level3.txt"));
        // BotTest is off again, and the grid was reloaded after play.
        Assert.False(GameHandler.BotTest);
        Assert.Equal(1, LevelBuilderGrid.instance.GetCell(5, 2).MainType);
    }

    [Fact]
    public void DelteBotLevelsFiltersAndDelteDuplicateLevelsInterleaves()
    {
        Editor();
        // The index is the level number, and the 0 skips level 3, so levels 0, 1, 2, 4 and 5 exist
        // with move maxima 44, 45, 70, 71 and 50.
        int[] moves = { 44, 45, 70, 0, 71, 50 };
        for (int i = 0; i < moves.Length; i++)
            if (moves[i] > 0) Write("/Resources/JsonBblAfterBot/", i, Level(moves[i]));
        Run("click Editor DelteBotLevels");
        // The kept levels are renumbered from 1 in their order, giving 45, 70 and 50; the levels
        // with 44 and 71 are dropped, so no level 4 is written.
        Assert.Equal(new[] { "45", "70", "50" }, Enumerable.Range(1, 3).Select(l => Read("/Resources/JsonBblFilterA/", l)["mmax"].Value));
        Assert.False(File.Exists(assets + "/Resources/JsonBblFilterA/level4.txt"));

        Write("/Resources/JsonBblFilterA/", 56, Level(1));
        Run("click Editor DelteDuplicateLevels");
        // Only the JsonBubbles files that exist among levels 56 to 63 are read, in level order.
        var made = Enumerable.Range(56, 8).Where(l => File.Exists(assets + "/JsonBubbles/level" + l + ".txt")).Select(l => Read("/JsonBubbles/", l)["mmax"].Value);
        // The level with mmax 1, from FilterA level 56, lands second, between 44 and 45.
        Assert.Equal(new[] { "44", "1", "45", "70" }, made);
    }
}
