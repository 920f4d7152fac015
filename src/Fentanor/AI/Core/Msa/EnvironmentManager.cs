/*
 * Maps layer ids to Environment objects in one lazily created, process-wide registry and fires a
 * signal carrying the layer id on each add and remove. Lookups go by id or by a GameObject's Unity
 * layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;

using Signal;
namespace Fentanor.AI.Core.Msa
{
	public class EnvironmentManager
	{
		#region Properties
		/// <summary>
		/// Created on first access; after Dispose the next access builds a fresh manager whose
		/// signals have no bindings.
		/// </summary>
		public static EnvironmentManager	instance 			{	get {	if(_instance == null)	_instance = new EnvironmentManager(); return _instance;	}	}
		#endregion
		#region Signals
		public Signal<int>					environmentAdded		{	get { return _environmentAdded;		}}
		public Signal<int>					environmentRemoved		{	get { return _environmentRemoved;	}}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Removes the environment.
		/// </summary>
		/// <param name="environment">The environment.</param>
		public void RemoveEnvironment(Environment environment)
		{
			// Looks up by the environment's own layer, so whatever environment is stored under
			// that layer is removed; nothing is signalled when the layer is absent.
			if(_layerIdToEnvironment.ContainsKey(environment.layer))
			{
				_layerIdToEnvironment.Remove(environment.layer);
				_environmentRemoved.Execute(environment.layer);
			}
		}
		public void AddEnvironment(int layerId, Environment environment)
		{
			// Overwrites any environment already on this layer without firing environmentRemoved.
			_layerIdToEnvironment[layerId] = environment;
			_environmentAdded.Execute(layerId);
		}
		public Environment GetEnvironment(int layerId)
		{
			if(_layerIdToEnvironment.ContainsKey(layerId)) return _layerIdToEnvironment[layerId];
			else return null;
		}
		public Environment GetEnvironment(GameObject gameObject)
		{
			return GetEnvironment(gameObject.layer);
		}
		public void Dispose()
		{
			_instance = null;
			_layerIdToEnvironment.Clear();
		}
		#endregion
		
		#region Private Attributes
		private Dictionary<int, Environment> _layerIdToEnvironment = new Dictionary<int, Environment>();
		private Signal<int>				_environmentAdded = new Signal<int>();
		private Signal<int>				_environmentRemoved = new Signal<int>();
		//#### SINGLETON ####//
		private static EnvironmentManager		_instance = null;
		//#### SINGLETON ####//
		#endregion
	}
}
