// Fentanor.Utils is imported (TerrainBlocController, ParticlesModule, PheromoneModule, BehaviourParser)
// but holds nothing used; the geometry helpers are the class Fentanor.Type.Utils.
namespace Fentanor.Utils
{
}
