/*
 * A serializable pair and triple whose public fields v0 to v2 stay writable after construction; as
 * classes without an Equals override, two tuples compare by reference.
 */
using System;

namespace Fentanor.Type
{
  [Serializable]
  public class Tuple<T0, T1>
  {
    public T0 v0;
    public T1 v1;

    public Tuple(T0 v0, T1 v1)
    {
      this.v0 = v0;
      this.v1 = v1;
    }
  }

  [Serializable]
  public class Tuple<T0, T1, T2>
  {
    public T0 v0;
    public T1 v1;
    public T2 v2;

    public Tuple(T0 v0, T1 v1, T2 v2)
    {
      this.v0 = v0;
      this.v1 = v1;
      this.v2 = v2;
    }

    /// <summary>
    /// Sets the first two values; v2 stays.
    /// </summary>
    public void Set(T0 v0, T1 v1)
    {
      this.v0 = v0;
      this.v1 = v1;
    }
  }
}
