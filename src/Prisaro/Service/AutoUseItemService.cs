/*
 * Queues medikit item ids as they are added to the inventory. Each update, while the sickness
 * model is READY, it dispatches USE_MEDIKIT for one queued id. The service stays paused while the
 * queue is empty, resumes when a medikit arrives and pauses again once the queue drains.
 */
using Ownion.Service;
using Prisaro.Model;
using Prisaro.Event;
using Ownion.Event;
using UnityEngine;
using Ownion.Model;
using System.Collections.Generic;

namespace Prisaro.Service
{
	public class AutoUseItemService : AbstractService
	{
		private SicknessModel _sicknessModel;
		private InventoryModel _inventoryModel;
		/// <summary>
		/// The ids are used in arrival order, because Update always takes index 0.
		/// </summary>
		private List<uint> _itemIds = new List<uint>();

		public AutoUseItemService()
		{
		}

		public override void Start()
		{
			_inventoryModel = GetModel<InventoryModel>();
			_sicknessModel = GetModel<SicknessModel>();
			_inventoryModel.itemAdded.Bind(ItemAddedHandler);
			// When the Service Start we set it to pause to avoid the Update function to be called every frame
			Pause();
		}

		private void ItemAddedHandler(Fentanor.Type.Tuple<uint, Type.Enum.SourceType> itemTuple)
		{
			if(SicknessModel.MEDIKIT_IDS.Contains(itemTuple.v0))
			{
				_itemIds.Add(itemTuple.v0);
				Resume();
			}
		}

		public override void Update()
		{
			if(_sicknessModel != null && _sicknessModel.state == ModelState.READY)
			{
				// If the model is not READY, the id stays queued and is retried on the next
				// update, since the service remains resumed.
				Dispatcher.Dispatch(new MVCEvent<uint>(InventoryEvent.USE_MEDIKIT, _itemIds[0]));
				_itemIds.RemoveAt(0);
				if(_itemIds.Count == 0)
					Pause();
			}
		}

		public override void Resumed()
		{
			// This keeps Update from running with an empty list, where reading _itemIds[0] would
			// throw.
			if(_itemIds.Count == 0)
				Pause();
		}

		public override void Stop()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
