using System;
using System.Collections.Generic;
using UnityEngine;
using Json.Parser;
using Ownion.Context;
using Ownion.Model;
using OwnionMusic.Context;
using ZalriRo.Context;
using ZalriRo.Type;
using Assets.Source.Service;
using Prisaro.Controller;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Model.Customization;
using Prisaro.Parser;
using Prisaro.Service;
using Prisaro.Type;
using Prisaro.Type.Customization;
using Prisaro.Type.Enum;

namespace Prisaro.Context
{
	/// <summary>
	/// The game's context: binds the game's models, controllers and services and plugs the
	/// performance and music extensions. At start it fills the models from the server's replies.
	/// </summary>
	public class MainContext : AbstractContext
	{
		/// <summary>
		/// The server's replies, as Resources paths.
		/// </summary>
		private static readonly string HORSES_REPLY = "ServerReplies/Horses";
		private static readonly string INVENTORY_REPLY = "ServerReplies/Inventory";
		private static readonly string USER_REPLY = "ServerReplies/User";

		public PerformanceParameterLibrary perfLibrary = null;

		public override void Bind()
		{
			// VisitingPaddockModel is left out: its presence would switch the paddock to visiting mode.
			BindModel<ApplicationModel>();
			BindModel<HorsesModel>();
			BindModel<InventoryModel>();
			BindModel<CustomizationModel>();
			BindModel<UserModel>();
			BindModel<SicknessModel>();
			BindModel<TimedPackModel>();
			BindModel<StartingApplicationModel>();
			BindModel<PassiveTrainingModel>();
			BindModel<TrainersModel>();
			BindModel<InputModel>();
			BindModel<CameraModel>();
			BindModel<NavigationModel>();

			BindController<SwitchPaddockHorseController>(PlayerEvent.SWITCH_PADDOCK_HORSE);
			BindController<SwitchCurrentHorseController>(PlayerEvent.SWITCH_CURRENT_HORSE);
			BindController<HealHorseController>(HorseEvent.HEAL_HORSE);
			BindController<SetHorseNameController>(HorseEvent.SET_HORSE_NAME);
			BindController<SwitchStableHorsesController>(StableEvent.SWITCH_STABLE_HORSES);
			BindController<ChangeStateController>(ApplicationEvent.CHANGE_STATE);
			BindController<SetEnableNotificationController>(UserEvent.SET_ENABLE_NOTIFICATION);
			BindController<UseMedikitController>(InventoryEvent.USE_MEDIKIT);
			BindController<DebugLogController>(ApplicationEvent.DEBUG_LOG);

			PlugExtension(new PerfExtension(perfLibrary));
			PlugExtension(new MusicContextExtension());
		}

		public override void BindServices()
		{
			RegisterService(new InGameNotificationService());
			RegisterService(new DuplicatedItemsService());
			RegisterService(new MusicService());
			RegisterService(new LoadAssetService());
			RegisterService(new MSDKPrimaryStoreService());
			RegisterService(new NetworkService());
			RegisterService(new ScenarioService(), ScenarioService.CHALLENGE);
			RegisterService(new ScenarioService(), ScenarioService.STORY_QUEST);
			RegisterService(new ScenarioService(), ScenarioService.PS_QUEST);
			RegisterService(new CompositingService());
			RegisterService(new CompleteSetsService());
			RegisterService(new DebugLogOnServerService());
			RegisterService(new AutoUseItemService());
			RegisterService(new AssetPoolService());
		}

		/// <summary>
		/// Each model is ready once its data is in.
		/// </summary>
		public override void DispatchStartEvents()
		{
			JSON horses = LoadReply(HORSES_REPLY);
			HorsesModel horsesModel = models.GetModel<HorsesModel>();
			horsesModel.SetHorses(HorseParser.Parse(horses), horses.ToUInt32(HorseParser.CURRENT_HORSE));
			horsesModel.state = ModelState.READY;

			LoadInventory(LoadReply(INVENTORY_REPLY));
			models.GetModel<InventoryModel>().state = ModelState.READY;
			models.GetModel<CustomizationModel>().state = ModelState.READY;

			JSON user = LoadReply(USER_REPLY);
			UserModel userModel = models.GetModel<UserModel>();
			userModel.enableNotification = StringBooleanParser.ParseField(user, "enable_notification");
			userModel.sicknessShield = user.ToInt("sickness_shield");
			userModel.genderId = user.ToInt("gender_id");
			userModel.state = ModelState.READY;

			models.GetModel<ApplicationModel>().state = ModelState.READY;
			models.GetModel<SicknessModel>().state = ModelState.READY;
			models.GetModel<TimedPackModel>().state = ModelState.READY;
			models.GetModel<PassiveTrainingModel>().state = ModelState.READY;
			models.GetModel<TrainersModel>().state = ModelState.READY;
			models.GetModel<InputModel>().state = ModelState.READY;
			models.GetModel<CameraModel>().state = ModelState.READY;
			models.GetModel<NavigationModel>().state = ModelState.READY;
			models.GetModel<StartingApplicationModel>().state = ModelState.READY;
			Debug.Log("MainContext - data in - " + horsesModel.GetPaddockHorses().Count + " paddock horses, " + horsesModel.GetStableHorses().Count + " stable horses.");
		}

		private JSON LoadReply(string path)
		{
			JSON reply = new JSON();
			reply.serialized = Resources.Load<TextAsset>(path).text;
			return reply;
		}

		/// <summary>
		/// The catalogue's items with the quantity the player owns; the items of a set make the set.
		/// </summary>
		private void LoadInventory(JSON inventory)
		{
			InventoryModel inventoryModel = models.GetModel<InventoryModel>();
			Dictionary<int, CustomizationSet> customizationSets = models.GetModel<CustomizationModel>().customizationSets;

			foreach (JSON itemJSON in inventory.ToArray<JSON>("items"))
			{
				Item item = new Item();
				item.uniqueId = itemJSON.ToUInt32("id");
				item.setId = itemJSON.ToInt("set_id");
				item.mainCategory = (ItemMainCategoryType)Enum.Parse(typeof(ItemMainCategoryType), itemJSON.ToString("main_category"));
				item.subCategory = (ItemSubCategoryType)Enum.Parse(typeof(ItemSubCategoryType), itemJSON.ToString("sub_category"));
				item.translationFile = itemJSON.ToString("translation_file");
				item.localizedNameId = itemJSON.ToString("localized_name_id");
				item.thumbnailNames = itemJSON.ToArray<string>("thumbnail_names");
				inventoryModel.SetItemDefinition(item);

				if (item.setId != -1)
				{
					if (!customizationSets.ContainsKey(item.setId))
						customizationSets[item.setId] = new CustomizationSet();
					customizationSets[item.setId].itemIds.Add(item.uniqueId);
				}

				for (int i = 0; i < itemJSON.ToInt("quantity"); i++)
					inventoryModel.AddItem(item.uniqueId, SourceType.SET_ITEM);
			}

			foreach (int setId in inventory.ToArray<int>("complete_sets"))
				inventoryModel.AddCompleteSet(setId);
		}
	}
}
