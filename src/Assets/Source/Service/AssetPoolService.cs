/*
 * Keeps a pool of GameObject instances for each resource path. The first load of a path loads the
 * prefab from Resources and caches it in an Asset entry. Later loads reuse a deactivated pooled
 * instance if one exists, and otherwise instantiate a new copy. DestroyAsset either deactivates an
 * instance back into its pool, or destroys it outright when asked to or when the path was never
 * loaded. The service's Destroy destroys only the pooled instances, because active instances that
 * were handed out are not tracked.
 */
using UnityEngine;
using System.Collections.Generic;
using Ownion.Service;

namespace Assets.Source.Service
{
	public class Asset<T> where T:class
	{
		/// <summary>
		/// Counts the instances created by Instantiate for this path; nothing in the pool code ever
		/// decrements it.
		/// </summary>
		public int count;
		public Prisaro.Service.AssetType type = Prisaro.Service.AssetType.PREFAB_ASSET;
		public List<T> pool = new List<T>();
		
		private T _resource;
		public T resource { get{ return _resource; } }
		
		public Asset(T resource)
		{
			_resource = resource;
		}
	}

	public class AssetPoolService : AbstractService
	{
		private Dictionary<string, Asset<GameObject>> _gameObjectsAssets = new Dictionary<string, Asset<GameObject>>();

		public AssetPoolService()
		{
		}

		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public GameObject LoadGameObject(string path)
		{

			// A path is loaded from Resources only on its first request, and the entry is kept for
			// every later call.
			if(!_gameObjectsAssets.ContainsKey(path))
			{

				_gameObjectsAssets[path] = new Asset<GameObject>(Resources.Load<GameObject>(path));

				_gameObjectsAssets[path].type = Prisaro.Service.AssetType.PREFAB_ASSET;
			}

			// The pool is used as a stack: the most recently returned instance is taken from the
			// end, so no list elements shift.
			if(_gameObjectsAssets[path].pool.Count > 0)
			{
				GameObject popped = _gameObjectsAssets[path].pool[_gameObjectsAssets[path].pool.Count-1];
				_gameObjectsAssets[path].pool.RemoveAt(_gameObjectsAssets[path].pool.Count-1);
				popped.SetActive(true);
				return popped;
			}
			else
			{
				GameObject popped = GameObject.Instantiate(_gameObjectsAssets[path].resource);
				popped.SetActive(true);
				_gameObjectsAssets[path].count++;
				return popped;
			}
		}
		
		public void DestroyAsset(string path, GameObject gameObject, bool destroy = false)
		{
			
			if(_gameObjectsAssets.ContainsKey(path))
			{
				if(!destroy)
				{
					// Pooled instances are deactivated so they stop rendering and updating until
					// LoadGameObject reactivates them.
					_gameObjectsAssets[path].pool.Add(gameObject);
					if(gameObject != null)
						gameObject.SetActive(false);
				}
				else
				{
					Debug.LogWarning("You are destroying " + gameObject + " from path " + path + " without using asset pool");
					GameObject.Destroy(gameObject);
					gameObject = null;
				}
			}
			else
			{
				GameObject.Destroy(gameObject);
				gameObject = null;
			}
		}

		public override void Stop() {}

		public override void Update() {}

		public override void Destroy()
		{
			// Each path's pool is emptied, but the cached prefab entries and their counts stay in
			// the dictionary.
			foreach(var key in _gameObjectsAssets.Keys)
			{
				var asset = _gameObjectsAssets[key];
				for(int i = 0; i < asset.pool.Count; i++)
				{
					GameObject.Destroy(asset.pool[i]);
					asset.pool[i] = null;
				}
				asset.pool.Clear();
			}
		}
	}

}
