using System.Collections.Generic;
using UnityEngine;
using Json.Parser;
using Ownion.Model;

namespace OwnionLang.Model
{
	/// <summary>
	/// The game's texts: each translation file is a JSON object of key to text under Resources/Lang/,
	/// loaded once by its name.
	/// </summary>
	public class LangModel : AbstractStateModel
	{
		public static readonly string LANG_DIRECTORY = "Lang/";

		private Dictionary<string, JSON> _files = new Dictionary<string, JSON>();

		public JSON LoadFileFromName(string fileName)
		{
			JSON file;
			if (!_files.TryGetValue(fileName, out file))
			{
				TextAsset asset = Resources.Load<TextAsset>(LANG_DIRECTORY + fileName);
				if (asset == null)
					Debug.LogWarning("LangModel - no translation file " + fileName);
				file = new JSON();
				if (asset != null)
					file.serialized = asset.text;
				_files[fileName] = file;
			}
			return file;
		}

		/// <summary>
		/// The text of the key in the file; a key the file lacks is given back as it is.
		/// </summary>
		public string GetText(JSON file, string key)
		{
			return file.fields.ContainsKey(key) ? file.ToString(key) : key;
		}

		public string GetText(JSON file, int key)
		{
			return GetText(file, key.ToString());
		}
	}
}
