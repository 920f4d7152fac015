/// <summary>
/// Ownion's helpers; the mediators import the namespace and use none of it yet.
/// </summary>
namespace Ownion.Utils
{
}
