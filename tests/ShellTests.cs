/*
 * Starts the Shell scene on a fresh asset copy and checks the start menu and the ProjectSelector
 * values, then runs frame commands and checks that the menu is replaced by the currency panel and
 * Audio. A second start, with an edited config.txt, checks which override component gets attached.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShellTests
{
    [Fact]
    public void ShellLoadsConfigurationAndOpensMap()
    {
        Host.Start("Shell", TestAssets.Copy());
        Assert.True(Host.Find("StartMenu").activeSelf);
        var selector = Host.Find("ProjectSelector").GetComponent<ProjectSelector>();
        Assert.Equal("Bubble Pop", selector.ProductName);
        Assert.Equal(12, selector.VersionCode);
        Assert.NotNull(selector.GetComponent<BubbleShooter.BubbleShooterOverrideEvents>());
        // After 55 frames Audio still does not exist; the menu is gone only after ten more.
        Host.Exec("frames 55");
        Assert.Null(Host.Find("Audio"));
        Host.Exec("frames 10");
        Assert.Null(Host.Find("StartMenu"));
        Assert.NotNull(Host.Find("ProjectSelector"));
        Assert.NotNull(Host.Find("Canvas/CurrencyPanel"));
        Assert.Same(Host.Find("Audio").GetComponent<Audio>(), Audio.instance);

        // The game's override component follows config.txt, not the type set on the object.
        var assets = TestAssets.Copy();
        System.IO.File.WriteAllText(assets + "/Resources/config.txt", "1^1^1^1^Brick^com.x.brick^none^none^none^3^12^0^3");
        Host.Start("Shell", assets);
        Assert.NotNull(Host.Find("ProjectSelector").GetComponent<BrickShooter.BrickShooterOverrideEvents>());
    }
}
