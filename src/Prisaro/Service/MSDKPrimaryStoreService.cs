using System;
using System.Runtime.InteropServices;
using Ownion.Service;
using Prisaro.Type;
using Signal;

namespace Prisaro.Service
{
	/// <summary>
	/// Buys packs from the platform store through the native SDK. BuyItem starts a purchase and
	/// Update polls it each frame: a paid purchase is consumed and fires consumed; a cancelled one
	/// fires canceled; any other end fires released. The service is paused while nothing is pending.
	/// </summary>
	public class MSDKPrimaryStoreService : AbstractService
	{
		public Signal<bool> canceled { get { return _canceled; } }
		public Signal<bool> released { get { return _released; } }
		public Signal<InventoryTransaction> consumed { get { return _consumed; } }

		private Signal<bool> _canceled = new Signal<bool>();
		private Signal<bool> _released = new Signal<bool>();
		private Signal<InventoryTransaction> _consumed = new Signal<InventoryTransaction>();

		private string _identifier;
		private char _buyRequest;
		private char _consumeRequest;

		/// <summary>
		/// Reads the item from the primary store's listing; an item the store does not list comes
		/// back with no price. The flag is not used.
		/// </summary>
		public static MSDKPrimaryStoreItem GetPrimaryStoreItem(string identifier, bool flag)
		{
			MSDKPrimaryStoreItem found = new MSDKPrimaryStoreItem();
			IntPtr store = MSDK.Store_GetPrimaryStore();
			IntPtr items = Marshal.ReadIntPtr(store, IntPtr.Size);
			for(int i = 0; i < Marshal.ReadInt32(store); ++i)
			{
				MSDKStoreItem item = Marshal.PtrToStructure<MSDKStoreItem>(items + i * Marshal.SizeOf<MSDKStoreItem>());
				if(item.identifier == identifier)
					found.item = item;
			}
			return found;
		}

		public override void Start()
		{
			MSDK.Store_CallInit();
			Pause();
		}

		public void BuyItem(string identifier)
		{
			_identifier = identifier;
			IntPtr productId = Marshal.StringToHGlobalAnsi(identifier);
			_buyRequest = MSDK.IAPManager_CallBuyUsingProductId(productId);
			Marshal.FreeHGlobal(productId);
			Resume();
		}

		public override void Update()
		{
			if(_consumeRequest != 0)
			{
				if(MSDK.IAPManager_StatusConsumeProduct(_consumeRequest) != MSDK.msdk_Status.MSDK_ENDED)
					return;
				MSDK.IAPManager_ReleaseConsumeProduct(_consumeRequest);
				_consumeRequest = (char)0;
				Pause();
				_consumed.Execute(new InventoryTransaction());
			}
			else if(_buyRequest != 0 && MSDK.IAPManager_StatusBuyUsingProductId(_buyRequest) == MSDK.msdk_Status.MSDK_ENDED)
			{
				MSDK.msdk_PrimaryPurchaseResult result = Marshal.PtrToStructure<MSDK.msdk_PrimaryPurchaseResult>(MSDK.IAPManager_ResultBuyUsingProductId(_buyRequest));
				MSDK.IAPManager_ReleaseBuyUsingProductId(_buyRequest);
				_buyRequest = (char)0;
				if(result.status == MSDK.msdk_TransactionStatus.MSDK_TS_COMPLETED)
				{
					IntPtr productId = Marshal.StringToHGlobalAnsi(_identifier);
					_consumeRequest = MSDK.IAPManager_CallConsumeProduct(productId);
					Marshal.FreeHGlobal(productId);
					return;
				}
				Pause();
				if(result.status == MSDK.msdk_TransactionStatus.MSDK_TS_CANCELED)
					_canceled.Execute(true);
				else
					_released.Execute(true);
			}
		}

		public override void Stop()
		{
			MSDK.Store_Release();
		}
	}

	/// <summary>
	/// What GetPrimaryStoreItem gives: the store's item, empty when the store does not list it.
	/// </summary>
	public class MSDKPrimaryStoreItem
	{
		public MSDKStoreItem item;
	}

	/// <summary>
	/// An item of the primary store's listing, laid out as the native item.
	/// </summary>
	public struct MSDKStoreItem
	{
		public string identifier;
		public MSDKStorePack storePack;
	}

	public struct MSDKStorePack
	{
		public float m_price;
		public string m_formattedPrice;
	}
}
