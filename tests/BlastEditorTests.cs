/*
 * Drives the level-editor scenes of two game variants through the host's text commands and checks
 * the editor's grid, its selection and the JSON level files it writes. Start copies the data into
 * a fresh folder, keeps that folder in the static dir and returns the scene's editor component as
 * dynamic, so every later Read, Write and folder check depends on Start having run first in the
 * same test. Each test then moves the mouse, presses keys, sets fields and clicks editor methods,
 * and asserts on the cells, the saved files or the game the editor launches.
 */
using System.IO;
using System.Linq;
using BlockBlast;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BlastEditorTests
{
    /// <summary>
    /// Folder prefix for the block-blast level folders (raw, prosseced, botcompleted,
    /// readyforreview) inside the copied data; the match-three cases use their own folder instead.
    /// </summary>
    const string Res = "BlockBlast/Resources/";
    /// <summary>
    /// Root of the current test's data copy; it is replaced by every Start, so tests never see
    /// files written by another test.
    /// </summary>
    static string dir;

    /// <summary>Starts an editor scene on a fresh copy of the data (the level folders ship in it).</summary>
    static dynamic Start(string scene)
    {
        dir = TestAssets.Copy();
        Host.Start(scene, dir);
        Run("frames 2");
        return Part("Editor");
    }

    /// <summary>
    /// Takes the last component on the object at the path and returns it as dynamic, so tests reach
    /// editor members without naming the component's type for each scene.
    /// </summary>
    static dynamic Part(string path) { return Host.Find(path).GetComponents<Component>().Last(); }

    static void Run(params string[] lines)
    {
        // A command passes only when the host replies with an empty string, so any other reply
        // fails the test at that exact command.
        foreach (var line in lines)
            Assert.Equal("", Host.Exec(line));
    }

    /// <summary>Drags a box from cell (x0, y0) to cell (x1, y1); cell (x, y) is at screen 80 + 70x, 360 + 70y.</summary>
    static void Box(int x0, int y0, int x1, int y1)
    {
        // Press and release sit 30 px outside the two corner cells, so the box encloses their
        // points; for Box(2, 2, 3, 3) the press is at 190, 470 and the release at 320, 600, around
        // cells at 220, 500 and 290, 570, and the frames between the steps give the input time to
        // see each one.
        Run($"mouse {50 + 70 * x0} {330 + 70 * y0}", "press", "frames 1", $"mouse {110 + 70 * x1} {390 + 70 * y1}", "frames 1", "release", "frames 3");
    }

    /// <summary>
    /// Sets the text of the named input field under Canvas/Fields; a number is written in its
    /// default string form.
    /// </summary>
    static void Field(string name, object text) { Run($"set Canvas/Fields/{name} text {text}"); }

    static JSONClass Read(string file) { return JSON.Parse(File.ReadAllText(Path.Combine(dir, file))).AsObject; }

    static void Write(string file, JSONNode json) { File.WriteAllText(Path.Combine(dir, file), json.ToString()); }

    /// <summary>
    /// Cells are stored column by column, nine per column, so cell (4, 4) is AllCells[40].
    /// </summary>
    static int M(dynamic editor, int x, int y) { return editor.AllCells[x * 9 + y].MainType; }

    /// <summary>The selected cells as grid indexes, x * 9 + y.</summary>
    static int[] Selected(dynamic input)
    {
        return ((System.Collections.IEnumerable)input.SelectedCells).Cast<dynamic>().Select(c => (int)(c.IndexX * 9 + c.IndexY)).ToArray();
    }

    [Theory]
    [InlineData("BlockBlastBuilder")]
    [InlineData("MatchThreeBuilder")]
    public void GridTakesBoxAndClickSelectionAndTypes(string scene)
    {
        var editor = Start(scene);
        var input = Part("Input");
        // The grid is 9 by 9.
        Assert.Equal(81, editor.AllCells.Count);
        Box(0, 0, 8, 8);
        Assert.Equal(81, input.SelectedCells.Count);
        // With all 81 cells selected, main type 1 goes to the whole board; cell (4, 4) is later
        // checked to still hold it.
        Run("click Editor SetCellMainTypeOnClick 1");
        Box(2, 2, 3, 3);
        // A new box replaces the earlier selection instead of adding to it, leaving just the four
        // cells (2,2), (2,3), (3,2) and (3,3).
        Assert.Equal(4, input.SelectedCells.Count);
        Run("click Editor SetCellMainTypeOnClick 7", "click Editor SetCellSubTypeOnClick 2");
        // Cell (2, 3), index 21, lies inside the second box, so it gets main type 7 and sub type
        // 2.
        var cell = editor.AllCells[2 * 9 + 3];
        Assert.Equal(2, cell.SubType);
        Assert.Same(ReferanceHandler.instance.Box, cell.main.sprite);
        Assert.True(cell.front.gameObject.activeSelf);
        Assert.True(cell.SelectedIndicator.activeSelf);
        Assert.Equal(1, M(editor, 4, 4));

        // A click without Shift starts a new selection, so the cells of the earlier box lose their
        // indicators.
        editor.AllCells[0].OnClick();
        Assert.False(cell.SelectedIndicator.activeSelf);
        // Holding LeftShift while clicking cell 80 adds it to the selection, which then holds
        // cells 0 and 80.
        Run("frames 1", "key LeftShift down", "frames 1");
        editor.AllCells[80].OnClick();
        Run("frames 1", "key LeftShift up", "click Editor SetCellMainTypeOnClick 0", "click Editor SetCellSubTypeOnClick 3");
        Assert.Equal(new[] { 0, 80 }, Selected(input));
        // The sub type stays 0 on a cell whose main type is 0, even though sub type 3 was clicked
        // afterwards.
        Assert.Equal(0, editor.AllCells[80].SubType);
        Assert.Equal(new Color(.5f, .5f, .5f, .2f), editor.AllCells[80].main.color);

        // A cell clicked on release, before or after the input's Update, drops the box of that press.
        Run("mouse 50 330", "press", "frames 1", "release");
        editor.AllCells[5].OnClick();
        Run("frames 3");
        // The box outline stays hidden, since the cell click dropped the box of that press.
        Assert.False(input.lines[0].gameObject.activeSelf);
        Run("press", "frames 1", "release", "frames 1");
        // This time the click comes after an extra frame, and the selection must still end up as
        // this one cell.
        editor.AllCells[6].OnClick();
        Run("frames 3");
        Assert.Equal(new[] { 6 }, Selected(input));
    }

    [Theory]
    [InlineData("BlockBlastBuilder", "JsonBlockBlast/")]
    [InlineData("MatchThreeBuilder", "JsonMatchThreeA/")]
    public void LevelIsSavedWithItsObjectivesLoadedBackAndPlayed(string scene, string folder)
    {
        var editor = Start(scene);
        Box(0, 0, 8, 8);
        Run("click Editor SetCellMainTypeOnClick 1");
        // The level number field picks the file name, here level4.txt.
        Field("Level", 4);
        Run("click Editor SaveLevel 0");
        // Objective "1" is written switched on, with its type count copied from the Objectives
        // panel's colour-types field.
        var color = Read(folder + "level4.txt")["objs"]["1"];
        Assert.Equal("1", color["IsOn"].Value);
        Assert.Equal(Part("Objectives").CollectColorTypesInput.text, color["TotalTypes"].Value);
        // Box(1, 1, 2, 1) selects cells (1, 1) and (2, 1), indexes 10 and 19, which get main type
        // 9.
        Box(1, 1, 2, 1);
        Run("click Editor SetCellMainTypeOnClick 9");

        Field("CollectColorTypesInput", 2);
        Field("CollectColorTypesCount", 15);
        Field("DestroyBoxInput", 4);
        // Switches the ice toggle on before saving level 5.
        Run("set Canvas/Fields/DestroyIceToggle isOn true");
        Field("Moves", 12);
        Field("Level", 5);
        Run("click Editor SaveLevel 0");
        var level = Read(folder + "level5.txt");
        Assert.Equal("0", level["tm"].Value);
        Assert.Equal("12", level["rules"]["moves"].Value);
        // Board key "10" is cell (1, 1), since 1 * 9 + 1 = 10.
        Assert.Equal("9", level["board"]["10"]["M"].Value);
        // Only objectives 1, 3 and 4 are saved as switched on.
        Assert.Equal(new[] { "0", "1", "0", "1", "1" }, Enumerable.Range(0, 5).Select(i => level["objs"][i.ToString()]["IsOn"].Value));
        Assert.Equal(new[] { "15", "4", "2" }, new[] { "1", "3", "4" }.Select(i => level["objs"][i]["TotalCount"].Value));

        // The board and all four fields are reset before loading, so every value checked after
        // LoadLevel must have come from the file.
        Box(0, 0, 8, 8);
        Run("click Editor SetCellMainTypeOnClick 0");
        foreach (var name in new[] { "CollectColorTypesInput", "CollectColorTypesCount", "DestroyBoxInput", "Moves" })
            Field(name, 0);
        Run("click Editor LoadLevel");
        Assert.Equal(9, M(editor, 1, 1));
        Assert.Equal(1, M(editor, 8, 8));
        Assert.Equal(new[] { "2", "15", "4", "12" }, new[] { "CollectColorTypesInput", "CollectColorTypesCount", "DestroyBoxInput", "Moves" }
            .Select(n => Host.Find("Canvas/Fields/" + n).GetComponent<UnityEngine.UI.InputField>().text));
        // After the load the ice toggle is off, although it was on when level 5 was saved.
        Assert.False(Host.Find("Canvas/Fields/DestroyIceToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);

        Run("click Editor PlayLevel", "frames 2");
        // PlayLevel opens the game on the level just loaded, which takes its 12 moves from the
        // saved rules.
        Assert.Equal(12, GameHandler.instance.MaxMoves);
        Assert.Equal(4, LevelObjectives.instance.AnalizedObjectives.Count);
    }

    [Theory]
    [InlineData("BlockBlastBuilder", "JsonBlockBlast/")]
    [InlineData("MatchThreeBuilder", "JsonMatchThreeA/")]
    public void LevelLoadsWhenItsCellsAreNotInGridOrder(string scene, string folder)
    {
        var editor = Start(scene);
        // Sets cell (0, 0) to type 7 and cell (8, 7), index 79, to type 8; level 1 is saved, then
        // cell (8, 7) is cleared to 0.
        Box(0, 0, 0, 0);
        Run("click Editor SetCellMainTypeOnClick 7");
        Box(8, 7, 8, 7);
        Run("click Editor SetCellMainTypeOnClick 8", "click Editor SaveLevel 0", "click Editor SetCellMainTypeOnClick 0");
        var level = Read(folder + "level1.txt");
        var board = new JSONClass();
        // Rebuilds the board with its keys from 80 down to 0, so the loader has to place each cell
        // from its own entry rather than from its order in the file.
        for (int i = 80; i >= 0; i--)
            board.Add(i.ToString(), level["board"][i.ToString()]);
        level["board"] = board;
        Write(folder + "level1.txt", level);
        Run("click Editor LoadLevel");
        Assert.Equal(7, M(editor, 0, 0));
        Assert.Equal(8, M(editor, 8, 7));
        // A neighbour of a loaded cell stays 0, so nothing was put in the wrong place.
        Assert.Equal(0, M(editor, 7, 8));
    }

    [Theory]
    [InlineData("BlockBlastBuilder", Res + "raw/", Res + "botcompleted/sorted/", Res + "botcompleted/sorted/saved/")]
    [InlineData("MatchThreeBuilder", "JsonMatchThreeA/", "JsonMatchThreeA/", "JsonMatchThreeA/")]
    public void RawAndBotCheckedLevelsUseTheirFoldersAndBotMoves(string scene, string raw, string sorted, string saved)
    {
        Start(scene);
        // With CreateRaw on, the save goes to the raw folder.
        Run("set Editor CreateRaw true", "click Editor SaveLevel 0");
        var level = Read(raw + "level1.txt");
        // Adds bot results (least moves 17, least score 900) and writes the level as level 2 in
        // the folder the bot-checked load reads from.
        level["bd"]["minm"] = "17";
        level["bd"]["mins"] = "900";
        Write(sorted + "level2.txt", level);
        Field("Level", 2);
        // BCS makes LoadLevel read from the bot-checked folder.
        Run("set Editor BCS true", "click Editor LoadLevel");
        Run("click Editor SaveLevel 0");
        // The saved moves are one below the bot's least moves (17 gives 16), and the score equals
        // its least score.
        Assert.Equal("16", Read(saved + "level2.txt")["rules"]["moves"].Value);
        Assert.Equal("900", Read(saved + "level2.txt")["rules"]["score"].Value);
    }

    [Theory]
    [InlineData("BlockBlastBuilder", Res + "raw/")]
    [InlineData("MatchThreeBuilder", "JsonMatchThreeA/")]
    public void CreateRawLevelsRewritesLevelsOneTo203(string scene, string folder)
    {
        Start(scene);
        Box(0, 0, 0, 0);
        Run("click Editor SetCellMainTypeOnClick 7", "set Editor CreateRaw true");
        Field("Level", 3);
        // CreateRawLevels runs over 205 frames and must leave exactly 203 level files in the
        // folder.
        Run("click Editor SaveLevel 0", "click Editor SetCellMainTypeOnClick 0", "click Editor CreateRawLevels", "frames 205");
        Assert.Equal(203, Directory.GetFiles(Path.Combine(dir, folder), "*.txt").Length);
        // Levels 3 and 203 must hold type 7 in cell 0 and level 2 type 0, although the grid itself
        // was reset to 0 before the rewrite.
        Assert.Equal("7", Read(folder + "level3.txt")["board"]["0"]["M"].Value);
        Assert.Equal("7", Read(folder + "level203.txt")["board"]["0"]["M"].Value);
        Assert.Equal("0", Read(folder + "level2.txt")["board"]["0"]["M"].Value);
    }

    [Fact]
    public void BotPlaysRawLevelsAndBatchJobsFilterAndRenumberThem()
    {
        Start("BlockBlastBuilder");
        Box(0, 0, 8, 8);
        Run("click Editor SetCellMainTypeOnClick 1", "set Editor CreateRaw true");
        Field("CollectColorTypesInput", 1);
        Field("CollectColorTypesCount", 500);
        foreach (var moves in new[] { 13, 12 })
        {
            Field("Moves", moves);
            // Level 1 is saved with 13 moves and level 2 with 12, since the level number is 14
            // minus the moves.
            Field("Level", 14 - moves);
            Run("click Editor SaveLevel 0");
        }
        // The bot plays the two levels starting at level 1.
        Run("set Editor BotLevelStart 1", "set Editor BotLevelCount 2", "click Editor StartBotPlay");
        // Polls in steps of 50 frames, at most 10000 frames, until the bot logs that it has
        // finished.
        for (int i = 0; i < 200 && !StandIn.Logs.Contains("bot finish"); i++)
            Run("frames 50");
        Assert.Contains("bot finish", StandIn.Logs);
        foreach (var moves in new[] { 13, 12 })
        {
            var bd = Read(Res + "prosseced/level" + (14 - moves) + ".txt")["bd"];
            var values = new[] { "minm", "maxm", "avm", "mins", "avs", "maxs" }.Select(k => int.Parse(bd[k].Value)).ToArray();
            // Least, most and average moves must all equal the level's move count.
            Assert.Equal(new[] { moves, moves, moves }, values.Take(3));
            // Least, average and most scores must be positive and in that order.
            Assert.True(values[3] > 0 && values[3] <= values[4] && values[4] <= values[5]);
            // The bot's results go only into the processed copy; the raw file gets no bd entry.
            Assert.DoesNotContain("bd", File.ReadAllText(Path.Combine(dir, Res + "raw/level" + (14 - moves) + ".txt")));
        }
        // Adds copies of processed level 1 with least moves 44 and 45, saved as level44 and
        // level45.
        foreach (var minm in new[] { 44, 45 })
        {
            var level = Read(Res + "prosseced/level1.txt");
            level["bd"]["minm"] = minm.ToString();
            Write(Res + "prosseced/level" + minm + ".txt", level);
        }
        Run("set BotTester moveLevels true", "frames 1");
        // Moving must keep level1 and level44 in botcompleted and nothing else.
        Assert.Equal(new[] { "level1.txt", "level44.txt" }, Directory.GetFiles(Path.Combine(dir, Res + "botcompleted"), "*.txt").Select(Path.GetFileName).OrderBy(f => f));
        Run("set BotTester sortLevels true", "frames 1");
        // Sorting renumbers the kept levels, so level 44's data becomes sorted level 2 and there
        // is no level 3.
        Assert.Equal("44", Read(Res + "botcompleted/sorted/level2.txt")["bd"]["minm"].Value);
        Assert.False(File.Exists(Path.Combine(dir, Res + "botcompleted/sorted/level3.txt")));

        foreach (var n in new[] { 1, 3, 5 })
        {
            // Three review folders, aaa1, aaa3 and aaa5, each get one level file (level99,
            // level297, level495) tagged with its folder number.
            Directory.CreateDirectory(Path.Combine(dir, Res + "readyforreview/aaa" + n));
            Write(Res + "readyforreview/aaa" + n + "/level" + (n * 99) + ".txt", JSON.Parse("{\"n\":\"" + n + "\"}"));
        }
        Run("set BotTester sortSavedLevels true", "frames 1");
        // Sorting saved levels gathers the three into readyforreview/sort as levels 31 to 33.
        Assert.Equal(new[] { "1", "3", "5" }, new[] { 31, 32, 33 }.Select(n => Read(Res + "readyforreview/sort/level" + n + ".txt")["n"].Value).OrderBy(s => s));
        Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, Res + "readyforreview/sort"), "*.txt").Length);

        // Counts board tiles whose main object is a horizontal or vertical missile.
        int Missiles() => Board.instance.BoardTiles.SelectMany(c => c).Count(t => t.GetMainObject() != null && t.GetMainObject().MainType is PlayObject.PlayObjectType.Horizontal or PlayObject.PlayObjectType.Vertical);
        var before = Missiles();
        Run("set BotTester randomMissles true", "frames 1");
        // randomMissles must add between 5 and 40 missiles to the board.
        Assert.InRange(Missiles() - before, 5, 40);
    }
}
