/// <summary>
/// Initialises the base season system with a callback that saves game data.
/// </summary>
public class Seasons : SeasonsBase
{
	public static void Init()
	{
		Init( null, () => GameData.Save( true) );
	}
}
