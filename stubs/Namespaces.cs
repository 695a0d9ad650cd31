// Stand-ins for package namespaces that the game names in using lines but uses nothing from. A namespace exists in C#
// only when it holds a type, so each holds one internal placeholder.
namespace XftWeapon { internal static class Placeholder { } }              // a weapon trail effect package
namespace LogicSpawn { internal static class Placeholder { } }             // a spawning package
namespace Runemark.Unity { internal static class Placeholder { } }         // a dialogue package's Unity layer
namespace TinyJSON { internal static class Placeholder { } }               // a JSON serializer
namespace ScriptableObjectArchitecture { internal static class Placeholder { } } // an event/variable asset package
namespace UnityEngine.Delaunay { internal static class Placeholder { } }   // a Voronoi/Delaunay triangulation package
namespace Rewired.Data.Mapping { internal static class Placeholder { } }   // the input package's mapping data
