/// <summary>
/// Registry of creature tables. Nothing in the game reads creature data from it yet, so Init has no table to read.
/// </summary>
public class CreatureFactory : CGSingleton<CreatureFactory>
{
    public void Init()
    {
    }
}
