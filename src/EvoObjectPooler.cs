using MoreMountains.Tools;

/// <summary>
/// The pooler of a monster's projectile weapon; the kind of projectile it pools decides how the weapon shoots.
/// </summary>
public class EvoObjectPooler : SimpleObjectPooler
{
}
