// Stand-in for the Unity engine's playables, event system and social platforms: it plays nothing.
namespace UnityEngine.Playables
{
    public struct Playable { }

    public static class PlayableExtensions
    {
        public static void SetTime<U>(this U playable, double value) where U : struct { }
    }
}

// Only imported by the game's code: a placeholder keeps each namespace in being.
namespace UnityEngine.EventSystems
{
    internal static class Placeholder { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder { }
}
