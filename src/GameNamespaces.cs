// The game's own namespaces that src/ names only in using lines and calls nothing from: empty
// declarations, so those using lines resolve.

namespace SampleClassLibrary
{
}

namespace SampleApp
{
}

namespace SpiritAnimals
{
}

namespace SpiritAnimals.BFS
{
}

namespace SpiritAnimal.MetaGame
{
}

namespace SpiritStructs
{
}

namespace com.BelteMex.SpiritAnimals.AddOnGames.Multiplayer.MiniGames.FindTheGoldenBeast
{
}

namespace JALVIBEXCore
{
}

namespace JALVIBEXTools.Enums
{
}

namespace StsLibrary
{
}

namespace StringUtilExtensions
{
}

namespace PelneRex
{
}

namespace Messaging
{
}
