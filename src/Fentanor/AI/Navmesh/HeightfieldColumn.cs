using UnityEngine;
using System.Collections.Generic;

namespace Fentanor.AI.Navmesh
{

  /// <summary>
  /// A heightfield column is a 2D slice of cells that only represent a piece of 3D mesh at the center of the cell position
  /// It contains a list of spans T.
  /// </summary>
  public class HeightfieldColumn<T> where T : ISpan
  {
    public List<T> spans { get{ return _spans; } }

    private List<T> _spans = new List<T>();
    private float _cellSize = 0f;
    private float _cellHeight = 0f;

    public HeightfieldColumn(float cellSize, float cellHeight)
    {
      _cellSize = cellSize;
      _cellHeight = cellHeight;
    }

    /// <summary>
    /// A merged span is removed and queued again so it can absorb other spans that now fall within
    /// deltaSpan of its larger extent; the loop ends when no stored span merges with the current
    /// one.
    /// </summary>
    public void AddOrMerge(T ispan, float deltaSpan)
    {
      Queue<T> queue = new Queue<T>();
      queue.Enqueue(ispan);

      while(queue.Count > 0)
      {
        T curSpan = queue.Dequeue();
        bool changed = false;
        // Stops at the first merge because RemoveAt shifts the indices of the remaining spans.
        for(int j = 0; j < _spans.Count && !changed; j++)
        {
          if(_spans[j].Mergeable(curSpan, deltaSpan))
          {
            _spans[j].Merge(curSpan);
            queue.Enqueue(_spans[j]);
            _spans.RemoveAt(j);
            changed = true;
          }
        }
        if(!changed)
          _spans.Add(curSpan);
      }
    }
  }
}
