/*
 * Plays hand-built levels in the game scenes and checks moves, score, objectives, tiles and the
 * saved win flag. Level builds a level's JSON in the same shape as the editors save it; Play puts
 * it in GameHandler.LevelJson before the scene starts, then routes OnGameOver into the static
 * result and counts OnCanClick in clicks, both reset on every Play. Tap presses one board cell and
 * then lets two seconds pass, so animations and refills settle before the test looks.
 */
using System;
using System.Globalization;
using System.Linq;
using BlockBlast;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BlastGameTests
{
    /// <summary>A level as the editors save it; cell(x, y) gives each cell's type, objs are (type, count, types).</summary>
    static JSONClass Level(int moves, int colors, Func<int, int, int> cell, params (int type, int count, int types)[] objs)
    {
        var json = new JSONClass();
        json["tm"] = "0";
        // Keys run 0 to 80 with X = i / 9 and Y = i % 9; key 10 is cell (1, 1).
        for (int i = 0; i < 81; i++)
        {
            json["board"][i.ToString()]["X"] = (i / 9).ToString();
            json["board"][i.ToString()]["Y"] = (i % 9).ToString();
            json["board"][i.ToString()]["M"] = cell(i / 9, i % 9).ToString();
        }
        // Each tuple becomes an objective keyed "0", "1" and so on, always switched on and with
        // main and sub type 0.
        for (int i = 0; i < objs.Length; i++)
        {
            var o = json["objs"][i.ToString()];
            o["IsOn"] = "1";
            o["ObjectiveType"] = objs[i].type.ToString();
            o["mainType"] = "0";
            o["subType"] = "0";
            o["TotalCount"] = objs[i].count.ToString();
            o["TotalTypes"] = objs[i].types.ToString();
        }
        json["rules"]["score"] = "100";
        json["rules"]["colors"] = colors.ToString();
        json["rules"]["moves"] = moves.ToString();
        // The JSON is written out as text and parsed again before it is returned.
        return JSON.Parse(json.ToString()).AsObject;
    }

    static bool? result;
    static int clicks;

    static GameHandler Play(JSONClass level, string scene = "BlockBlastGame")
    {
        // Must be set before Host.Start, so the level is already in place when the scene loads.
        GameHandler.LevelJson = level;
        Host.Start(scene, TestAssets.Copy());
        result = null;
        clicks = 0;
        GameHandler.instance.OnGameOver += win => result = win;
        GameHandler.instance.OnCanClick += () => clicks++;
        return GameHandler.instance;
    }

    static void Tap(int x, int y)
    {
        // Cell (4, 4) is at screen 360, 640 and each cell is 76.8 px apart, so cell (0, 0) is at
        // 52.8, 332.8; the invariant culture keeps a decimal point in the command.
        Host.Exec(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", 360 + (x - 4) * 76.8, 640 + (y - 4) * 76.8));
        Host.Exec("press");
        Host.Exec("frames 1");
        Host.Exec("release");
        Host.Exec("seconds 2");
    }

    static Tile At(int x, int y) { return Board.instance.BoardTiles[x][y]; }

    [Fact]
    public void LevelIsWonByTappingAGroupOnTheLastMove()
    {
        // One move, one colour, every cell type 1 and an objective of 30 pieces of type 1, in the
        // match-three scene.
        var game = Play(Level(1, 1, (x, y) => 1, (1, 30, 1)), "MatchThreeGame");
        // A tap before the game first allows clicks does nothing: the move is not spent and no
        // click was allowed yet.
        Tap(4, 4);
        Assert.Equal(1, game.MaxMoves);
        Assert.Equal(0, clicks);
        Host.Exec("seconds 3");
        Assert.Equal(1, clicks);
        Tap(4, 4);
        Assert.True(result);
        // The win is saved under lstgmwn as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("lstgmwn"));
        Assert.Equal(0, game.MaxMoves);
        // This blast scores 800.
        Assert.Equal(800, game.ScoreMade);
        Assert.True(LevelObjectives.instance.AnalizedObjectives.Single().IsCompleted());
        // The blast leaves a bomb at cell (4, 0), and every tile is filled again.
        Assert.Equal(PlayObject.PlayObjectType.Bomb, At(4, 0).GetMainObject().MainType);
        Assert.All(Board.instance.BoardTiles.SelectMany(c => c), t => Assert.NotNull(t.GetMainObject()));
    }

    [Fact]
    public void LevelIsLostWhenTheMovesRunOut()
    {
        // A goal of 1000 pieces cannot be met, so tapping on the only move loses and stores 0
        // under lstgmwn.
        Play(Level(1, 1, (x, y) => 1, (1, 1000, 1)));
        Host.Exec("seconds 3");
        Tap(0, 0);
        Assert.False(result);
        Assert.Equal(0, PlayerPrefs.GetInt("lstgmwn"));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void FiveInARowMakeAMissileThatFiresWhenTapped()
    {
        // Five type-1 pieces lie along row 0 at x 0 to 4; every other cell is 0.
        var game = Play(Level(5, 1, (x, y) => y == 0 && x < 5 ? 1 : 0, (1, 1000, 1)));
        Host.Exec("seconds 3");
        Tap(0, 0);
        var missile = At(0, 0).GetMainObject().MainType;
        Assert.Contains(missile, new[] { PlayObject.PlayObjectType.Horizontal, PlayObject.PlayObjectType.Vertical });
        // The first tap scores 40, turns the tapped piece into a missile and leaves normal pieces
        // on the other four cells.
        Assert.Equal(40, game.ScoreMade);
        Assert.Equal(Enumerable.Range(1, 4).Select(x => PlayObject.PlayObjectType.Normal), Enumerable.Range(1, 4).Select(x => At(x, 0).GetMainObject().MainType));
        Tap(0, 0);
        // Firing the missile brings the score to 90 if it is horizontal and 50 if it is vertical,
        // and the two taps have spent 2 of the 5 moves.
        Assert.Equal(missile == PlayObject.PlayObjectType.Horizontal ? 90 : 50, game.ScoreMade);
        Assert.Equal(PlayObject.PlayObjectType.Normal, At(0, 0).GetMainObject().MainType);
        Assert.Equal(3, game.MaxMoves);
    }

    [Fact]
    public void ObstaclesBreakNextToABlastAndCountTheirObjectives()
    {
        // Row 0: jelly, piece, ice cover, piece, box; an ice block above (1,0), a key above the jelly, a cloud above (3,0).
        int[,] cells = { { 9, 13 }, { 1, 8 }, { 10, 0 }, { 1, 12 }, { 7, 0 } };
        // Objectives of types 0, 2, 3 and 4, each needing one.
        var game = Play(Level(5, 1, (x, y) => x < 5 && y < 2 ? cells[x, y] : 0, (0, 1, 1), (2, 1, 0), (3, 1, 0), (4, 1, 0)));
        Host.Exec("seconds 3");
        Tap(4, 0);
        // Tapping the box at (4, 0) spends no move.
        Assert.Equal(5, game.MaxMoves);
        // One blast of the piece at (1, 0) breaks the obstacles around it, completes all four
        // objectives and spends one move.
        Tap(1, 0);
        Assert.True(result);
        Assert.Equal(4, game.MaxMoves);
        Assert.False(At(0, 0).IsContainJelly());
        Assert.Equal(Tile.TileCover.Non, At(2, 0).Cover);
        Assert.Equal(Tile.TileCover.Non, At(3, 1).Cover);
        Assert.All(new[] { At(0, 0), At(1, 0), At(1, 1), At(2, 0), At(3, 0), At(3, 1), At(4, 0) }, t => Assert.Equal(PlayObject.PlayObjectType.Normal, t.GetMainObject().MainType));
    }

    [Fact]
    public void BotCollectsTheColourOfALevelsOnlyObjectiveEveryMove()
    {
        Host.Start("BlockBlastBuilder", TestAssets.Copy());
        Host.Exec("set BotTester Activate true");
        // The level is set only after the bot is switched on, and the game scene is loaded from
        // the builder scene.
        GameHandler.LevelJson = Level(8, 2, (x, y) => 1, (1, 1000, 1));
        Host.Exec("load BlockBlastGame");
        var left = new System.Collections.Generic.List<int>();
        GameHandler.instance.OnCanClick += () => left.Add(LevelObjectives.instance.AnalizedObjectives.Single().Left);
        GameHandler.instance.OnGameOver += win => left.Add(LevelObjectives.instance.AnalizedObjectives.Single().Left);
        Host.Exec("frames 300");
        Assert.Contains("bot finish", StandIn.Logs);
        // Expects nine readings of the objective's remaining count, each strictly lower than the
        // one before.
        Assert.Equal(9, left.Count);
        Assert.All(left.Zip(left.Skip(1)), pair => Assert.True(pair.Second < pair.First));
    }

    [Fact]
    public void ScreenShotCreatorShowsATextAndASetWithoutRepeats()
    {
        Host.Start("ScreenShots", TestAssets.Copy());
        Host.Exec("frames 1");
        var creator = ScreenShotCreator.instance;
        var text = creator.mTextHolder;
        var set = creator.mSetHolder;
        // Exactly one text under TextsParent is active.
        Assert.Single(creator.TextsParent.Cast<Transform>(), t => t.gameObject.activeSelf);
        Assert.True(set.gameObject.activeSelf);
        // The two front texts of the shown text get different colours.
        var front = text.FindChild("Afront").GetComponent<UnityEngine.UI.Text>().color;
        Assert.NotEqual(front, text.FindChild("Bfront").GetComponent<UnityEngine.UI.Text>().color);
        // Pieces start with no sprite and all have one after a second; the third tile of the
        // second set must show the box sprite.
        Assert.Null(set.GetComponentInChildren<PlayObject>().GetComponent<SpriteRenderer>().sprite);
        Host.Exec("seconds 1");
        foreach (var tile in creator.SetsParent.GetComponentsInChildren<Tile>(true))
            Assert.NotNull(tile.GetMainObject().GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(ReferanceHandler.instance.Box, creator.SetsParent.GetChild(1).GetChild(2).GetComponentInChildren<PlayObject>().GetComponent<SpriteRenderer>().sprite);
        // With test set, one frame must replace both holders and hide the old set.
        Host.Exec("set ScreenShotCreator test true");
        Host.Exec("frames 1");
        Assert.NotSame(text, creator.mTextHolder);
        Assert.NotSame(set, creator.mSetHolder);
        Assert.False(set.gameObject.activeSelf);
    }
}
