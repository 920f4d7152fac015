// Fentanor.Extension is imported (AI/Pathfinding/NavigationZone.cs) but holds nothing used.
namespace Fentanor.Extension
{
}
