using UnityEngine;

public static partial class Scenes
{
    /// <summary>The start: ProjectSelector loads the configuration, then opens Map after one second.</summary>
    public static void Shell()
    {
        var shell = Art.Go("ProjectSelector", null, typeof(ProjectSelector));
        var selector = shell.GetComponent<ProjectSelector>();
        selector.CurrentGameType = ProjectSelector.GameType.BubbleShooter;
        var menu = Art.Go("StartMenu");
        menu.SetActive(false);
        selector.EnableAfterConfigLoad = new[] { menu };
    }
}
