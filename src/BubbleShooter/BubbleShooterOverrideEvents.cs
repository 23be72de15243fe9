using SimpleJSON;

namespace BubbleShooter
{
    /// <summary>
    /// Hands a level picked on the map to the GameHandler statics.
    /// </summary>
    public class BubbleShooterOverrideEvents : OverRideEvents
    {
        public override void OnPressedPlayLevelButton(int level, JSONClass json)
        {
            GameHandler.Editor = false;
            GameHandler.BotTest = false;
            GameHandler.CurrentLevel = level;
            GameHandler.CurrentLevelData = json.ToString();
        }
    }
}
