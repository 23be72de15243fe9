/*
 * Builds scene objects from code through the Art helpers and wires their components to one
 * another, so the scripts find their references already set. AddReferanceHandler fills every
 * sprite slot of a ReferanceHandler with a blank sprite and gives it a ScoreText prefab. Map sets
 * up the rate-us values, the audio sprites, a scaled canvas with currency, rate-us and mute
 * controls, and a few decorations. Those are a sprite built from a code-made texture and its mask,
 * and a frame holding a quad mesh.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The shared ReferanceHandler: blank sprites and a ScoreText prefab.</summary>
    internal static void AddReferanceHandler()
    {
        var refs = Art.Go("ReferanceHandler", null, typeof(ReferanceHandler)).GetComponent<ReferanceHandler>();
        refs.EditorEmpty = Art.Blank(); refs.Box = Art.Blank(); refs.IceBlock = Art.Blank(); refs.JellyFrame = Art.Blank();
        refs.Ice = Art.Blank(); refs.Lock = Art.Blank(); refs.Cloud = Art.Blank();
        refs.BallQuestion = Art.Blank(); refs.BallCream = Art.Blank();
        refs.BallBlock = Art.Blank(); refs.BallIce = Art.Blank(); refs.BallSpike = Art.Blank();
        // The two MissionKey entries are separate blank sprites.
        refs.MissionKey = new[] { Art.Blank(), Art.Blank() };
        // Six ball sprites, each filled by the loop below.
        refs.Balls = new Sprite[6];
        for (int i = 0; i < refs.Balls.Length; i++) refs.Balls[i] = Art.Blank();
        refs.ScoreText = Art.Prefab("ScoreText", typeof(MeshRenderer), typeof(TextMesh), typeof(BrickShooter.TextNumber));
        // The prefab's TextNumber gets an array with zero entries for blacks.
        refs.ScoreText.GetComponent<BrickShooter.TextNumber>().blacks = new TextMesh[0];
    }

    /// <summary>The level map: rate-us prompt, currency displays, mute button and decorations.</summary>
    public static void Map()
    {
        var analytics = Art.Go("AnalyticsHandler", null, typeof(AnalyticsHandler)).GetComponent<AnalyticsHandler>();
        analytics.RewardRate = true;
        analytics.RatePhrase = "Rate us, get 50 coins";
        var audio = Art.Go("Audio", null, typeof(Audio)).GetComponent<Audio>();
        audio.SoundOn = Art.Blank(64);
        audio.SoundOff = Art.Blank(64);
        var canvas = Art.Ui("Canvas").transform;
        // One canvas unit becomes 10/1280 world units, so a width of 1280 units spans 10 world
        // units.
        canvas.localScale = Vector3.one * (10f / 1280);

        var currency = Art.Ui("CurrencyPanel", canvas, typeof(GameCurrencyPanel));
        currency.GetComponent<GameCurrencyPanel>().Amount = Art.Ui("Amount", currency.transform, typeof(Text)).GetComponent<Text>();
        // PanelController is given the same GameCurrencyPanel component that was created just
        // above.
        Art.Go("PanelController", null, typeof(PanelController)).GetComponent<PanelController>().GameCurrencyPanel = currency.GetComponent<GameCurrencyPanel>();
        var common = Art.Go("Common", null, typeof(Common)).GetComponent<Common>();
        common.CurrencyText = Art.Ui("CurrencyText", canvas, typeof(Text)).GetComponent<Text>();

        // The RateUs object carries both RateUsScript and MenuPanel. Offer and RateUsB are its
        // children, but MapRateUsButton sits directly on the canvas.
        var rate = Art.Ui("RateUs", canvas, typeof(RateUsScript), typeof(MenuPanel)).GetComponent<RateUsScript>();
        rate.Offer = Art.Ui("Offer", rate.transform, typeof(Image));
        rate.RateUsB = Art.Ui("RateUsB", rate.transform, typeof(Text)).GetComponent<Text>();
        rate.MapRateUsButton = Art.Ui("MapRateUsButton", canvas, typeof(Image), typeof(Button));
        Art.Ui("MuteButton", canvas, typeof(Image), typeof(Button), typeof(RegisterToMute));
        Art.Go("AnimationListener", null, typeof(MatchThree.AnimationListener));

        Art.Ui("Sparkle", canvas, typeof(Image), typeof(ShadeSparkle));
        var masked = Art.Go("MaskedPicture", null, typeof(SpriteRenderer), typeof(TextureMask)).GetComponent<TextureMask>();
        masked.source = new Texture2D(8, 8);
        masked.mask = new Texture2D(8, 8);
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
            {
                masked.source.SetPixel(x, y, Color.white);
                // The mask's alpha rises with x as x / 7: column 0 gets alpha 0, column 7 gets
                // alpha 1, and every row is the same.
                masked.mask.SetPixel(x, y, new Color(1, 1, 1, x / 7f));
            }
        masked.GetComponent<SpriteRenderer>().sprite = Sprite.Create(masked.source, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        var frame = Art.Go("Frame", null, typeof(SpriteRenderer));
        frame.GetComponent<SpriteRenderer>().sprite = Art.Blank();
        frame.transform.localScale = Vector3.one * 2;
        var mesh = Art.Go("FrameMesh", frame.transform, typeof(MeshCreator)).GetComponent<MeshCreator>();
        mesh.mat = new Material();
        mesh.color = Color.yellow;
        // The four corners of a square from -1 to 1, listed clockwise from the bottom left. The
        // UVs below map them to the texture corners in the same order.
        mesh.newVertices = new[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) };
        mesh.newUV = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        // Two triangles, 0-1-2 and 0-2-3, which share the diagonal from vertex 0 to vertex 2 and
        // together cover the square.
        mesh.newTriangles = new[] { 0, 1, 2, 0, 2, 3 };
    }
}
