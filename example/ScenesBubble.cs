/*
 * Builds the bubble shooter's level editor and game. The editor puts six components on one Editor
 * object and wires each to the canvas objects it needs: the grid to its cell prefab and slider,
 * the mouse input to four selection lines, the save component to a hidden message text and the
 * handler to its input fields. The game gives GameHandler a ball prefab, the shooter position and
 * the score and move texts.
 */
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The bubble editor: a canvas of screen pixels, the grid 500 px wide with its top 560 px above the centre.</summary>
    public static void BubbleShooterBuilder()
    {
        AddReferanceHandler();
        var canvas = Art.Ui("Canvas");
        // 1280 canvas units span 10 world units.
        canvas.transform.localScale = Vector3.one * (10f / 1280);
        var parent = Art.Ui("BallsParent", canvas.transform);
        ((RectTransform)parent.transform).sizeDelta = new Vector2(500, 2200);
        // 560 canvas units times 10/1280 puts the grid 4.375 world units above the centre.
        parent.transform.localPosition = new Vector3(0, 560);

        var cell = StandIn.MakeAsset(new GameObject("Cell", typeof(RectTransform), typeof(LevelBuilderGridCell))).GetComponent<LevelBuilderGridCell>();
        cell.main = Art.Part(cell.gameObject, "Main", typeof(Image)).GetComponent<Image>();
        cell.front = Art.Part(cell.gameObject, "Front", typeof(Image)).GetComponent<Image>();
        cell.SelectedIndicator = Art.Part(cell.gameObject, "Selected", typeof(Image));
        // The cell starts unselected.
        cell.SelectedIndicator.SetActive(false);

        var message = Art.Ui("Message", canvas.transform);
        var text = Art.Ui("Text", message.transform, typeof(Text)).GetComponent<Text>();
        // The message panel starts hidden; only its Text child is passed to SaveAndReadFromFile.
        message.SetActive(false);

        var editor = Art.Go("Editor", null, typeof(SaveAndReadFromFile), typeof(WebLevelsRequest),
            typeof(LevelBuilderGrid), typeof(LevelBuilderMouseInput), typeof(RandomLevelGenerater), typeof(LevelBuilderHandler));
        editor.GetComponent<SaveAndReadFromFile>().MessegeDisplayText = text;
        var grid = editor.GetComponent<LevelBuilderGrid>();
        grid.BallsParent = (RectTransform)parent.transform;
        grid.prefab = cell.gameObject;
        grid.GridSlider = Art.Ui("Slider", canvas.transform, typeof(Slider)).GetComponent<Slider>();

        var input = editor.GetComponent<LevelBuilderMouseInput>();
        input.canvas = (RectTransform)canvas.transform;
        input.lines = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            input.lines[i] = Art.Ui("Line" + i, canvas.transform, typeof(Image)).GetComponent<Image>();
            input.lines[i].gameObject.SetActive(false);
        }

        var handler = editor.GetComponent<LevelBuilderHandler>();
        handler.UserInputField = Art.Ui("User", canvas.transform, typeof(InputField)).GetComponent<InputField>();
        handler.LevelInputField = Art.Ui("Level", canvas.transform, typeof(InputField)).GetComponent<InputField>();
        handler.WebLevelInputField = Art.Ui("WebLevel", canvas.transform, typeof(InputField)).GetComponent<InputField>();
        handler.SaveBlocker = Art.Ui("SaveBlocker", canvas.transform);
        // The handler gets fixed values for its file path, RawStart and RawCount.
        handler.filePath = "/JsonBubbles/";
        handler.RawStart = 56;
        handler.RawCount = 1;
    }

    /// <summary>The bubble game: balls 0.5 units wide under a top line at 4.5, the shooter at (0, -4), the bot.</summary>
    public static void GameBbl()
    {
        AddReferanceHandler();
        var canvas = Art.Ui("Canvas");
        var game = Art.Go("Game", null, typeof(GameHandler), typeof(BotHandler)).GetComponent<GameHandler>();
        game.BallPrefab = Art.Prefab("Ball", typeof(SpriteRenderer));
        // 0.5 / 2.56 scales a 2.56 unit sprite (256 px at 100 px a unit) to 0.5 units.
        game.BallPrefab.transform.localScale = Vector3.one * (0.5f / 2.56f);
        game.Shooter = Art.Go("Shooter").transform;
        game.Shooter.position = new Vector3(0, -4);
        game.ScoreText = Art.Ui("Score", canvas.transform, typeof(Text)).GetComponent<Text>();
        game.MovesText = Art.Ui("Moves", canvas.transform, typeof(Text)).GetComponent<Text>();
    }
}
