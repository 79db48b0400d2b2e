/// <summary>
/// Registry of boss tables. Nothing in the game reads boss data from it yet, so Init has no table to read.
/// </summary>
public class BossFactory : CGSingleton<BossFactory>
{
    public void Init()
    {
    }
}
