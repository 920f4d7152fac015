namespace Fentanor.AI.Navmesh
{
  /// <summary>
  /// A vertical span of a heightfield column, which can absorb a span close enough to it.
  /// </summary>
  public interface ISpan
  {
    bool Mergeable(ISpan span, float delta);
    void Merge(ISpan span);
  }
}
