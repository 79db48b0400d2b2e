// Stand-in for the platformer kit's Teleporter: a button-activated zone; the game only switches it on and off.
namespace MoreMountains.CorgiEngine
{
    public class Teleporter : ButtonActivated
    {
    }
}
