// Stand-in for the JsonFx.Json library (namespace JsonFx.Json.Resolvers): src/ names it only in using lines and calls
// none of its types, so the namespace is declared empty.
namespace JsonFx.Json.Resolvers
{
}
