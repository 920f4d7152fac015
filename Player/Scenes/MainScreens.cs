/*
 * Builds the main scene's screens in code: each mediator sits on its own root object, and child
 * widgets are created and assigned to its inspector fields, mostly by reflection through
 * Scene.Set. Build must run before Wake. Build refills the static _roots list while every root
 * stays inactive, and each child is switched on at creation so it comes alive together with its
 * root. Wake then activates the roots in creation order, so the input engine and popups wake
 * before the mediators. Buttons get listeners bound to mediator methods, which is how a tap
 * reaches them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIManager;
using UIManager.InputSystem;
using OwnionLang.Type;
using Assets.Source.View.Layout;
using Prisaro.Asset;
using Prisaro.Mediator;
using Prisaro.Model;
using Prisaro.Type;
using Prisaro.Type.Enum;
using Prisaro.View;

namespace Player.Scenes
{
	/// <summary>
	/// The screens of the main scene: the popups, the input engine and each mediator on its own object
	/// with the widgets and assets its inspector holds. A button is named as the player taps it; the
	/// public methods of a mediator are reached through buttons, as the scene wires them.
	/// </summary>
	public static class MainScreens
	{
		/// <summary>
		/// Roots made by Root since the last Build, kept in creation order; Wake activates exactly
		/// these, so it depends on Build having run first.
		/// </summary>
		static readonly List<GameObject> _roots = new List<GameObject>();

		/// <summary>Builds the screens asleep; Wake then wakes them, after the context.</summary>
		public static void Build()
		{
			// Roots from an earlier Build are not destroyed here, only dropped from the list, so a
			// second Wake leaves them as they were.
			_roots.Clear();
			// Created first so it is the first root woken, ahead of every mediator.
			Root("InputEngine").AddComponent<InputEngine>();
			BuildPopups();

			// Loaded once and shared by the paddock mediator and the cancel-activity button
			// mediator.
			ActivityTranslations activities = Resources.Load<ActivityTranslations>("AssetsLibrary/ActivityTranslations");
			BuyingConfirmationTranslations confirmations = Resources.Load<BuyingConfirmationTranslations>("AssetsLibrary/BuyingConfirmationTranslations");

			BuildPaddock(activities, confirmations);
			GameObject navigation = Root("PaddockHorseNavigation");
			PaddockHorseNavigationMediator nav = navigation.AddComponent<PaddockHorseNavigationMediator>();
			// Scene.Set throws ArgumentException when neither the type nor any base declares the
			// named field, so a renamed private field makes the build fail here.
			Scene.Set(nav, "_horseLayout", Bullets("NavigationBullets", navigation.transform));
			Scene.Set(nav, "_applicationStateTriger", ApplicationState.PADDOCK);
			Scene.Set(nav, "_inputZoneEnumNavigation", InputZoneEnum.PADDOCK);

			HorseStatEnum[] stats = { HorseStatEnum.JUMP, HorseStatEnum.SPEED, HorseStatEnum.STAMINA };
			for (int i = 0; i < stats.Length; i++)
			{
				// The enum name is turned into capitalised form plus "Stat", e.g. JUMP gives "J" +
				// "ump" + "Stat" = "JumpStat", and that prefix also names every child, such as
				// "JumpStatValue".
				string name = stats[i].ToString().Substring(0, 1) + stats[i].ToString().Substring(1).ToLower() + "Stat";
				GameObject stat = Root(name);
				HorseTrainingStatMediator m = stat.AddComponent<HorseTrainingStatMediator>();
				Scene.Set(m, "_horseStat", stats[i]);
				Scene.Set(m, "_statValueText", Child<Text>(name + "Value", stat.transform));
				Scene.Set(m, "_maxStatValueText", Child<Text>(name + "Max", stat.transform));
				Scene.Set(m, "_statNameText", Child<Text>(name + "Name", stat.transform));
				// Each field name doubles as the child's name suffix, e.g. "JumpStat_statUpImage",
				// so the six images get distinct objects per stat.
				foreach (string image in new[] { "_statProgressValueImage", "_statTrainingPreviewImage", "_statTrainingPreviewOverflowImage", "_statTrainingPreviewOverflowFinalImage", "_skicknessImage", "_statUpImage" })
					Scene.Set(m, image, Child<Image>(name + image, stat.transform));
				// Every stat mediator receives all three translation tuples, not only the one
				// matching its own stat.
				Scene.Set(m, "_jumpStatTrad", Tuple("Stats", 1));
				Scene.Set(m, "_speedStatTrad", Tuple("Stats", 2));
				Scene.Set(m, "_staminaStatTrad", Tuple("Stats", 3));
				Scene.Set(m, "_statValueTextDefaultColor", Color.white);
				Scene.Set(m, "_statValueTextPreviewColor", Color.green);
			}

			GameObject training = Root("TrainingIcon");
			// The feedback list takes the child's GameObject, not the Image component on it.
			Scene.Set(training.AddComponent<HorseTrainingIconMediator>(), "_feedbacks", new List<GameObject> { Child<Image>("TrainingFeedback", training.transform).gameObject });
			GameObject sickness = Root("SicknessIcon");
			Scene.Set(sickness.AddComponent<HorseSicknessIconMediator>(), "_feedbacks", new List<GameObject> { Child<Image>("SicknessFeedback", sickness.transform).gameObject });

			GameObject confidence = Root("Confidence");
			HorseConfidenceUIMediator conf = confidence.AddComponent<HorseConfidenceUIMediator>();
			List<Text> confidenceTexts = new List<Text>();
			List<Image> confidenceIcons = new List<Image>();
			// The bound is inclusive, so there are six texts (0 to 5, reading "confidence 0/5" up
			// to "confidence 5/5") but only five stars, because stars are added only for i below
			// 5.
			for (int i = 0; i <= 5; i++)
			{
				confidenceTexts.Add(Child<Text>("Confidence" + i, confidence.transform));
				confidenceTexts[i].text = "confidence " + i + "/5";
				if (i < 5) confidenceIcons.Add(Child<Image>("ConfidenceStar" + i, confidence.transform));
			}
			Scene.Set(conf, "_confidenceText", confidenceTexts);
			Scene.Set(conf, "_confidenceIcons", confidenceIcons);

			GameObject apple = Root("Apple");
			AppleButtonMediator appleMediator = apple.AddComponent<AppleButtonMediator>();
			appleMediator.appleButton = Child<Button>("AppleButton", apple.transform);
			// The listener is added to the same button stored in appleButton, so tapping
			// "AppleButton" calls GiveApple.
			appleMediator.appleButton.onClick.AddListener(appleMediator.GiveApple);
			Child<Button>("AppleShopButton", apple.transform).onClick.AddListener(appleMediator.GoToShop);
			Scene.Set(appleMediator, "_count", Child<Text>("AppleCount", apple.transform));
			Scene.Set(appleMediator, "_sicknessShieldText", Child<Text>("AppleShieldTime", apple.transform));

			GameObject medikit = Root("MedikitStatus");
			MedikitStatusDisplayMediator medikitMediator = medikit.AddComponent<MedikitStatusDisplayMediator>();
			Scene.Set(medikitMediator, "_sicknessShieldText", Child<Text>("MedikitShieldTime", medikit.transform));
			medikitMediator._medikitImage = Child<Image>("MedikitImage", medikit.transform);
			medikitMediator._disabledColor = Color.gray;
			Child<Button>("MedikitShopButton", medikit.transform).onClick.AddListener(medikitMediator.GoToShop);

			foreach (SoundTypeEnum sound in new[] { SoundTypeEnum.SFX, SoundTypeEnum.MUSIC })
			{
				// SFX gets "SfxSlider" and MUSIC gets "MusicSlider"; each slider root carries only
				// the mediator, with no child widgets.
				GameObject slider = Root(sound == SoundTypeEnum.SFX ? "SfxSlider" : "MusicSlider");
				Scene.Set(slider.AddComponent<SliderSetVolumeMediator>(), "_soundType", sound);
			}

			GameObject notification = Root("NotificationButton");
			EnableNotificationButtonMediator notificationMediator = notification.AddComponent<EnableNotificationButtonMediator>();
			// Label gives each option visible text, so the screen printout shows "Yes" and "No"
			// once the root wakes.
			Scene.Set(notificationMediator, "_yesOption", Label("NotificationYes", "Yes", notification.transform));
			Scene.Set(notificationMediator, "_noOption", Label("NotificationNo", "No", notification.transform));

			GameObject cancel = Root("CancelActivityButton");
			CancelActivityButtonMediator cancelMediator = cancel.AddComponent<CancelActivityButtonMediator>();
			Scene.Set(cancelMediator, "_activityTranslations", activities);
			Scene.Set(cancelMediator, "_buyingConfirmationTranslations", confirmations);
		}

		public static void Wake()
		{
			foreach (GameObject root in _roots) root.SetActive(true);
		}

		/// <summary>The paddock screen: the horse's stats, the bullets, select and arrows, the left menu.</summary>
		static void BuildPaddock(ActivityTranslations activities, BuyingConfirmationTranslations confirmations)
		{
			GameObject paddock = Root("HorsePaddockUI");
			HorsePaddockUIMediator m = paddock.AddComponent<HorsePaddockUIMediator>();
			Transform t = paddock.transform;
			m._jump = Child<Text>("Jump", t); m._maxJump = Child<Text>("MaxJump", t); m._jumpCircle = Child<Image>("JumpCircle", t);
			m._speed = Child<Text>("Speed", t); m._maxSpeed = Child<Text>("MaxSpeed", t); m._speedCircle = Child<Image>("SpeedCircle", t);
			m._stamina = Child<Text>("Stamina", t); m._maxStamina = Child<Text>("MaxStamina", t); m._staminaCircle = Child<Image>("StaminaCircle", t);
			m.horseLayout = Bullets("PaddockBullets", t);
			m.selectButton = Child<Button>("SelectHorseButton", t);
			m.selectButton.onClick.AddListener(m.OnSelectHorse);
			Child<Button>("NextHorseButton", t).onClick.AddListener(m.OnNextHorse);
			Child<Button>("PreviousHorseButton", t).onClick.AddListener(m.OnPreviousHorse);
			// The training marker is the object of a Text labelled "in training", not an Image.
			m.trainingImage = Label("InTraining", "in training", t).gameObject;
			m.sickFeedback.Add(Label("Sick", "sick", t).gameObject);
			// These names build the field names "_leftMenuInventoryButton" and so on; each
			// spelling must match the mediator's field exactly, or Scene.Set throws.
			foreach (string button in new[] { "Inventory", "Stable", "Grooming", "Achievment" })
				Scene.Set(m, "_leftMenu" + button + "Button", Child<Button>(button + "Button", t));
			Scene.Set(m, "_activityTranslations", activities);
			Scene.Set(m, "_buyingConfirmationTranslations", confirmations);
		}

		/// <summary>The popups, hidden until pushed, registered with the popup manager by id.</summary>
		static void BuildPopups()
		{
			GameObject popups = Root("Popups");
			PopupManager manager = popups.AddComponent<PopupManager>();
			Transform t = popups.transform;

			// This popup gets no validate button (null) but does get a close button as its cancel.
			ChangeHorseNamePopupView name = Popup<ChangeHorseNamePopupView>("ChangeHorseNamePopup", PopupType.CHANGE_HORSE_NAME, null, "ChangeHorseNameCloseButton", manager);
			name.nameInputField = Child<InputField>("HorseNameField", name.transform);
			name.rideButton = Child<Button>("RideButton", name.transform);
			name.customizeButton = Child<Button>("CustomizeButton", name.transform);

			TextPopupView informative = Popup<TextPopupView>("InformativePopup", PopupType.INFORMATIVE, "InformativeOkButton", null, manager);
			// The child names are taken from the translation constants, so the Text objects are
			// named after those keys.
			Child<Text>(InformativePopupTranslations.TITLE, informative.transform);
			Child<Text>(InformativePopupTranslations.CONTENT, informative.transform);

			// This popup's id is passed as a plain number rather than taken from an enum like its
			// neighbours.
			TextPopupView confirmation = Popup<TextPopupView>("ConfirmationPopup", 27, "ConfirmButton", "ConfirmCancelButton", manager);
			Child<Text>("Title", confirmation.transform);

			TimedPackPopup pack = Popup<TimedPackPopup>("TimedPackPopup", (int)ViewList.TimedPackPopup, "BuyButton", "TimedPackCancelButton", manager);
			Transform p = pack.transform;
			pack.titleText = Child<Text>("TimedPackTitle", p);
			pack.image = Child<Image>("TimedPackImage", p);
			pack.priceText = Child<Text>("TimedPackPrice", p);
			pack.pourcentText = Child<Text>("TimedPackPourcent", p);
			pack.timerText = Child<Text>("TimedPackTimer", p);
			pack.bonusPanel = Child<Image>("BonusPanel", p).gameObject;
			pack.powerUpText = Child<Text>("PowerUp", pack.bonusPanel.transform);
			pack.superPowerText = Child<Text>("SuperPower", pack.bonusPanel.transform);
			// Six pack items, each with its thumbnail Image on the item's own object and Text
			// children for name and quantity, added in order to packItemUIs.
			for (int i = 0; i < 6; i++)
			{
				PackItemUI item = Child<PackItemUI>("PackItem" + i, p);
				item.thumbnail = item.gameObject.AddComponent<Image>();
				item.nameText = Child<Text>("PackItem" + i + "Name", item.transform);
				item.quantityText = Child<Text>("PackItem" + i + "Quantity", item.transform);
				pack.packItemUIs.Add(item);
			}
			pack.equusTranslatationTuple = Tuple("Store", 1);
			pack.gemsTranslationTuple = Tuple("Store", 2);
			pack.itemMainCategoryTranslations = Resources.Load<ItemMainCategoryTranslations>("AssetsLibrary/ItemMainCategoryTranslations");
			pack.itemSubCategoryTranslations = Resources.Load<ItemSubCategoryTranslations>("AssetsLibrary/ItemSubCategoryTranslations");
		}

		static T Popup<T>(string name, int id, string validate, string cancel, PopupManager manager) where T : AbstractPopupView
		{
			// Child switches the view on, so the next line turns it off again; the view therefore
			// stays hidden after the Popups root wakes, until the manager shows it.
			T view = Child<T>(name, manager.transform);
			view.gameObject.SetActive(false);
			view.id = id;
			if (validate != null) view.validateButton = Child<Button>(validate, view.transform);
			if (cancel != null) view.cancelButton = Child<Button>(cancel, view.transform);
			// The manager finds views through this list, matched by the id set above.
			manager.views.Add(view);
			return view;
		}

		static GameObject Root(string name)
		{
			// Scene.Object returns the object inactive and unparented, so nothing on a root runs
			// before Wake.
			GameObject go = Scene.Object(name);
			_roots.Add(go);
			return go;
		}

		/// <summary>A widget on a child object, asleep until its root wakes.</summary>
		static T Child<T>(string name, Transform parent) where T : Component
		{
			// The object's own flag is set active, but it stays inactive in the hierarchy while
			// its root is off. Its components therefore wake only when the root is activated.
			GameObject go = Scene.Object(name, parent);
			go.SetActive(true);
			return go.AddComponent<T>();
		}

		static Text Label(string name, string text, Transform parent)
		{
			Text label = Child<Text>(name, parent);
			label.text = text;
			return label;
		}

		static PaginationBulletLayout Bullets(string name, Transform parent)
		{
			PaginationBulletLayout layout = Child<PaginationBulletLayout>(name, parent);
			// Four bullet Images, named by suffixing 0 to 3 to the layout's name, are created as
			// children of the layout and listed in order.
			for (int i = 0; i < 4; i++) layout.bullets.Add(Child<Image>(name + i, layout.transform));
			return layout;
		}

		static TranslationTuple Tuple(string file, int key)
		{
			// Pairs a translation file name with a numeric key; the same pair shape is used for
			// the stats, the store currency texts and the pack popup.
			TranslationTuple tuple = new TranslationTuple();
			tuple.file = file;
			tuple.key = key;
			return tuple;
		}
	}
}
