using System;
using System.Collections.Generic;

namespace Signal
{
  /// <summary>
  /// A list of callbacks run in order of binding by Execute. Binding the same callback twice runs it twice;
  /// callbacks are compared by delegate equality, so a new delegate on the same method matches.
  /// </summary>
  public class Signal<T>
  {
    private List<Action<T>> _callbacks = new List<Action<T>>();
    private bool _stopped = false;

    public void Bind(Action<T> callback)
    {
      _callbacks.Add(callback);
    }

    public void Unbind(Action<T> callback)
    {
      _callbacks.Remove(callback);
    }

    public bool HasCallback(Action<T> callback)
    {
      return _callbacks.Contains(callback);
    }

    /// <summary>
    /// Runs the callbacks bound when it starts, so a callback may bind or unbind while it runs.
    /// </summary>
    public void Execute(T arg)
    {
      _stopped = false;
      foreach(Action<T> callback in _callbacks.ToArray())
      {
        if(_stopped)
          break;
        callback(arg);
      }
      _stopped = false;
    }

    /// <summary>
    /// Skips the callbacks that the running Execute has not reached yet.
    /// </summary>
    public void StopExecution()
    {
      _stopped = true;
    }

    /// <summary>
    /// Drops every callback; the signal stays usable.
    /// </summary>
    public void Dispose()
    {
      _callbacks.Clear();
    }
  }
}
