/// <summary>
/// Level map settings.
/// </summary>
public class MapPositioner
{
    /// <summary>
    /// The configured number of levels, ProjectSelector's MaxLevels.
    /// </summary>
    public static int MaxLevelAvialable()
    {
        return ProjectSelector.instance.MaxLevels;
    }
}
