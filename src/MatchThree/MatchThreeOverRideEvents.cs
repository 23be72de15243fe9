using BlockBlast;

namespace MatchThree
{
    /// <summary>
    /// Hands the chosen level to the blast game, which plays match-three levels too.
    /// </summary>
    public class MatchThreeOverRideEvents : BloackBlastOverRideEvents
    {
    }
}
