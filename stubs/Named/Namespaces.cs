// Stand-in for the namespaces Pathfinding (A* Pathfinding Project) and CreativeSpore.RpgMapEditor (RPG Map Editor), only imported by the game.
namespace Pathfinding
{
    internal static class Placeholder { }
}

namespace CreativeSpore.RpgMapEditor
{
    internal static class Placeholder { }
}
