// Stand-in for the Unity Channel SDK (UnityEngine.Store): the channel cannot be reached, so initialisation and
// login report failure to the listener on a later frame; the player stays signed out.
using StandIns;

namespace UnityEngine.Store
{
    public class AppInfo
    {
        public string appId { get; set; }
        public string appKey { get; set; }
        public string clientId { get; set; }
        public string clientKey { get; set; }
    }

    public class UserInfo
    {
        public string channel { get; set; }
        public string userId { get; set; }
    }

    public interface ILoginListener
    {
        void OnInitialized();
        void OnInitializeFailed(string message);
        void OnLogin(UserInfo userInfo);
        void OnLoginFailed(string message);
    }

    public static class StoreService
    {
        public static void Initialize(AppInfo appInfo, ILoginListener listener)
        {
            LaterCalls.Post(() => listener.OnInitializeFailed("Unity Channel is not available."));
        }

        public static void Login(ILoginListener listener)
        {
            LaterCalls.Post(() => listener.OnLoginFailed("Unity Channel is not available."));
        }
    }
}
