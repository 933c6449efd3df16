// Stand-in for the Unity engine (not Unity's code): namespaces that module files import but take nothing from.
// A `using` needs the namespace to exist, and a namespace exists only when some type is declared in it, so each
// holds one internal placeholder type that no caller can see.
namespace UnityEngine.SceneManagement { internal static class ImportedOnly { } }
