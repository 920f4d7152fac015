using System.Collections.Generic;
using UnityEngine;

using Fentanor.Type;
using Fentanor.AI.Core.Msa;

namespace Fentanor.Parser
{
	/// <summary>
	/// Builds a logic layer from its header and its cells (one effect id a byte, row after row).
	/// Header: {"width":4,"height":2,"numSample":1,"origin":[0,0,0],"floor":-1,"ceil":5,
	/// "channel":"SFX","effects":[{"id":1,"name":"grass","color":[0,1,0,1],"data":{...}}]}.
	/// The effects are listed on the layer; ComputeLayerEffect registers them by id.
	/// </summary>
	public class LogicLayerParser
	{
		public static LogicLayer Parse( Json.Parser.JSON header, List<byte> data )
		{
			float[] origin = header.ToArray< float >( "origin" );
			LogicLayer layer = new LogicLayer( header.ToInt( "width" ), header.ToInt( "height" ), data.ToArray(), header.ToInt( "numSample" ),
				origin.Length == 3 ? new Vector3( origin[0], origin[1], origin[2] ) : Vector3.zero, header.ToFloat( "floor" ), header.ToFloat( "ceil" ) );

			if( header.fields.ContainsKey( "channel" ) )
				layer.channel = (LogicLayerChannelEnum)System.Enum.Parse( typeof( LogicLayerChannelEnum ), header.ToString( "channel" ) );

			Json.Parser.JSON[] effects = header.ToArray< Json.Parser.JSON >( "effects" );
			for( int i = 0; i < effects.Length; ++i )
			{
				float[] c = effects[i].ToArray< float >( "color" );
				Color color = c.Length == 4 ? new Color( c[0], c[1], c[2], c[3] ) : Color.white;
				string rawData = effects[i].fields.ContainsKey( "data" ) ? effects[i].ToJSON( "data" ).serialized : "{\n}";
				layer.layerEffects.Add( new LayerEffect( (byte)effects[i].ToInt( "id" ), effects[i].ToString( "name" ), color, rawData ) );
			}

			return layer;
		}
	}
}
