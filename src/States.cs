/*
 * Player and game state enumerations; None, the first member, is each one's default value.
 */
namespace Assets.Scripts.Game
{
	public enum PlayerState
	{
		None,
		Run,
		Jump,
		HideDaoJu,
		XianJin,
		Death
	}

	public enum GameState
	{
		None,
		Run,
		Pause,
		LevelFinish,
		GameOver
	}
}
