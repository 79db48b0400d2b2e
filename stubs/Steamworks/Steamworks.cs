// Stand-in for the Steamworks binding: no Steam client is here, so the manager reports that it is not initialized and no
// callback ever fires.
namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }
}

public class SteamManager
{
    public static bool Initialized
    {
        get { return false; }
    }
}
