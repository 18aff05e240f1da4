// Stand-in for the Unity engine: it runs the game's code but draws, plays and simulates nothing.
// Core types are partial so that each part of the stand-in adds its members in its own file.
namespace UnityEngine
{
    public partial class Object { }
    public partial class Component : Object { }
    public partial class Behaviour : Component { }
    public partial class MonoBehaviour : Behaviour { }
    public sealed partial class GameObject : Object { }
    public partial class Transform : Component { }
    public partial struct Vector2 { }
    public partial struct Vector3 { }
    public partial struct Vector3Int { }
    public partial struct Quaternion { }
    public partial struct Color { }
    public partial struct Rect { }
    public partial struct Bounds { }
    public partial struct Ray { }
    public static partial class Mathf { }
    public static partial class Time { }
    public static partial class Debug { }
    public static partial class Application { }
    public enum LogType { Error, Assert, Warning, Log, Exception }
}
