/*
 * Describes one effect a logic layer cell can carry: a byte id, a display name, a colour and JSON
 * text that is handed to a parser held in the effect's data container.
 */
using UnityEngine;

namespace Fentanor.AI.Core.Msa
{
	public class LayerEffect
	{
		#region Properties
		public byte effectId										{	get {	return _effectId;		 }		set {	_effectId = value;  }	}
		public string effectName 									{	get {	return _effectName;		 }		set {	_effectName = value;  }	}
		public Color effectColor 									{	get {	return _effectColor;	 }		set {	_effectColor = value;  }	}

		//json data effect attached to this layereffect
		public string rawData										{	get {	return _rawData;		 }		set {	_rawData = value;  }	}
		//parsed data container
		public Fentanor.Collections.DataContainer dataContainer		{	get {	return _dataContainer;	 }	}
		#endregion
		
		//#### ATTRIBUTES ####//
		private byte _effectId = 0;
		private string _effectName = "";
		private Color _effectColor = Color.white;
		/// <summary>
		/// The default text is an empty JSON object, matching the constructor's default argument.
		/// </summary>
		private string _rawData = "{\n}";
		private Fentanor.Collections.DataContainer _dataContainer = null;
		//#### ATTRIBUTES ####//
		
		public LayerEffect(byte effectId, string name, Color color, string rawData = "{\n}")
		{
			_effectId = effectId;
			_effectName = name;
			_effectColor = color;
			_dataContainer = new Fentanor.Collections.DataContainer();
			_rawData = rawData;
			// Any non-empty text gets a parser stored in the container; with empty text the
			// container is left without one.
			if(rawData != string.Empty)
			{
				Json.Parser.JSON parser = new Json.Parser.JSON();
				parser.serialized = rawData;
				_dataContainer._rawData = parser;
			}
		}
		
	}
	
}
