// Namespaces that HomeManager, MapManager and StageList import; nothing in them is used.
namespace LordaTix.Util { internal static class Placeholder { } }
namespace Quaririo { internal static class Placeholder { } }
