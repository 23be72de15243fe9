/*
 * Builds the blast game scene, reuses it for MatchThreeGame, and builds the screenshot scene.
 * BlastPiece gives a PlayObject a sprite renderer and three blank boost sprites. It prepares both
 * the board's piece prefab and the pieces placed directly in the screenshot sets.
 */
using BlockBlast;
using BlockBlast.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The blast game: the board, its objectives, the intro panel and the moves, score and objectives texts.</summary>
    public static void BlockBlastGame()
    {
        AddReferanceHandler();
        // The handler, board and objectives all sit on one Game object.
        var game = Art.Go("Game", null, typeof(GameHandler), typeof(Board), typeof(LevelObjectives));
        var board = game.GetComponent<Board>();
        board.TilePrefab = Art.Prefab("Tile", typeof(SpriteRenderer), typeof(Tile));
        // The board copies this prefab for each piece; the tile prefab carries only a renderer and
        // Tile.
        board.PlayObjectPrefab = BlastPiece(Art.Prefab("PlayObject"));
        var canvas = Art.Ui("Canvas");
        var panel = Art.Ui("StartObjectivesPanel", canvas.transform, typeof(UIStartObjectivesPanel));
        // Objective entries are placed under the panel's Objectives child.
        panel.GetComponent<UIStartObjectivesPanel>().objectiveParent = (RectTransform)Art.Ui("Objectives", panel.transform).transform;
        var info = Art.Ui("Info", canvas.transform, typeof(UIGameInfo)).GetComponent<UIGameInfo>();
        info.MovesText = Art.Ui("Moves", info.transform, typeof(Text)).GetComponent<Text>();
        info.ScoreText = Art.Ui("Score", info.transform, typeof(Text)).GetComponent<Text>();
        info.ObjectivesText = Art.Ui("ObjectivesLeft", info.transform, typeof(Text)).GetComponent<Text>();
    }

    /// <summary>The editor of match-three levels plays them in the same game.</summary>
    public static void MatchThreeGame()
    {
        BlockBlastGame();
    }

    /// <summary>ScreenShotCreator: three texts and two sets of tiles to choose from.</summary>
    public static void ScreenShots()
    {
        AddReferanceHandler();
        var creator = Art.Go("ScreenShotCreator", null, typeof(ScreenShotCreator)).GetComponent<ScreenShotCreator>();
        var colors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.white, Color.black };
        for (int i = 1; i <= 6; i++)
            typeof(ScreenShotCreator).GetField("ColorSet" + i).SetValue(creator, new[] { colors[i - 1], colors[i % 6], colors[(i + 1) % 6] });
        creator.TextsParent = Art.Ui("Texts").transform;
        for (int i = 0; i < 3; i++)
        {
            var text = Art.Ui("Text" + i, creator.TextsParent);
            foreach (var part in new[] { "Afront", "Aback", "Bfront", "Bback" })
                Art.Ui(part, text.transform, typeof(Text), typeof(Outline));
            // Texts and sets start hidden.
            text.SetActive(false);
        }
        creator.SetsParent = Art.Go("Sets").transform;
        for (int i = 0; i < 2; i++)
        {
            var set = Art.Go("Set" + i, creator.SetsParent);
            for (int j = 0; j < 3; j++)
            {
                var tile = Art.Go("Tile" + j, set.transform, typeof(SpriteRenderer), typeof(Tile));
                // The three tiles sit 0.6 units apart along x: at 0, 0.6 and 1.2.
                tile.transform.localPosition = new Vector3(j * 0.6f, 0, 0);
                var piece = BlastPiece(Art.Go("PlayObject", tile.transform)).GetComponent<PlayObject>();
                // Tile j gets main type 2j (0, 2, 4) and colour j+1 (1, 2, 3).
                piece.MainType = (PlayObject.PlayObjectType)(j * 2);
                piece.SubType = (PlayObject.PlayObjectColor)(j + 1);
            }
            set.SetActive(false);
        }
    }

    static GameObject BlastPiece(GameObject go)
    {
        go.AddComponent<SpriteRenderer>();
        var piece = go.AddComponent<PlayObject>();
        piece.BoostSprites = new Sprite[3];
        for (int i = 0; i < 3; i++)
            piece.BoostSprites[i] = Art.Blank();
        return go;
    }
}
