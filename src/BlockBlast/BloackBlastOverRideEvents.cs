using SimpleJSON;

namespace BlockBlast
{
    /// <summary>
    /// Hands the chosen level to the blast game.
    /// </summary>
    public class BloackBlastOverRideEvents : OverRideEvents
    {
        public override void OnPressedPlayLevelButton(int level, JSONClass json)
        {
            GameHandler.LevelNumber = level;
            GameHandler.LevelJson = json;
        }
    }
}
