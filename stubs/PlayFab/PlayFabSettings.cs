// Stand-in for PlayFab's PlayFabSettings: the title id the game sets before its first call.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }
}
