/*
 * Builds the two blast level-editor scenes through one shared method. Each public scene passes
 * four component types from one Builder namespace, and BlastEditor wires them through dynamic, so
 * members are looked up by name at run time. A member that one of the types lacks throws when the
 * scene is built. The editor and the random generator read the same objective input fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The editor of blast levels (MatchThree.Builder) with the bot, off until StartBotPlay.</summary>
    public static void BlockBlastBuilder()
    {
        // BlockBlastBuilder passes the MatchThree.Builder types and adds a BotTester object.
        BlastEditor(typeof(MatchThree.Builder.LevelBuilderHandler), typeof(MatchThree.Builder.LevelBuilderCell),
            typeof(MatchThree.Builder.LevelBuilderInput), typeof(MatchThree.Builder.LevelBuilderObjectives));
        Art.Go("BotTester", null, typeof(BlockBlast.BotTester));
    }

    /// <summary>The editor of match-three levels (BlockBlast.Builder).</summary>
    public static void MatchThreeBuilder()
    {
        BlastEditor(typeof(BlockBlast.Builder.LevelBuilderHandler), typeof(BlockBlast.Builder.LevelBuilderCell),
            typeof(BlockBlast.Builder.LevelBuilderInput), typeof(BlockBlast.Builder.LevelBuilderObjectives));
    }

    /// <summary>
    /// A canvas whose unit is one screen pixel, the 630-wide grid (70 per cell, cell (x, y) at screen
    /// 80 + 70x, 360 + 70y), the rule and objective fields, and the editor on "Editor".
    /// </summary>
    static void BlastEditor(Type handler, Type cell, Type input, Type objectives)
    {
        AddReferanceHandler();
        Art.Go("SaveAndReadFromFile", null, typeof(SaveAndReadFromFile));
        var canvas = Art.Ui("Canvas");
        // 10/1280 makes 1280 canvas units span 10 world units.
        canvas.transform.localScale = Vector3.one * (10f / 1280);

        // The cell is made an asset, so it only serves the editor as a prefab to copy.
        var prefab = StandIn.MakeAsset(Art.Ui("Cell"));
        dynamic c = prefab.AddComponent(cell);
        c.main = Art.Ui("Main", prefab.transform, typeof(Image)).GetComponent<Image>();
        c.front = Art.Ui("Front", prefab.transform, typeof(Image)).GetComponent<Image>();
        c.SelectedIndicator = Art.Ui("Selected", prefab.transform, typeof(Image));
        // Each cell starts unselected.
        c.SelectedIndicator.SetActive(false);

        dynamic selection = Art.Go("Input", null, input).GetComponent(input);
        selection.canvas = (RectTransform)canvas.transform;
        selection.lines = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            selection.lines[i] = Art.Ui("Line" + i, canvas.transform, typeof(Image)).GetComponent<Image>();
            // The four selection lines stay hidden until the input component shows them.
            selection.lines[i].gameObject.SetActive(false);
        }

        var fields = Art.Ui("Fields", canvas.transform);
        dynamic panel = Art.Go("Objectives", null, objectives).GetComponent(objectives);
        // The five objective fields are set by reflection, each getting a new input field with
        // text "0".
        foreach (var name in new[] { "BringDownTypesInput", "BringDownTypesCount", "CollectColorTypesInput", "CollectColorTypesCount", "DestroyBoxInput" })
            objectives.GetField(name).SetValue(panel, Field(fields, name, "0"));
        panel.DestroyIceToggle = Art.Ui("DestroyIceToggle", fields.transform, typeof(Toggle)).GetComponent<Toggle>();
        var random = Art.Go("RandomLevelGenerater", null, typeof(BlockBlast.RandomLevelGenerater)).GetComponent<BlockBlast.RandomLevelGenerater>();
        // The generator is given the panel's own colour inputs, so both read the same values.
        random.CollectColorTypesInput = panel.CollectColorTypesInput;
        random.CollectColorTypesCount = panel.CollectColorTypesCount;

        var cells = Art.Ui("Cells", canvas.transform);
        ((RectTransform)cells.transform).sizeDelta = new Vector2(630, 630);
        dynamic editor = Art.Go("Editor", null, handler).GetComponent(handler);
        editor.CellsParent = (RectTransform)cells.transform;
        editor.prefab = prefab;
        // Default rules: 20 moves, 4 colours, 1000 score, level 1; the user and web-level fields
        // start empty.
        editor.MovesInputField = Field(fields, "Moves", "20");
        editor.ColorsInputField = Field(fields, "Colors", "4");
        editor.ScoreInputField = Field(fields, "Score", "1000");
        editor.UserInputField = Field(fields, "User", "");
        editor.LevelInputField = Field(fields, "Level", "1");
        editor.WebLevelInputField = Field(fields, "WebLevel", "");
    }

    /// <summary>
    /// Creates a named InputField under the parent and sets its starting text.
    /// </summary>
    static InputField Field(GameObject parent, string name, string text)
    {
        var field = Art.Ui(name, parent.transform, typeof(InputField)).GetComponent<InputField>();
        field.text = text;
        return field;
    }
}
