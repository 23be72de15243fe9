/*
 * Checks components shared outside the two shooters. In the Shell scene, the project selector
 * reads and writes "^"-separated project files, copies levels, rewrites the Android manifest and
 * requests builds. In the Map scene it tests file saving, the rate-us prompt, muting, a sparkle
 * animation, a texture mask and a mesh, along with an object pool and an animation event relay.
 * Each test starts a scene on a fresh asset copy, sends Host commands and checks objects, files,
 * PlayerPrefs or StandIn.Logs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CommonTests
{
    static string Start(string scene)
    {
        // Returns the copy's path so tests can place files in it and read them back.
        var assets = TestAssets.Copy();
        Host.Start(scene, assets);
        return assets;
    }

    static void Run(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal("", Host.Exec(line));
    }

    /// <summary>
    /// Looked up again on each call, so it always reflects the current scene.
    /// </summary>
    static ProjectSelector Selector() { return Host.Find("ProjectSelector").GetComponent<ProjectSelector>(); }

    [Fact]
    public void SaveProjectDataWritesTheConfigurationWithANewIcon()
    {
        var assets = Start("Shell");
        // IconId 0 is replaced by "4" when saving, and the line is written to the file named after
        // the project id.
        Run("set ProjectSelector ProjectId 2", "set ProjectSelector IconId 0", "click ProjectSelector SaveProjectData");
        Assert.Equal("4", Selector().IconId);
        Assert.Equal("2^1^1^1^Bubble Pop^com.example.bubblepop^none^none^none^4^12^0^1^1^1^900^1",
            File.ReadAllText(Path.Combine(assets, "ProjectsData", "2.txt")));
    }

    [Fact]
    public void LoadProjectDataReadsTheFileAndKeepsFieldsWhenMissing()
    {
        var assets = Start("Shell");
        // A thirteen-field line followed by a second line.
        File.WriteAllText(Path.Combine(assets, "ProjectsData", "5.txt"), "5^2^3^4^Brick Fun^com.x.brick^c^s^iap^7^20^2^3\nsecond line");
        Run("set ProjectSelector ProjectId 5", "click ProjectSelector LoadProjectData");
        var s = Selector();
        // Fields the shorter file lacks keep their earlier values, such as PathId "1" and
        // MaxLevels 900.
        Assert.Equal(("Brick Fun", "com.x.brick", 20, ProjectSelector.GameType.BrickShooter, "1", 900), (s.ProductName, s.PackageIdAndroid, s.VersionCode, s.CurrentGameType, s.PathId, s.MaxLevels));
        // A missing file logs an error and leaves the loaded values in place.
        Run("set ProjectSelector ProjectId 9", "click ProjectSelector LoadProjectData");
        Assert.Equal("Brick Fun", s.ProductName);
        Assert.Contains("Could not Open the file: 9.txt for reading.", StandIn.Logs);
    }

    [Fact]
    public void PackageFindLogsTheMatchingConfiguration()
    {
        var assets = Start("Shell");
        var second = "2^1^1^1^Other^com.x.other^none^none^none^3^1";
        File.WriteAllText(Path.Combine(assets, "ProjectsData", "2.txt"), second);
        File.WriteAllText(Path.Combine(assets, "ProjectsData", "4.txt"), "4^1^1^1^Gap^com.x.gap^none^none^none^3^1");
        // A match logs the whole matching line.
        Run("set ProjectSelector PackageFind com.x.other", "click ProjectSelector PackageFindM");
        Assert.Contains(second, StandIn.Logs);
        // Logs are cleared so the next assert sees only the second search.
        StandIn.Logs.Clear();
        Run("set ProjectSelector PackageFind com.x.gap", "click ProjectSelector PackageFindM");
        // The package held in 4.txt is not found, and nothing is logged.
        Assert.Empty(StandIn.Logs);
    }

    [Fact]
    public void SetUpProjectMovesTheConfigAndRewritesThePackage()
    {
        var assets = Start("Shell");
        File.WriteAllText(Path.Combine(assets, "ProjectsData", "2.txt"), "2^1^1^1^Other^com.x.other^none^none^none^3^1");
        Run("set ProjectSelector ProjectId 2", "set ProjectSelector PackageIdAndroid com.x.other", "click ProjectSelector SetUpProject");
        // The project file is copied to Resources/config.txt unchanged.
        Assert.Equal("2^1^1^1^Other^com.x.other^none^none^none^3^1", File.ReadAllText(Path.Combine(assets, "Resources", "config.txt")));
        var manifest = File.ReadAllText(Path.Combine(assets, "Plugins", "Android", "AndroidManifest.xml"));
        // The manifest's package attribute now holds the project's package id, and the placeholder
        // id is gone.
        Assert.Contains("package=\"com.x.other\">", manifest);
        Assert.DoesNotContain("com.company.game", manifest);
        // After 1.1 seconds the rate-us button opens the store page for the new package id.
        Run("seconds 1.1", "click Canvas/RateUs RateUsOnClick");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.x.other", StandIn.Logs);
    }

    [Fact]
    public void CopyLevelsReplacesResourcesJsonWithTheGamesLevels()
    {
        var assets = Start("Shell");
        Directory.CreateDirectory(Path.Combine(assets, "JsonBubbles"));
        File.WriteAllText(Path.Combine(assets, "JsonBubbles", "level1.txt"), "{}");
        Directory.CreateDirectory(Path.Combine(assets, "Resources", "Json"));
        File.WriteAllText(Path.Combine(assets, "Resources", "Json", "level7.txt"), "old");
        Directory.CreateDirectory(Path.Combine(assets, "JsonBubbles", "extra"));
        // CopyLevels runs twice with a subfolder in the source, and both replies must be empty.
        Run("click ProjectSelector CopyLevels", "click ProjectSelector CopyLevels");
        var json = Path.Combine(assets, "Resources", "Json");
        Assert.Equal("{}", File.ReadAllText(Path.Combine(json, "level1.txt")));
        // Files in Resources/Json that the source lacks are removed.
        Assert.False(File.Exists(Path.Combine(json, "level7.txt")));
    }

    [Fact]
    public void AndroidBuildRefusesNonAndOtherwiseRequestsTheApk()
    {
        Start("Shell");
        Run("set ProjectSelector CurrentGameType NON", "click ProjectSelector AndroidBuildArm");
        // For NON only the refusal is logged, and no build line follows.
        Assert.Equal(new[] { "GAME TYPE IS NON!!!!" }, StandIn.Logs);
        Run("set ProjectSelector CurrentGameType BrickShooter", "click ProjectSelector AndroidBuildx86");
        // For other game types the build request is logged with the x86 target, 13 scenes and the
        // apk path.
        Assert.Equal("BuildPlayer Android x86 13 scenes: /Users/peldenor/Desktop/builds/Android/0/Bubble_Pop_V12_x86.apk", StandIn.Logs.Last());
    }

    [Fact]
    public void SaveAndReadFromFileUsesThePathAndFallsBackToResources()
    {
        var assets = Start("Map");
        var saver = new GameObject("Saver", typeof(SaveAndReadFromFile)).GetComponent<SaveAndReadFromFile>();
        var dir = assets + "/Levels/";
        Directory.CreateDirectory(dir);
        // The text is written under the name "3" in the given folder and read back by number.
        saver.WritingToFile("3", "{\"a\":\"1\"}", dir);
        Assert.Equal("{\"a\":\"1\"}", SaveAndReadFromFile.ReadFile(3, dir));
        // A missing file gives the string "null", not a null reference.
        Assert.Equal("null", SaveAndReadFromFile.ReadFile(4, dir));
        Directory.CreateDirectory(assets + "/Resources/Json");
        File.WriteAllText(assets + "/Resources/Json/level4.txt", "res");
        // An empty path reads from Resources/Json instead.
        Assert.Equal("res", SaveAndReadFromFile.ReadFile(4, ""));
        // With a folder given there is no fallback to Resources.
        Assert.Equal("null", SaveAndReadFromFile.ReadFile(4, dir));
    }

    [Fact]
    public void RateUsShowsOnThe13thStartAndPaysOnce()
    {
        Start("Map");
        // The start counter is set to 11 and the last game to won.
        PlayerPrefs.SetInt("msc", 11);
        PlayerPrefs.SetInt("lstgmwn", 1);
        Run("frames 1");
        // The prompt is not shown on this start.
        Assert.False(Host.Find("Canvas/RateUs").activeSelf);
        // Reloading Map shows the prompt and its map button.
        Run("load Map", "frames 1");
        var rate = Host.Find("Canvas/RateUs");
        Assert.True(rate.activeSelf && rate.GetComponent<RateUsScript>().IsShowingRateUs);
        Assert.True(Host.Find("Canvas/MapRateUsButton").activeSelf);
        Assert.Equal("Rate us, get 50 coins", Host.Find("Canvas/RateUs/RateUsB").GetComponent<Text>().text);
        // Two clicks pay the 50 coins only once: cur is 50 and urgm is 1.
        Run("click Canvas/RateUs RateUsOnClick", "click Canvas/RateUs RateUsOnClick");
        Assert.Equal(50, PlayerPrefs.GetInt("cur"));
        Assert.Equal(1, PlayerPrefs.GetInt("urgm"));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.company.game", StandIn.Logs);
        // Both currency texts show the new balance.
        Assert.Equal("50", Host.Find("Canvas/CurrencyText").GetComponent<Text>().text);
        Assert.Equal("50", Host.Find("Canvas/CurrencyPanel/Amount").GetComponent<Text>().text);
    }

    [Fact]
    public void RateUsStaysHiddenAfterALostGame()
    {
        Start("Map");
        // The counter is at 12, but the last game was lost, so the prompt and the map button stay
        // hidden.
        PlayerPrefs.SetInt("msc", 12);
        PlayerPrefs.SetInt("lstgmwn", 0);
        Run("frames 1");
        Assert.False(Host.Find("Canvas/RateUs").activeSelf);
        Assert.False(Host.Find("Canvas/MapRateUsButton").activeSelf);
    }

    [Fact]
    public void MuteSilencesSoundsAndIsRemembered()
    {
        Start("Map");
        // The mute click itself logs "Sound: Click", and the Pop played after muting logs nothing.
        Run("frames 1", "click Canvas/MuteButton MuteOnClick", "click Audio playSound Pop");
        Assert.Equal(new[] { "Sound: Click" }, StandIn.Logs);
        Run("load Map", "frames 1");
        var audio = Host.Find("Audio").GetComponent<Audio>();
        // After a reload the button still shows SoundOff, so the mute setting persisted.
        Assert.Same(audio.SoundOff, Host.Find("Canvas/MuteButton").GetComponent<Image>().sprite);
        Run("click Canvas/MuteButton MuteOnClick", "click Audio playSound Pop");
        Assert.Equal("Sound: Pop", StandIn.Logs.Last());
        Assert.Same(audio.SoundOn, Host.Find("Canvas/MuteButton").GetComponent<Image>().sprite);
    }

    [Fact]
    public void SparkleTurnsAndFades()
    {
        Start("Map");
        var sparkle = Host.Find("Canvas/Sparkle");
        var image = sparkle.GetComponent<Image>();
        float max = 0, minAfterMax = 1;
        for (int i = 0; i < 300; i++)
        {
            Run("frames 1");
            // max tracks the highest alpha; once it reaches 1, later frames record the lowest
            // alpha, so a full fade-in and a full fade-out must both happen within 300 frames.
            if (image.color.a > max) max = image.color.a;
            else if (max >= 1) minAfterMax = Math.Min(minAfterMax, image.color.a);
        }
        Assert.Equal(1f, max);
        Assert.Equal(0f, minAfterMax);
        // The angle is brought into 0 to 360 and folded, so 80 and 280 both count as 80, within
        // one degree.
        var z = (sparkle.transform.localEulerAngles.z % 360 + 360) % 360;
        Assert.Equal(80f, Math.Min(z, 360 - z), 1f);
    }

    [Fact]
    public void TextureMaskCapsAlpha()
    {
        Start("Map");
        Run("frames 1");
        var texture = Host.Find("MaskedPicture").GetComponent<SpriteRenderer>().sprite.texture;
        // On row 2 alpha rises with x: 0 at x 0, 3/7 at x 3 and 1 at x 7.
        Assert.Equal(new[] { 0f, 3 / 7f, 1f }, new[] { 0, 3, 7 }.Select(x => texture.GetPixel(x, 2).a));
        // Red at (7, 7) is 1.
        Assert.Equal(1f, texture.GetPixel(7, 7).r);
    }

    [Fact]
    public void MeshIsScaledToTheSprite()
    {
        Start("Map");
        Run("frames 1");
        var mesh = Host.Find("Frame/FrameMesh");
        // Vertex 2 sits at the far corner, 1.28 by 1.28.
        Assert.Equal(new Vector3(1.28f, 1.28f, 0), mesh.GetComponent<MeshFilter>().mesh.vertices[2]);
        Assert.Equal(Color.yellow, mesh.GetComponent<MeshRenderer>().material.color);
        var material = mesh.GetComponent<MeshRenderer>().material;
        Run("frames 1");
        // Unity's overloaded == reports a destroyed object as null, so this checks that the
        // material is destroyed one frame later.
        Assert.True(material == null);
    }

    [Fact]
    public void ReferanceHandlerReusesInactiveCopies()
    {
        Start("BrickBreakerBuilder");
        Run("frames 1");
        var prefab = ReferanceHandler.instance.ScoreText;
        // While the first copy is active, a second Get makes a new copy.
        var first = ReferanceHandler.Get(prefab);
        var second = ReferanceHandler.Get(prefab);
        Assert.NotSame(first, second);
        first.SetActive(false);
        // Once a copy is inactive, Get returns it again.
        Assert.Same(first, ReferanceHandler.Get(prefab));
    }

    [Fact]
    public void AnimationListenerRelaysBothCalls()
    {
        Start("Map");
        var listener = Host.Find("AnimationListener").GetComponent<MatchThree.AnimationListener>();
        int destroyed = 0, changed = 0;
        listener.OnDestroyAnimFinish += () => destroyed++;
        listener.OnChangeAnimFinish += () => changed++;
        Run("click AnimationListener OnDestroyAnimFinishCall", "click AnimationListener OnChangeAnimFinishCall", "click AnimationListener OnChangeAnimFinishCall");
        // Each call raises its event once and counts itself, giving one destroy and two changes.
        Assert.Equal((1, 2, 1, 2), (destroyed, changed, listener.raiseCountDestroy, listener.raiseCountChange));
    }
}
