/*
 * Sets up the game's context in three steps. Bind registers fourteen models, maps thirteen
 * controllers to event names and plugs two extensions. BindServices registers the services, with
 * one ScenarioService for each of three keys. DispatchStartEvents reads four JSON replies from
 * Resources, fills the models from them, marks each bound model READY, then opens the paddock and
 * starts the queue of start events. The private Load methods each turn one reply into model
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Json.Parser;
using Ownion.Context;
using OwnionLang.Model;
using QuestTool.Type;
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
		private static readonly string TIMED_PACKS_REPLY = "ServerReplies/TimedPacks";

		/// <summary>
		/// Handed to PerfExtension when Bind runs, so it must be assigned before then; if it is
		/// left unassigned, null is passed.
		/// </summary>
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
			BindModel<LangModel>();

			// Each controller is tied to one event name; DequeueStartEventController is bound to
			// the event that DispatchStartEvents dispatches last, and CheckTimedPackController to
			// the start event it may queue.
			BindController<SwitchPaddockHorseController>(PlayerEvent.SWITCH_PADDOCK_HORSE);
			BindController<SwitchCurrentHorseController>(PlayerEvent.SWITCH_CURRENT_HORSE);
			BindController<HealHorseController>(HorseEvent.HEAL_HORSE);
			BindController<SetHorseNameController>(HorseEvent.SET_HORSE_NAME);
			BindController<SwitchStableHorsesController>(StableEvent.SWITCH_STABLE_HORSES);
			BindController<ChangeStateController>(ApplicationEvent.CHANGE_STATE);
			BindController<SetEnableNotificationController>(UserEvent.SET_ENABLE_NOTIFICATION);
			BindController<UseMedikitController>(InventoryEvent.USE_MEDIKIT);
			BindController<DebugLogController>(ApplicationEvent.DEBUG_LOG);
			BindController<CheckTimedPackController>(TimedPackEvent.CHECK_TIMED_PACK);
			BindController<CancelActivitiesController>(ActivityEvent.CANCEL_ACTIVITIES);
			BindController<DequeueStartEventController>(StartingApplicationEvent.DEQUEUE_START_EVENT);
			BindController<GoToStoreController>(InventoryUIEvent.CHANGE_STORE_MAIN_STATE);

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
			// Three separate ScenarioService instances under the keys CHALLENGE, STORY_QUEST and
			// PS_QUEST, so each kind of scenario has its own instance and is looked up by its key.
			RegisterService(new ScenarioService(), ScenarioService.CHALLENGE);
			RegisterService(new ScenarioService(), ScenarioService.STORY_QUEST);
			RegisterService(new ScenarioService(), ScenarioService.PS_QUEST);
			RegisterService(new CompositingService());
			RegisterService(new ChangeHorseNameService());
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
			// The horse reply gives both the horse list and, under HorseParser.CURRENT_HORSE, the
			// id of the current horse.
			JSON horses = LoadReply(HORSES_REPLY);
			HorsesModel horsesModel = models.GetModel<HorsesModel>();
			horsesModel.SetHorses(HorseParser.Parse(horses), horses.ToUInt32(HorseParser.CURRENT_HORSE));
			horsesModel.state = ModelState.READY;

			// CustomizationModel is marked READY only after LoadInventory, because LoadInventory
			// fills its customization sets.
			LoadInventory(LoadReply(INVENTORY_REPLY));
			models.GetModel<InventoryModel>().state = ModelState.READY;
			models.GetModel<CustomizationModel>().state = ModelState.READY;

			JSON user = LoadReply(USER_REPLY);
			UserModel userModel = models.GetModel<UserModel>();
			userModel.enableNotification = StringBooleanParser.ParseField(user, "enable_notification");
			userModel.sicknessShield = user.ToInt("sickness_shield");
			userModel.genderId = user.ToInt("gender_id");
			userModel.state = ModelState.READY;
			// Each objective goes through LoadObjective and is pushed into NavigationModel before
			// that model is marked READY below.
			foreach (JSON objectiveJSON in user.ToArray<JSON>("objectives"))
				models.GetModel<NavigationModel>().PushObjective(LoadObjective(objectiveJSON));

			models.GetModel<ApplicationModel>().state = ModelState.READY;
			models.GetModel<SicknessModel>().state = ModelState.READY;
			// Timed packs must be loaded before the check below, which peeks at the player's timed
			// packs to decide whether a start event is queued.
			LoadTimedPacks(LoadReply(TIMED_PACKS_REPLY));
			models.GetModel<TimedPackModel>().state = ModelState.READY;
			models.GetModel<LangModel>().state = ModelState.READY;
			models.GetModel<PassiveTrainingModel>().state = ModelState.READY;
			models.GetModel<TrainersModel>().state = ModelState.READY;
			models.GetModel<InputModel>().state = ModelState.READY;
			models.GetModel<CameraModel>().state = ModelState.READY;
			models.GetModel<NavigationModel>().state = ModelState.READY;
			models.GetModel<StartingApplicationModel>().state = ModelState.READY;
			Debug.Log("MainContext - data in - " + horsesModel.GetPaddockHorses().Count + " paddock horses, " + horsesModel.GetStableHorses().Count + " stable horses.");

			// The main scene opens on the paddock; the start events then go out one by one, each
			// asking for the next once it is done.
			dispatcher.Dispatch(new Ownion.Event.MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.PADDOCK));
			// When the player has a timed pack, a CHECK_TIMED_PACK event is queued first; the
			// dispatch that follows starts taking events off the queue and runs even when nothing
			// was queued.
			StartingApplicationModel startingApplicationModel = models.GetModel<StartingApplicationModel>();
			if (models.GetModel<TimedPackModel>().PeekPlayerTimedPack() != null)
				startingApplicationModel.startEvents.Enqueue(new TimedPackEvent(TimedPackEvent.CHECK_TIMED_PACK, "start"));
			dispatcher.Dispatch(new Ownion.Event.MVCEvent(StartingApplicationEvent.DEQUEUE_START_EVENT));
		}

		private JSON LoadReply(string path)
		{
			// The path must name a TextAsset under Resources. If none is found, Resources.Load
			// returns null, reading text throws, and the rest of DispatchStartEvents does not run.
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
			// This dictionary belongs to CustomizationModel and is written in place, so the sets
			// built here are the ones that model holds.
			Dictionary<int, CustomizationSet> customizationSets = models.GetModel<CustomizationModel>().customizationSets;

			foreach (JSON itemJSON in inventory.ToArray<JSON>("items"))
			{
				Item item = new Item();
				item.uniqueId = itemJSON.ToUInt32("id");
				item.setId = itemJSON.ToInt("set_id");
				// Enum.Parse matches the JSON's category name to an enum member name,
				// case-sensitively, and throws on a name the enum lacks.
				item.mainCategory = (ItemMainCategoryType)Enum.Parse(typeof(ItemMainCategoryType), itemJSON.ToString("main_category"));
				item.subCategory = (ItemSubCategoryType)Enum.Parse(typeof(ItemSubCategoryType), itemJSON.ToString("sub_category"));
				item.translationFile = itemJSON.ToString("translation_file");
				item.localizedNameId = itemJSON.ToString("localized_name_id");
				item.thumbnailNames = itemJSON.ToArray<string>("thumbnail_names");
				inventoryModel.SetItemDefinition(item);

				// A set_id of -1 means the item is in no set. Any other id creates the set the
				// first time it appears and adds the item's id, so two items with set_id 7 give
				// set 7 holding both ids.
				if (item.setId != -1)
				{
					if (!customizationSets.ContainsKey(item.setId))
						customizationSets[item.setId] = new CustomizationSet();
					customizationSets[item.setId].itemIds.Add(item.uniqueId);
				}

				// The item is added once per owned unit: quantity 3 makes three AddItem calls, and
				// 0 or less makes none. Its definition is stored above either way.
				for (int i = 0; i < itemJSON.ToInt("quantity"); i++)
					inventoryModel.AddItem(item.uniqueId, SourceType.SET_ITEM);
			}

			// Complete sets are added only after all the items, from a plain list of set ids.
			foreach (int setId in inventory.ToArray<int>("complete_sets"))
				inventoryModel.AddCompleteSet(setId);
		}

		/// <summary>
		/// An objective of the player's; a story quest's activity tells whether it is mandatory.
		/// </summary>
		private Objective LoadObjective(JSON objectiveJSON)
		{
			Objective objective = new Objective();
			objective.type = (ObjectiveType)Enum.Parse(typeof(ObjectiveType), objectiveJSON.ToString("type"));
			// Only a story quest gets a related activity; other types keep whatever Objective sets
			// when it is constructed.
			if (objective.type == ObjectiveType.STORY_QUEST)
			{
				StoryQuest storyQuest = new StoryQuest();
				storyQuest.mandatoryQuest = StringBooleanParser.ParseField(objectiveJSON, "mandatory");
				objective.relatedActivity = storyQuest;
			}
			return objective;
		}

		/// <summary>
		/// The store's timed packs, what their item packs hold, the horses they may give, and the
		/// packs offered to the player with the seconds left on each.
		/// </summary>
		private void LoadTimedPacks(JSON reply)
		{
			TimedPackModel timedPackModel = models.GetModel<TimedPackModel>();
			InventoryModel inventoryModel = models.GetModel<InventoryModel>();

			// Timed packs are appended in reply order, while item packs and buyable horses are
			// stored by id, so a repeated id keeps the last entry.
			foreach (JSON packJSON in reply.ToArray<JSON>("timed_packs"))
			{
				TimedPack timedPack = new TimedPack();
				timedPack.id = packJSON.ToUInt32("id");
				timedPack.itemPackId = packJSON.ToUInt32("item_pack_id");
				timedPack.identifier = packJSON.ToString("identifier");
				timedPack.longTitleLocalizedFileName = packJSON.ToString("long_title_file");
				timedPack.longTitleLocalizedNameKey = packJSON.ToString("long_title_key");
				timedPack.showBonusPanel = StringBooleanParser.ParseField(packJSON, "show_bonus_panel");
				timedPack.pourcent = packJSON.ToInt("pourcent");
				timedPack.largePicture = packJSON.ToArray<string>("large_picture");
				timedPackModel.timedPacks.Add(timedPack);
			}

			foreach (JSON packJSON in reply.ToArray<JSON>("item_packs"))
			{
				ItemPack itemPack = new ItemPack();
				itemPack.id = packJSON.ToUInt32("id");
				itemPack.softCurrency = packJSON.ToInt("soft_currency");
				itemPack.hardCurrency = packJSON.ToInt("hard_currency");
				// isValid tells whether the pack gives a horse. The id is read whether or not the
				// key is present, so it is meaningful only when isValid is true.
				itemPack.horseIdWrapper.isValid = packJSON.fields.ContainsKey("horse_id");
				itemPack.horseIdWrapper.id = packJSON.ToUInt32("horse_id");
				// Each item is kept as a pair of its id in v0 and its effect in v1.
				foreach (JSON itemJSON in packJSON.ToArray<JSON>("items"))
					itemPack.itemIds.Add(new Fentanor.Type.Tuple<uint, uint>(itemJSON.ToUInt32("id"), itemJSON.ToUInt32("effect")));
				inventoryModel.itemPacks[itemPack.id] = itemPack;
			}

			foreach (JSON horseJSON in reply.ToArray<JSON>("buyable_horses"))
			{
				BuyableHorse horse = new BuyableHorse();
				horse.id = horseJSON.ToUInt32("id");
				horse.thumbnailName = horseJSON.ToString("thumbnail_name");
				horse.localizedNameKey = horseJSON.ToString("localized_name_key");
				inventoryModel.buyableHorses[horse.id] = horse;
			}

			foreach (JSON packJSON in reply.ToArray<JSON>("player_timed_packs"))
			{
				PlayerTimedPack playerTimedPack = new PlayerTimedPack();
				playerTimedPack.timedPackId = packJSON.ToUInt32("timed_pack_id");
				// The reply gives a duration, turned into an end time at load: with Timestamp.now
				// at 1000 and seconds_left 90, the end is 1090.
				playerTimedPack.serverEndDate = Timestamp.now + packJSON.ToInt("seconds_left");
				timedPackModel.playerTimedPacks.Add(playerTimedPack);
			}
		}
	}
}
