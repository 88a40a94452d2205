/// <summary>
/// Holds the game's saved Data.
/// </summary>
public class GameManager
{
    public static Data data = new Data();

    public static bool GetSound()
    {
        return data.Sound;
    }
}
