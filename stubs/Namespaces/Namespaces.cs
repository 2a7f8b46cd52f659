// Stand-in for outside libraries that src/ names only in using lines and whose types it never calls (FullSerializer,
// FullInspector, an analytics package, Forge Networking's JSON helper, SimpleJSON, Prime31's namespace, the asset-bundle
// manager, DungeonCrawler, SolvoVia, Bus_Scripts): empty namespace declarations, so those using lines
// resolve.
namespace FullSerializer
{
}

namespace FullInspector
{
}

namespace fentatra.Analytics
{
}

namespace BeardedManStudios.Forge.Networking.JSONHelper
{
}

namespace SimpleJSON
{
}

namespace Prime31
{
}

namespace AssetBundles
{
}

namespace DungeonCrawler
{
}

namespace SolvoVia
{
}

namespace Bus_Scripts
{
}
