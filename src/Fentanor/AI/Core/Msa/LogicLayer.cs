/*
 * Holds one channel's grid of byte effect ids, anchored at an origin and valid between the floor
 * and ceil heights. Positions map to cells by subtracting the origin and truncating x and z. Cell
 * ids resolve to LayerEffect objects through the id dictionary that RegisterLayerEffect fills.
 */
using System.Collections.Generic;
using Fentanor.Type;
using Fentanor.Collections;
using Fentanor.Debug;
using UnityEngine;
using Json.Parser;

namespace Fentanor.AI.Core.Msa
{
	public class LogicLayer
	{


        #region Properties
        public LogicLayerChannelEnum channel      {    get {    return _channel;        }
                                                       set { _channel = value;        }    }

		public FlatMatrix<byte> matrix							{ get { return _matrix; }}
		public List<LayerEffect> layerEffects					{ get { return _layerEffects; }}               
		public Dictionary<byte, LayerEffect> layerIdToLayerEffect     { get { return  _idToLayerEffect; }}
		
		public float floor										{   get {    return _floor;          }
																	set {    _floor = value;        }    }
		public float ceil										{   get {    return _ceil;           }
																	set {    _ceil = value;         }    }

		public Vector3 origin								    {   get {    return _origin;         }
																	set {    _origin = value;       }    }
		#endregion
		
		//#### ATTRIBUTES ####//
		private FlatMatrix<byte> _matrix = null;
		private float _floor = 0f, _ceil = 0f;
		private Vector3 _origin = new Vector3();
		private int _numSample = 0;
		private LogicLayerChannelEnum _channel = LogicLayerChannelEnum.FX;

		private Dictionary<byte, LayerEffect> _idToLayerEffect = new Dictionary<byte, LayerEffect>();
		private List<LayerEffect> _layerEffects = new List<LayerEffect>();
		//#### ATTRIBUTES ####//
		public LogicLayer(int width, int height, byte[] rawData, int numSample, Vector3 origin, float floor, float ceil)
		{
			// The raw bytes are copied into a new list, so later writes to the array do not reach
			// the matrix.
			_matrix = new FlatMatrix<byte>(width, height, new List<byte>(rawData));
			_numSample = numSample;
			_origin = origin;
			_floor = floor;
			_ceil = ceil;
		}
		
		/// <summary>
		/// Fills every one of the width*height cells with the default effect's id; the effect
		/// itself is not registered here.
		/// </summary>
		public void ResetMatrix(int width, int height, LayerEffect defaultValue)
		{
			List<byte> buffer = new List<byte>();
			for(int i = 0 ; i < width ; i++) for(int j = 0 ; j < height ; j ++)
				buffer.Add(defaultValue.effectId);
			
			_matrix = new FlatMatrix<byte>(width, height, buffer);
		}
		
		/// <summary>
		/// Registers each effect of layerEffects by id; a later effect with the same id replaces an
		/// earlier one.
		/// </summary>
		public void ComputeLayerEffect()
		{
			for(int i = 0 ; i < _layerEffects.Count ; i ++)
				RegisterLayerEffect(_layerEffects[i]);
		}
		
		public void RegisterLayerEffect(LayerEffect layerEffect)
		{
			_idToLayerEffect[layerEffect.effectId] = layerEffect;
		}
		
		public bool LayerExists(byte layerEffectId)
		{
			return _idToLayerEffect.ContainsKey(layerEffectId);
		}
		
		/// <summary>
		/// Indexes the dictionary directly, so an unregistered id throws KeyNotFoundException;
		/// check LayerExists first.
		/// </summary>
		public string GetLayerEffectName(byte layerEffectId)
		{
			return _idToLayerEffect[layerEffectId].effectName;
		}
		
		public LayerEffect GetLayerEffect(byte layerEffectId)
		{
			return _idToLayerEffect[layerEffectId];
		}
		
		public bool Contains(Vector3 position)
		{
			return (    position.y >= _floor  
			        &&  position.y <= _ceil  );
		}
		/// <summary>
		/// Both bounds are inclusive; Environment.FindLayer returns the first layer of a channel
		/// whose band holds the height.
		/// </summary>
		public bool Contains(float y)
		{
			return ( y >= _floor && y <= _ceil );
		}
		
		
		
		public byte GetLayerEffectId(Vector3 position)
		{
			// Example: origin (10,0,5) and position (12.7,3,8.2) give offset (2.7,3,3.2), read as
			// cell (2,3); y plays no part.
			Vector3 pos = position - _origin;
			return _matrix.Get((int)pos.x, (int)pos.z , (byte)137);
		}
		public byte GetLayerEffectId(int x, int y)
		{
			return _matrix.Get(x, y, (byte)137);
		}
		
	}
}
