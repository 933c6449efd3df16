// Stand-ins for namespaces of the main app that module files import but take nothing from (not the app's code):
// a `using` needs the namespace to exist, and a namespace exists only when some type is declared in it, so each
// holds one internal placeholder type that no caller can see.
namespace DummyWorld.DataBind { internal static class ImportedOnly { } }
namespace DummyWorld.Games { internal static class ImportedOnly { } }
namespace DummyWorld.Utility { internal static class ImportedOnly { } }
namespace DummyWorld.Structures { internal static class ImportedOnly { } }
namespace DummyWorld.LobbySystem { internal static class ImportedOnly { } }
namespace DummyWorld.HttpConnection.Protos { internal static class ImportedOnly { } }
namespace DummyWorld.Config { internal static class ImportedOnly { } }
namespace ValleZo.Success.Scripts { internal static class ImportedOnly { } }
namespace ValleZoScripts { internal static class ImportedOnly { } }
namespace Engine { internal static class ImportedOnly { } }
namespace Games { internal static class ImportedOnly { } }
namespace Common.Define { internal static class ImportedOnly { } }
namespace Modules_Common { internal static class ImportedOnly { } }
namespace share.lorbelix.proto { internal static class ImportedOnly { } }
namespace Protocol { internal static class ImportedOnly { } }
namespace UDBFramework { internal static class ImportedOnly { } }
namespace EvlaNor { internal static class ImportedOnly { } }
namespace MarSlot { internal static class ImportedOnly { } }
namespace cst { internal static class ImportedOnly { } }
