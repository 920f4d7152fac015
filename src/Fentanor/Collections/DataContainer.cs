using System;
using System.Collections.Generic;
using System.Globalization;
using Signal;

namespace Fentanor.Collections
{
	/// <summary>
	/// Named values of any type. A key that was never set is read from the JSON data in _rawData,
	/// when there is one.
	/// </summary>
	public class DataContainer
	{
		/// <summary>
		/// Values read when a key was not set (behaviour knowledge, node fields, layer effect data).
		/// </summary>
		public Json.Parser.JSON _rawData = null;

		private Dictionary<string, object> _data = new Dictionary<string, object>();
		private Signal<string> _dataChanged = new Signal<string>();
		private Signal<string> _dataRemoved = new Signal<string>();

		/// <summary>
		/// Fired with the key after each Set.
		/// </summary>
		public Signal<string> dataChanged { get { return _dataChanged; } }

		/// <summary>
		/// Fired with the key after Remove drops it.
		/// </summary>
		public Signal<string> dataRemoved { get { return _dataRemoved; } }

		/// <summary>
		/// The only Set: callers look it up by name through reflection and make it generic.
		/// </summary>
		public void Set<T>(string key, T value)
		{
			_data[key] = value;
			_dataChanged.Execute(key);
		}

		public T Get<T>(string key)
		{
			return Get<T>(key, default(T));
		}

		/// <summary>
		/// The value set under key, else the JSON field of that name converted to T, else def.
		/// </summary>
		public T Get<T>(string key, T def)
		{
			object value;
			if (_data.TryGetValue(key, out value) && value is T)
				return (T)value;
			if (_rawData != null && _rawData.fields.TryGetValue(key, out value))
				return Convert<T>(value, def);
			return def;
		}

		public bool ContainKey<T>(string key)
		{
			object value;
			if (_data.TryGetValue(key, out value))
				return value is T;
			return _rawData != null && _rawData.fields.ContainsKey(key);
		}

		public void Remove<T>(string key)
		{
			object value;
			if (_data.TryGetValue(key, out value) && value is T)
			{
				_data.Remove(key);
				_dataRemoved.Execute(key);
			}
		}

		/// <summary>
		/// Drops the values set; the JSON data stays.
		/// </summary>
		public void Clear()
		{
			_data.Clear();
		}

		private static T Convert<T>(object value, T def)
		{
			if (value is T)
				return (T)value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
				return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			return def;
		}
	}
}
