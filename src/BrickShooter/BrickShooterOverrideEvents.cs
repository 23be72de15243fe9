using SimpleJSON;

namespace BrickShooter
{
	/// <summary>
	/// Hands the chosen level to the shooter game.
	/// </summary>
	public class BrickShooterOverrideEvents : OverRideEvents
	{
		public override void OnPressedPlayLevelButton(int level, JSONClass json)
		{
			GameHandler.LevelNumber = level;
			GameHandler.LevelJson = json;
		}
	}
}
