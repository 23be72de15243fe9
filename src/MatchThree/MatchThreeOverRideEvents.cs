using BlockBlast;
using SimpleJSON;

namespace MatchThree
{
    /// <summary>
    /// Hands the chosen level to the blast game, which plays match-three levels too.
    /// </summary>
    public class MatchThreeOverRideEvents : OverRideEvents
    {
        public override void OnPressedPlayLevelButton(int level, JSONClass json)
        {
            GameHandler.LevelNumber = level;
            GameHandler.LevelJson = json;
        }
    }
}
