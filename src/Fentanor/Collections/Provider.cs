using System.Collections.Generic;
using Signal;

namespace Fentanor.Collections
{
	/// <summary>
	/// One registry of named T values for the whole program; registering a name again replaces
	/// its value.
	/// </summary>
	public class Provider<T>
	{
		private static Provider<T> _instance = new Provider<T>();
		public static Provider<T> instance { get { return _instance; } }

		private Dictionary<string, T> _elements = new Dictionary<string, T>();
		private Signal<string> _eltAdded = new Signal<string>();

		/// <summary>
		/// Fired with the name after each Register.
		/// </summary>
		public Signal<string> eltAdded { get { return _eltAdded; } }

		public void Register(string name, T element)
		{
			_elements[name] = element;
			_eltAdded.Execute(name);
		}

		public bool Contains(string name)
		{
			return _elements.ContainsKey(name);
		}

		/// <summary>
		/// Default of T when the name is not registered.
		/// </summary>
		public T Get(string name)
		{
			T element;
			_elements.TryGetValue(name, out element);
			return element;
		}
	}
}
