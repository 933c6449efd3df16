// Stand-ins for plug-in namespaces that module files import but take nothing from (not their code): a
// `using` needs the namespace to exist, and a namespace exists only when some type is declared in it, so
// each holds one internal placeholder type that no caller can see.
namespace BestHTTP { internal static class ImportedOnly { } }
namespace BestHTTP.JSON { internal static class ImportedOnly { } }
namespace BestHTTP.Forms { internal static class ImportedOnly { } }
namespace SimpleJSON { internal static class ImportedOnly { } }
namespace SimpleJson { internal static class ImportedOnly { } }
namespace JsonFx.Json { internal static class ImportedOnly { } }
namespace Foundation.Tasks { internal static class ImportedOnly { } }
namespace Sfs2X.Entities { internal static class ImportedOnly { } }
namespace Sfs2X.Entities.Data { internal static class ImportedOnly { } }
