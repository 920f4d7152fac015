// Fentanor.Utils is imported (001 TerrainBlocController, ParticlesModule, PheromoneModule, BehaviourParser)
// but holds nothing used; the geometry helpers are the class Fentanor.Type.Utils.
namespace Fentanor.Utils
{
}
