/*
 * Runs the game's on-screen interface as a scene singleton. It covers the main, new-game,
 * map-list, options and help windows, the HUD stat bars, toast notifications, sleeping, gold
 * purchases, ads, daily rewards, rating and Facebook sharing. Start sets Singleton and schedules
 * the automatic ads. Init builds the entry menu and applies the stored quality, GUI scale and
 * reward state, and OnMapLoaded switches into play. API_SwitchMenuMode moves between menu and
 * play: it hides every window, sets Main.FixedTimeScale once a map has started, and tells
 * CoreGameplay that the menu opened or closed. Settings and reward bookkeeping are kept in
 * PlayerPrefs keys and read back whenever a window refreshes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Advertisements;

//To show things on screen
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Facebook.Unity;

/// <summary>
/// Overrides Init, OnMapLoaded and OnChangedActiveItem from IUIController. The static input flags
/// below are shared with other systems, which read them instead of polling Input themselves.
/// </summary>
public class UIGamePlayMain : IUIController{ 
	/// <summary>
	/// Keys for GetTextForHelpTopics. The help dropdown in OnHelpTopicChanged uses its own index
	/// order, not the order of this enum.
	/// </summary>
	public enum HelpTopics{
		GettingStarted,
		Gold,
		ItemShop,
		Crafting,
		AboutHook,
		AboutHealing,
		AboutFood,
		AboutWater,
		AboutBuilding,
		AboutCatchingNet,
		AboutPotatoes,
		AboutPalms,
		AboutShark,
		AboutItems,
		AboutInventory
	}

	/// <summary>
	/// Set by OnPointerDownSafe only on a left-button press. OnGUI clears it, so it reads as a
	/// one-frame press; IsInfMouseDownSafe stays true until OnPointerUpSafe sees the release.
	/// </summary>
	public static	bool 	IsMouseDownSafe = false;
	public static	bool 	IsInfMouseDownSafe = false;
	/// <summary>
	/// Set in Clicked_UseItemDown, cleared on release and by every OnGUI pass, so it marks only the
	/// frame in which USE was pressed.
	/// </summary>
	public static	bool 	bUseDownThisFrame = false;
	/// <summary>
	/// While true, Update adds scaled frame time to time_total_use and broadcasts the running total
	/// through CoreGameplay.
	/// </summary>
	public static	bool 	bUseHeld = false;
	public static	bool 	bRotateHeld = false;
	/// <summary>
	/// Look sensitivity pushed here by the options slider so it can be read without going through
	/// DataSystem.
	/// </summary>
	public static	float	GlobalSensivity = 1f;
	/// <summary>
	/// Seconds the rotate button has been held; reset to zero on each press and sent with
	/// SendToAll_OnRotateEnd on release.
	/// </summary>
	public static float time_total_rotate = 0f;
	public GameObject MultiplayerButton;
	public static float time_total_use = 0f;
	/// <summary>
	/// Its referenceResolution is rewritten by UpdateGUISCaleFromUserPrefs and read by
	/// GetCanvasScalerScreenScale.
	/// </summary>
	public CanvasScaler CanvasScalerForCanvas1;


	//
	public 			GameObject 	NotificationBox;
	public 			Text 	NotificationText;
	public 			Text 	InventoryText;
	public 			Text 	CurrentItemText;
	//
	public 			Button 		PrefabButton3D;
	/// <summary>
	/// Templates that createButton3D and createHint3D clone; each must carry a MyButton3D
	/// component.
	/// </summary>
	public 			Button 		PrefabHint3D;
	//
	public 			Button 		ResumeBtn;
	public 			GameObject 	Overlay_Menu;
	//
	public 	static 	UIGamePlayMain 	Singleton;
	//
	public 			GameObject 	WindowMain;
	public 			GameObject 	WindowNewGame;
	public 			GameObject 	WindowGameList;
	public 			GameObject 	WindowHelpTopics;
	//
	public 			UnityEngine.Object 		Prefab_DefaultBtn;
	/// <summary>
	/// Cloned once per save file in the map-list window. It needs a DefaultButtonHandler and a Text
	/// on its first child.
	/// </summary>
	public 			UnityEngine.Object 		Prefab_DefaultBtnForMapLoading;
	//
	public ScrollRect ScrollView_GameList;
	public InputField Input_NewGameName;
	//
	public GameObject MapLoadingScreen;
    //
	public Button Btn_Back;
	public Button Btn_ShowMenu;
	//
	public Image FillFood;
	public Image FillHeart;
	public Image FillDrink;
	//
	public bool IsGameMenuMode;

	//
	public Text RevokeWindowDeathReason;
	//
	public Button RestoreIapsBtn;
	//
	public GameObject Hud;
	//
	public Text HelpTopicDesc;
	//
	private float AdInterval = 240f;
	/// <summary>
	/// Cooldown for the free-gold rewarded video only. Interstitial "video" ads are gated
	/// separately by AdInterval (240 s) in CanShowNormalAd.
	/// </summary>
	private float MinSecsToShowNextRewardedAd = 100f;

	public GameObject[] HidesForAndroid;
	/// <summary>
	/// Makes RegisterForLocalNotifsAndUpdateNotifs run its work once per instance, even though
	/// every map load schedules it again.
	/// </summary>
	private bool WasNotifsRegistered = false;
	//
	public Image FracCircle;
	/// <summary>
	/// Realtime of the last ad that ShowAd let through, from any zone. It starts at 0, so the first
	/// interstitial can appear only 240 s after startup.
	/// </summary>
	private float LastAdTime = 0f;
	//
	public GameObject[] HideWhenNoAds;
	//
	public GameObject OptionsWin;
	//
	public static Vector2 dragDeltaTapDet;
	//
	public GameObject SteeringInfoScreen;
	public GameObject GameExitButton;
	//
	private bool gameStared = false;
	//
	public Slider SensivitySlider;
	//
	public Dropdown DropdownControllingMode;
	//
	public Text SharkDestroyingNotif;
	//
	public GameObject SleepingWindow;
	/// <summary>
	/// Hours to sleep, 1 to 24, set from the slider. The same number is also the gold price and the
	/// health gain.
	/// </summary>
	private int sleepingTime;
	public Slider SleepingTimeSlider;
	public Text SleepingTxtTime;
	public Text SleepingTxtPriceGold;
	//
	public RawImage FullScreenDamage;
	//
	public Button UseBtn;
	//
	public Button BtnBackBuildable;
	//
	public Animator AnimatorFood;
	public Animator AnimatorHealth;
	public Animator AnimatorDrink;
	//
	public Text GoldAmountLabel;
	//
	public GameObject JoystickSystem;
	public Button NextItemBtn;
	public Button NextRotBtn;
	//
	public Dropdown WaterQualityDropdown;
	public Dropdown GraphicsQualityDropdown;
	public GameObject AutoQualityChooser;
	public Dropdown DropdownDifficulity;
	public GameObject[] WaterQualitis;
	//
	public GameObject RevokeDeathWindow;
	//
	private float lastRewardedAdTime = 0f;
	//
	int m_frameCounter = 0;
	/// <summary>
	/// Frame-rate sampling state used by PerfromanceTask: frames counted and time summed until
	/// m_refreshTime has passed.
	/// </summary>
	float m_timeCounter = 0.0f;
	float m_lastFramerate = 0.0f;
	public float m_refreshTime = 0.1f;
	public Text InfoTxt;
	//
	public Slider SliderGUISCale;
	//
	public GameObject Window_GoldPurchables;
	//
	public DailyRewardItem[] DailyRewards;
	public Button ClaimRwrd;
	/// <summary>
	/// Set by ProcessDailyRewards only when today's reward is still unclaimed. ClaimReward does
	/// nothing while it is null.
	/// </summary>
	public DailyRewardItem TodayDailyRewardItem;
	public GameObject[] ElementsToShowBeforeClaimed;
	public GameObject[] ElementsToShowAfterClaimed;
	/// <summary>
	/// Captured before the rewarded ad starts, so the callback pays the amount that was offered
	/// when the claim began.
	/// </summary>
	private int GoldForDailyReward = 0;
	public GameObject DailyRewardWindow;
	//
	public GameObject ImagePreviewWin;
	public RawImage ImagePreviewTex;
	//
	public GameObject FBInviteFriendsOfferWindow;

	//
	public GameObject Window_GameRating;
	/// <summary>
	/// Set by RateGame and read by CloseRatingWindow after a short delay.
	/// </summary>
	bool allowRating = false;
	public RawImage[] RatingStars;
	public GameObject CredtisWindow;
	public GameObject CredtisBtn;
	public GameObject PremiumMapWindow;
	/// <summary>
	/// Each entry gets OnShow every time the premium maps window opens.
	/// </summary>
	public StreamableImage[] streamableImagesToFetch;

	/// <summary>
	/// Returns the screen height divided by the canvas reference height. The two branches give the
	/// same ratio: with a reference of 600, a height of 900 gives 1 + 300/600 = 1.5, and a height
	/// of 480 gives 480/600 = 0.8.
	/// </summary>
	public float GetCanvasScalerScreenScale(){
		float currWindowH = Screen.height;
		float refResOrg = CanvasScalerForCanvas1.referenceResolution.y;
		float newScale;
		if (currWindowH > refResOrg) {
			float frac = (currWindowH - refResOrg) / refResOrg;
			newScale = 1f + frac;
		} else {
			newScale = currWindowH / refResOrg;
		}
		return newScale;
	}

	/// <summary>
	/// Deactivates every listed object; Init calls this on each menu entry.
	/// </summary>
	public void HideForAndroid(){
		for (int i = 0; i < HidesForAndroid.Length; i++) {
			HidesForAndroid [i].SetActive (false);
		}
	}

	/// <summary>
	/// The flag makes any later call return at once, so the update runs at most once per instance.
	/// </summary>
	public void RegisterForLocalNotifsAndUpdateNotifs(){
		if (WasNotifsRegistered) {
			return;
		}

		updateLocalNotificationsSystem ();
		WasNotifsRegistered = true;
	}

	public static void updateLocalNotificationsSystem(){
	}

	//
	public string GetTextForHelpTopics(HelpTopics topic){
		// Each topic maps to a fixed description. A value outside the enum falls to default and
		// yields a single space, the same blank that OnHelpTopicChanged uses.
		switch (topic) {
		case HelpTopics.GettingStarted:
			return "Hook is the only item you have at the beginning of the game. Use it to catch other items that are floating in the ocean. Don't get into the water, because Shark will attack and kill you. You should focus on collecting items, so you can craft things. Start with crafting empty mug and Water Purifier in order to get drinkable water. Then craft fishing rod and Cooker so you can get some better food. After that you can try planting potatoes and palms or expanding the raft."; 
		case HelpTopics.Gold:
			return "Coming soon!";
		case HelpTopics.ItemShop:
			return "Coming soon!";
		case HelpTopics.Crafting:
			return "Crafting is a process of making items from other items. For example, you can make rope from leaves, or the fishing rod from rope and wooden planks. You can only craft new items if you have sufficient funds. Crafting is located in the Craft menu.";
		case HelpTopics.AboutHook:
			return "Hook is very useful for getting items from ocean. You can't just get into the water because shark will attack and kill you. You should use hook to catch floating stuff, like leaves, wood, scrap, barrels and boxes. Remember that the longer you hold the USE button, the farther hook will travel.";
		case HelpTopics.AboutHealing:
			return "You can heal yourself by eating food and drinking purified water. You can't drink the salt water taken directly from ocean. Also remember that it's better to cook your food before eating, because cooked food will give you more health.";
		case HelpTopics.AboutFood:
			return "Food is very important for your survival. You will die if you don't eat.\nYou can find food in barrels and creates (potatoes) or get it from ocean (fishes).\nYou need to craft the Fishing Rod in order to catch fishes.\nAlso remember that it's better to cook your food before eating, because cooked food will give you more health. You can cook your food with the Cooker. You can build the Cooker in the Craft Menu and then select it and press USE to place it on the raft. After that just select the item you want to cook, go to the Cooker and press USE to start cooking. Wait until it's ready and then press the big button in the 3D view to pickup cooked food.";
		case HelpTopics.AboutWater:
			return "Water is very important for your survival. You will die if you don't drink.\nIn order to get water, you must craft the empty mug from some scraps. Collect scrap from the ocean and then use Craft menu to craft empty mug. Then you should fill it with salt water - just equip the empty mug, go look at the ocean and press USE. Now you will get salt water mug. Salt water must be purified before drinking, so it can become drinkable. You must craft and build a Water Purifier. After the Water Purifier is build, go to it with Salt Water mug equipped and press USE. The Water Purifier will start purifying the salt water, what you can easily observe because the fire will be visible. Wait until it's finished and press the big button in the 3D view over the purifier to collect the drinkable water mug. After that you can equip it and drink with USE button.";
		case HelpTopics.AboutBuilding:
			return "First you should craft the hammer. Hammer is the only item you need in order to expand your raft. Then equip hammer and use the control buttons to switch between buildables. Arrow button allows you to browse through the available objects and the rotation button allows you to change the orientation of the object. The new object is shown in green colour if you have enough items to build it, otherwise it will be shown red. You can build floor, walls, windows, balustrades, stairs and item catchers. Remember that you can always destroy wrongly placed object with Axe.";
		case HelpTopics.AboutCatchingNet:
			return "First you should craft and equip the hammer. Then you can cycle between buildables, one of them is the item catching net. Item catching net is automatically catching every item that passes trough, so you can collect them easily later. This is very useful especially at the later stages of game, so you can expand your raft really fast.";
		case HelpTopics.AboutPotatoes:
			return "Potatoes are sometimes found in boxes and barrels, but you can also harvest them yourself. First you need to craft the seedbox and then place it on your raft. After that equip the potato, go to the seedbox, look at it and press USE. You should receive the notification that you have planted the potatoe. You can plant up to 3 potatoes in the single seedbox. Now wait patiently, they will grow over time and you'll be able to harvest them when they're ready.";
		case HelpTopics.AboutPalms:
			return "Palms, like the potateos, can be also planted and harvested. You need to find palm seeds in the boxes or barrels, and then craft the palm box. After that just equip the seeds and USE them on palm box. Wait patiently while the tree is growing. Then you should craft an axe and use it to harvest the tree. You will get a lot of planks that way.";
		case HelpTopics.AboutShark:
			return "Shark is very aggressive and dangerous, so you should always avoid swimming in the water. In worst case you can always try to scare it away with melee weapons like spear, axe or crowbar. Sharks are also afraid of the fire, so creating torch might be a good idea. But don't get too risky, because you can lose all your items when shark kills you!";
		case HelpTopics.AboutItems:
			return "There are many items in our game. We will also add more items in next updates, so stay tuned. Items can be looted from the ocean or crafted. Of course, you can also buy anything you want in our shop. Some items have special functions, for example only fishing rod can be used to catch fish. You can find out more about items by reading their in-game descriptions.";
		case HelpTopics.AboutInventory:
			return "In the inventory you can find items that you currently have. You can tap them to equip them or drag them to the fast access bar at the bottom of the screen. You must equip item before using it. Remember that you will lose all your items when you die."; 
		default:
			return " ";
		}

	}

	/// <summary>
	/// id is the dropdown index and 0 is the blank entry. The order differs from the enum: index 2
	/// shows AboutShark and index 3 shows AboutItems. Any index above 15 clears the text.
	/// </summary>
	public void OnHelpTopicChanged(int id){
		switch (id) {
		case 0:
			HelpTopicDesc.text = " ";
			break;
		case 1:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.GettingStarted);
			break;
		case 2:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutShark);
			break;
		case 3:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutItems);
			break;
		case 4:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutInventory);
			break;
		case 5:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.Crafting);
			break;
		case 6:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.ItemShop);
			break;
		case 7:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.Gold);
			break;
		case 8:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutHealing);
			break;
		case 9:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutWater);
			break;
		case 10:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutFood);
			break;
		case 11:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutBuilding);
			break;
		case 12:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutHook);
			break;
		case 13:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutCatchingNet);
			break;
		case 14:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutPotatoes);
			break;
		case 15:
			HelpTopicDesc.text = GetTextForHelpTopics (HelpTopics.AboutPalms);
			break;
		default:
			HelpTopicDesc.text = " ";
			break;
		}
		//
	}

	/// <summary>
	/// Image.fillAmount clamps to 0..1, so values outside that range just show an empty or full
	/// circle.
	/// </summary>
	public void API_SetFracCircleFrac(float frac){
		FracCircle.fillAmount = frac;
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so ads count as active until RemoveAds
	/// stores 1.
	/// </summary>
	public static bool AreAdsRemoved(){
		return PlayerPrefs.GetInt ("removed_ads") == 1 ? true : false;
	}

	public void Clicked_BuyRemoveAds(){
		// Only starts the store purchase. The removed-ads flag is written by RemoveAds, not here.
		CoreGameplay.Singleton.iaps.BuyProductID ("rft.remove__ads");
	}

	/// <summary>
	/// Objects in HideWhenNoAds are shown while ads are active and hidden once ads are removed,
	/// following whatever is stored in PlayerPrefs at the time of the call.
	/// </summary>
	public void checkAndHideRemoveAdsBtn(){
		if (AreAdsRemoved ()) {
			foreach (GameObject ob in HideWhenNoAds) {
				ob.SetActive (false);
			}
		} else {
			foreach (GameObject ob in HideWhenNoAds) {
				ob.SetActive (true);
			}
		}
	}

	public void Clicked_RestoreIaps(){
		CoreGameplay.Singleton.iaps.RestorePurchases ();
	}

	public void RemoveAds(){
		PlayerPrefs.SetInt ("removed_ads", 1);
	}

	/// <summary>
	/// Example: LastAdTime 0 and realtime 300 gives 300 ≥ 240, so an ad may show; after an ad at
	/// 300 the next one may show at 540.
	/// </summary>
	private bool CanShowNormalAd(){
		if (AreAdsRemoved ())
			return false;
		return Time.realtimeSinceStartup - LastAdTime >= AdInterval? true : false;
	}

	/// <summary>
	/// Only the "video" zone is throttled and blocked by remove-ads. Rewarded zones always go
	/// through. The callback reaches the caller through ShowOptions.resultCallback.
	/// </summary>
	public void ShowAd(string zone, System.Action<ShowResult> callback, bool pauseGameDuringAd = true){
		if (zone == "video" && !CanShowNormalAd ()) {
			return;
		}
		// This stamp is taken for rewarded zones too, so watching a rewarded video also pushes
		// back the next automatic interstitial.
		LastAdTime = Time.realtimeSinceStartup;
		if (string.IsNullOrEmpty(zone))
			zone = null;
		ShowOptions options = new ShowOptions ();
		options.resultCallback = callback;
		Advertisement.Show (zone, options);
	}

	//

	public void SetControllingMode(int id){
		// Stored as an int preference; 0 when never set. Update turns the joystick on only for
		// mode 1.
		PlayerPrefs.SetInt ("controlling_mode", id);
	}

	public int GetControllingMode(){
		return PlayerPrefs.GetInt ("controlling_mode");
	}

	/// <summary>
	/// Every button press first rolls the chance of the rating window. Each handler has one
	/// BtnType, so at most one branch below acts.
	/// </summary>
	public void OnButtonAction(DefaultButtonHandler handler){
		DecideToShowRaitingWindow ();
		if (handler.BtnType == ButtonType.Show_CreateMap) {
			ShowWindow (WindowType.NewGame);
		}
		if (handler.BtnType == ButtonType.Show_MapList) {
			ShowWindow (WindowType.GameList);
		}
		if (handler.BtnType == ButtonType.Show_MainMenuAkaBack) {
			ShowWindow (WindowType.Main);
		}
		if (handler.BtnType == ButtonType.Pause) {
			// false means menu mode: the overlay is shown and FixedTimeScale drops to 0 before the
			// autosave.
			API_SwitchMenuMode (false);
			MapSystem.Singleton.autoSaveGame ();
		}
		if (handler.BtnType == ButtonType.Options) {
			ShowWindow (WindowType.Options);
		}
		if (handler.BtnType == ButtonType.HelpTopics) {
			ShowWindow (WindowType.HelpTopics);
		}
		if (handler.BtnType == ButtonType.Resume) {
			API_SwitchMenuMode (true);
		}
		//
		if (handler.BtnType == ButtonType.LoadMap) {
			API_LoadMapNice (handler.DataStr);
		}
		if (handler.BtnType == ButtonType.CreateMap) {
			// The name must be at least one character long. Existence is checked on name + ".sav",
			// for example "Raft" checks "Raft.sav". On success the new map is loaded at once.
			if (Input_NewGameName.text.Length >= 1) {
				if (!DataSystem.isMapExisting (Input_NewGameName.text + ".sav")) {
					bool status = MapSystem.API_CreateMap (Input_NewGameName.text);
					if (status) {
						API_LoadMapNice (Input_NewGameName.text);
					} else {
						API_ShowNotification ("Failed to create map.");
					}
				} else {
					API_ShowNotification ("Map exists. Choose another name.");
				}
			} else {
				API_ShowNotification ("Name too short.");
			}
		}
		//
	}

	//
	public void API_LoadMapNice(Stream s){
		// The loading screen stays up until OnMapLoaded hides it.
		MapLoadingScreen.SetActive(true);
		MapSystem.API_LoadMap (s);
	}

	public void API_LoadMapNice(string mapName){
		// Same as the Stream overload but loads by save name, which is the DataStr set on each
		// map-list button.
		MapLoadingScreen.SetActive(true);
		MapSystem.API_LoadMap (mapName);
	}

	public void OnPointerDownSafe(){
		// Input.GetMouseButtonDown(0) must also be true this frame, so only a fresh left-button
		// press sets the flags.
		if (Input.GetMouseButtonDown (0)) {
			IsMouseDownSafe = true;
			IsInfMouseDownSafe = true;
		}
	}

	public void OnDragOnTapDetector(BaseEventData evData){
		PointerEventData pData = evData as PointerEventData;
		// Keeps the last pointer delta in screen space; it is not cleared, so readers see the
		// latest drag until another drag event arrives.
		dragDeltaTapDet = pData.delta;
	}

	void OnGUI(){
		// OnGUI runs after the Update pass, so flags set during a frame can be read by Update code
		// and are cleared before the next frame.
		IsMouseDownSafe = false;
		bUseDownThisFrame = false;
	}

	public void OnPointerUpSafe(){
		// Ends the held state only when Input reports a left-button release in the same frame.
		if (Input.GetMouseButtonUp (0)) {
			IsInfMouseDownSafe = false;
		}
	}

	void HideSteeringInfoScreen(){
		SteeringInfoScreen.SetActive (false);
	}

	private void RegisterNotificationsInGameCool(){
		RegisterForLocalNotifsAndUpdateNotifs();
	}

	/// <summary>
	/// Input flags are reset so a press made in the menu does not carry into play. gameStared must
	/// be true before API_SwitchMenuMode(true) runs, or that call would leave FixedTimeScale alone
	/// and skip SendToAll_OnMenuClosed.
	/// </summary>
	public override void OnMapLoaded(){
		IsMouseDownSafe = false;
		IsInfMouseDownSafe = false;
		bUseDownThisFrame = false;
		gameStared = true;
        //
		MapLoadingScreen.SetActive (false);
		API_SwitchMenuMode(true);
		Hud.SetActive (true);
		time_total_use = 0f;
        //
		UIMultiplayer.Singleton.HideMultiplayerUI();
		//
		if (CoreGameplay.Singleton.bIsPlayingFirstTime) {
			SteeringInfoScreen.SetActive (true);
			// First-time players see the steering help for 8 seconds of scaled time.
			Invoke ("HideSteeringInfoScreen", 8f);
		}
		//
		Invoke ("RegisterNotificationsInGameCool", 30f);
		//
	}

	public void API_ToggleMenu(){
		API_SwitchMenuMode (!IsGameMenuMode);
	}

	/// <summary>
	/// true means play mode (overlay off, HUD on, FixedTimeScale 1) and false means menu mode.
	/// Before any map has started, the time scale and the resume button are left as Init set them.
	/// </summary>
	public void API_SwitchMenuMode(bool isGameMenuMode){
		HideWindows();

		if (!gameStared) {

		} else {
			ResumeBtn.gameObject.SetActive (true);
			if (isGameMenuMode) {
				Main.FixedTimeScale = 1f;
			} else {
				Main.FixedTimeScale = 0f;
			}
		}
		IsGameMenuMode = isGameMenuMode;
		if (IsGameMenuMode) {
			Overlay_Menu.SetActive (false);
			// HideWindows just turned this button off, so play mode must turn it back on.
			Btn_ShowMenu.gameObject.SetActive (true);
			if (gameStared) {
				CoreGameplay.Singleton.SendToAll_OnMenuClosed ();
			}
			Hud.SetActive (true);
		} else {
			Overlay_Menu.SetActive (true);
			Btn_ShowMenu.gameObject.SetActive (false);
			// Opens the main window, which runs HideWindows again before showing it.
			API_ShowMenuFromEntryPoint();
			if (gameStared) {
				CoreGameplay.Singleton.SendToAll_OnMenuOpened ();
			}
			Hud.SetActive (false);
		}
	}

	public void API_ShowMenuFromEntryPoint(){
		ShowWindow (WindowType.Main);
	}

	/// <summary>
	/// Selects which panel ShowWindow activates; Main is the only one without a back button.
	/// </summary>
	enum WindowType{
		Main,
		NewGame,
		GameList,
		Options,
		HelpTopics
	}

	/// <summary>
	/// Also hides the credits, back and show-menu buttons; each caller turns back on only what it
	/// needs.
	/// </summary>
	void HideWindows(){
		WindowMain.SetActive (false);
		WindowNewGame.SetActive (false);
		WindowGameList.SetActive (false);
		OptionsWin.SetActive (false);
		WindowHelpTopics.SetActive (false);
		CredtisBtn.SetActive (false);
		Btn_Back.gameObject.SetActive (false);
		Btn_ShowMenu.gameObject.SetActive (false);
	}

	/// <summary>
	/// Every window switch hides all panels and unloads unused assets. A Main request shows no back
	/// button, and any other type shows one.
	/// </summary>
	void ShowWindow(WindowType type){
		HideWindows ();
	

		Resources.UnloadUnusedAssets ();

		//
		if (type == WindowType.Main) {
			WindowMain.SetActive (true);
		} else {
			Btn_Back.gameObject.SetActive (true);
		}
		//
		if (type == WindowType.GameList) {
			WindowGameList.SetActive (true);
			//
			while (ScrollView_GameList.content.transform.childCount > 0 && ScrollView_GameList.content.transform.GetChild(0) != null) {
				GameObject go2;
				go2 = ScrollView_GameList.content.transform.GetChild (0).gameObject;
				go2.transform.SetParent (null);
				GameObject.Destroy (go2);
			}
			//
			List<string> savesToShow = DataSystem.getSavesList ();
			if (savesToShow.Count == 0) {
				API_ShowNotification ("You have no maps, you should start a new map.");
			}
			foreach (string s in savesToShow) {
				GameObject newButton;
				newButton = Instantiate (Prefab_DefaultBtnForMapLoading) as GameObject;
				newButton.transform.SetParent (ScrollView_GameList.content.transform);
				newButton.transform.localScale = Vector3.one;
				// Underscores display as spaces, for example "My_Raft" shows "My Raft", while
				// DataStr keeps the raw name used for loading.
				newButton.transform.GetChild (0).GetComponent<Text> ().text = s.Replace("_"," ");
				newButton.transform.GetChild (0).gameObject.AddComponent<Shadow> ();
				newButton.transform.GetChild (0).gameObject.GetComponent<Shadow> ().effectColor = Color.black;
				newButton.GetComponent<DefaultButtonHandler> ().DataStr = s;
				newButton.GetComponent<DefaultButtonHandler> ().BtnType = ButtonType.LoadMap;
			}
		}
		//
		if (type == WindowType.Options) {
			OptionsWin.SetActive (true);
			// The options controls are refilled from the stored preferences every time the window
			// opens.
			WaterQualityDropdown.value = PlayerPrefs.GetInt ("setting_water_quality");
			GraphicsQualityDropdown.value = PlayerPrefs.GetInt ("setting_graphics_quality");
			SensivitySlider.value = DataSystem.GetPlayerSensivity();
			SliderGUISCale.value = DataSystem.GetPlayerGUIScale();
			CredtisBtn.SetActive (true);
			DropdownDifficulity.value = Main.GetDifficulityRaw ();
			DropdownControllingMode.value = GetControllingMode ();
		}
		if (type == WindowType.HelpTopics) {
			WindowHelpTopics.SetActive (true);
		}
		if (type == WindowType.NewGame) {
			WindowNewGame.SetActive (true);
			// The name field is cleared on each opening so an earlier entry is not reused.
			Input_NewGameName.text = string.Empty;
			Input_NewGameName.caretWidth = 0;
		}
	}

	public MyButton3D createButton3D(){
		// Cloning the Button component returns the clone's Button. Parenting it next to the
		// template puts it under the same canvas.
		Button button = Instantiate (PrefabButton3D) as Button;
		button.transform.SetParent (PrefabButton3D.transform.parent);
		button.GetComponent<MyButton3D> ().bIsHintOnly = false;
		return button.GetComponent<MyButton3D> ();
	}

	public MyButton3D createHint3D(){
		// Same as createButton3D, but bIsHintOnly marks the clone as a hint.
		Button button = Instantiate (PrefabHint3D) as Button;
		button.transform.SetParent (PrefabHint3D.transform.parent);
		button.GetComponent<MyButton3D> ().bIsHintOnly = true;
		return button.GetComponent<MyButton3D> ();
	}

	void HideNotification(){
		// Fades use unscaled time (the third argument), so they still run while Time.timeScale is
		// 0 after death. Turning off the Button and raycastTarget stops the faded box from
		// catching clicks.
		NotificationBox.GetComponent<Image>().CrossFadeAlpha (0f, 1f, true);
		NotificationText.CrossFadeAlpha (0f, 1f, true);
		NotificationBox.GetComponent<Button> ().enabled = false;
		NotificationBox.GetComponent<Image> ().raycastTarget = false;
		CancelInvoke ("HideNotification");
	}
	void ShowNotification(string text){
		// HideNotification first cancels any pending auto-hide, then alpha snaps back to 1.
		// Display time is 0.2 s per character, for example "Name too short." is 15 characters and
		// stays 3 s. Invoke counts scaled time, so the auto-hide waits while Time.timeScale is 0.
		HideNotification ();
		NotificationBox.gameObject.SetActive (true);
		NotificationBox.GetComponent<Image>().CrossFadeAlpha (1f, 0f, true);
		NotificationText.CrossFadeAlpha (1f, 0f, true);
		NotificationBox.GetComponent<Button> ().enabled = true;
		NotificationBox.GetComponent<Image> ().raycastTarget = true;
		NotificationText.text = text;
		Invoke ("HideNotification", text.Length * 0.2f);
	}

	public void API_SetCurrentItemText(string text){
		CurrentItemText.text = text;
	}
	public void API_SetInventoryText(string text){
		// The text field may be unassigned, and then updates are dropped.
		if (InventoryText == null) {
			return;
		}
		InventoryText.text = text;
	}
	public void API_ShowNotification(string text){
		ShowNotification (text);
	}
	public void API_HideNotification(){
		HideNotification ();
	}

	public void LikeFB(){
		Application.OpenURL ("fb://profile/YOUR_FACEBOOK_PAGE_ID");
	}

	public void Clicked_ExitGame(){
		// The game is saved before the quit request; Application.Quit has no effect in the editor.
		MapSystem.Singleton.autoSaveGame ();
		Application.Quit ();
	}

	public void OnSharkAttackingRaft(){
		ShowImportantNotification ("The shark started attacking your raft!");
	}

	/// <summary>
	/// Converts pixel size to inches and applies Pythagoras. Example: 1080×1920 at 440 dpi gives
	/// 2.45 by 4.36 inches, about 5.0 inches diagonal. Screen.dpi is 0 when the platform cannot
	/// report it, and the division then gives infinity.
	/// </summary>
	public static float DeviceDiagonalSizeInInches ()
	{
		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;
		float diagonalInches = Mathf.Sqrt (Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2));

		return diagonalInches;
	}

	public void DecideToShowRaitingWindow(){
		string OldVer = PlayerPrefs.GetString ("rated_ver");
		string NewVer = Application.version;
		// Range(0,100) yields 0..99, so the roll passes 4 times in 100. The window appears only
		// for a version not yet rated and only when the player has at least 1 gold.
		if (OldVer != NewVer && UnityEngine.Random.Range (0, 100) < 4 && DataSystem.API_GetGold () >= 1) {
			ShowRatingWindow ();
		}
	}

	/// <summary>
	/// Sleeping
	/// </summary>


	public void OnSleepingTimeSliderChanged(float frac){
		// Maps the slider's 0..1 to 1..24 hours, truncated: 0 gives 1, 0.5 gives 12.5 and then 12,
		// and 1 gives 24.
		sleepingTime = (int)(1f + 23f * frac);
		SleepingTxtTime.text = sleepingTime.ToString () + " h";
		SleepingTxtPriceGold.text = "-" + sleepingTime.ToString () + " Gold";
	}

	public void ShowSleepingWindow(){
		SleepingWindow.SetActive (true);
		SleepingTimeSlider.value = 0;
		// Called by hand because setting the slider to its current value may not fire the change
		// event, and sleepingTime must match the display.
		OnSleepingTimeSliderChanged (0f);
	}

	public void HideSleepingWindow(){
		SleepingWindow.SetActive (false);
	}

	public void StartSleeping(){
		// Advances the clock by whole hours and wraps at 24, dropping the fraction: timeline 22.7
		// with 5 hours gives (22 + 5) % 24 = 3.
		CoreGameplay.Singleton.timeofdaymanager.timeline = ((int)CoreGameplay.Singleton.timeofdaymanager.timeline + sleepingTime) % 24;
		API_ShowNotification ("You slept for " + sleepingTime.ToString () + " hours.");
		HideSleepingWindow ();
		PlayerLifeFunctionsSystem.Singleton.addHealth (sleepingTime);
		//
		ScoreSystem.ReportFinishedAchievment (GameAchievment.GoToSleep);
		//
	}

	public void RewardAd_Callback_Sleeping(ShowResult result){
		// Shares lastRewardedAdTime with the free-gold video, so a sleep ad also starts that 100 s
		// cooldown. A skipped ad gives nothing.
		lastRewardedAdTime = Time.realtimeSinceStartup;
		if (result == ShowResult.Finished) {
			StartSleeping ();
		} else if (result == ShowResult.Skipped) {
		} else if (result == ShowResult.Failed) {
			API_ShowNotification ("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
		}
	}

	/// <summary>
	/// 0 pays sleepingTime gold and sleeps only if TryTakeGold returns true. 1 plays a rewarded
	/// video and sleeps from its callback. Other values do nothing.
	/// </summary>
	public void RequestSleep(int paymentMethod){
		//Gold
		if (paymentMethod == 0) {
			if (Main.TryTakeGold (sleepingTime)) {
				StartSleeping ();
			}
		}
		//Ad
		if (paymentMethod == 1) {
			ShowAd ("rewardedVideo", RewardAd_Callback_Sleeping);
		}
	}

	/// <summary>
	/// Sleeping End
	/// </summary>

	public override void Init(){
		// Sets up the entry menu: UI reset, menu shown with HUD off, then ad, quality, water and
		// daily-reward state applied from preferences.
		MultiplayerButton.SetActive(false);
		SharkDestroyingNotif.CrossFadeAlpha (0f, 0f, true);
		NotificationBox.gameObject.SetActive (true);
		// The box is activated first so HideNotification can fade it to invisible and
		// non-clickable from the start.
		HideNotification ();
		GameExitButton.SetActive (true);
		HideForAndroid ();
		IsMouseDownSafe = false;
		// The resume button stays hidden until API_SwitchMenuMode runs after a map has started.
		ResumeBtn.gameObject.SetActive(false);
		API_ShowMenuFromEntryPoint();
		Hud.SetActive(false);
		//
		if (InventorySystem.Singleton != null) {
			InventorySystem.Singleton.onInventoryModified();
		}
		//
		checkAndHideRemoveAdsBtn ();
		RestoreIapsBtn.gameObject.SetActive (false);
		//
		UpdateGraphicsQuality ();
		UpdateWaterQuality ();
		ProcessDailyRewards ();
		//
		if (CoreGameplay.Singleton.IsUsingGUIScaleFirstTime ()) {
			if (SystemInfo.deviceModel.Contains ("iPad")) {
				DataSystem.SetPlayerGUISCale (0.6f);
				API_ShowNotification ("We improved GUI scale for your iPad. You can change it in options!");
			} else {
				DataSystem.SetPlayerGUISCale (0f);
				if (!CoreGameplay.Singleton.bIsPlayingFirstTime) {
					API_ShowNotification ("Would you like to change your GUI scale? You can change it in game options. Have a nice play!");
				}
			}
			CoreGameplay.Singleton.SetUsingGUISCaleFirstTime ();
		}
		// Applies the stored scale to the canvas whether or not the default was just chosen.
		UpdateGUISCaleFromUserPrefs ();
	}

	void AutoAdTrigger(){
		// Uses the throttled "video" zone, so removed ads and the 240 s gate still apply.
		ShowAd ("video", null);
	}

	// Use this for initialization
	void Start () {
		// The damage overlay stays active at alpha 0, so OnTakeDamage only has to set the alpha
		// and fade.
		FullScreenDamage.gameObject.SetActive (true);
		FullScreenDamage.CrossFadeAlpha (0f, 0f, true);
		Singleton = this;
		if (InventorySystem.Singleton != null) {
			InventorySystem.Singleton.onInventoryModified ();
		}
		// Fires every 300 s, first 300 s after Start. Because AdInterval is 240 s, a tick is
		// skipped only when another ad passed ShowAd within the last 240 s.
		InvokeRepeating ("AutoAdTrigger", 5f * 60f, 5f * 60f);
	}

	public void OnTakeDamage(){
		// Snaps the overlay to full opacity, then fades it out over 2 s of unscaled time.
		FullScreenDamage.canvasRenderer.SetColor (new Color (1f, 1f, 1f, 1f));
		FullScreenDamage.CrossFadeAlpha (0f, 2f, true);
	}

	// Update is called once per frame
	void Update () {
		// Joystick visibility follows the stored controlling mode every frame, so a change in
		// options takes effect at once.
		if (GetControllingMode () == 1) {
			JoystickSystem.SetActive (true);
		} else {
			JoystickSystem.SetActive (false);
		}
		GoldAmountLabel.text = DataSystem.API_GetGold ().ToString ()+" Gold";
		//
		if (PlayerSystem.Singleton.isPlacingItemOnMap()) {
			ItemEditingRotButton.SetActive (true);
		} else {
			ItemEditingRotButton.SetActive (false);
		}
		//Time management
		if (bUseHeld) {
			time_total_use += Time.deltaTime;
			CoreGameplay.Singleton.SendToAll_OnUseHeld (time_total_use);
		}
		if (bRotateHeld) {
			time_total_rotate += Time.deltaTime;
			CoreGameplay.Singleton.SendToAll_OnRotateHeld (time_total_rotate);
		}
		//Display current statistics
		if (gameStared) {
			float frac = 0f;

			frac = PlayerLifeFunctionsSystem.Singleton.getFracFood ();
			FillFood.fillAmount = frac;
			// The warning animator is stopped whenever the stat is at or above a quarter.
			if (frac < 0.25) {
			} else {
				AnimatorFood.Stop ();
			}

			frac = PlayerLifeFunctionsSystem.Singleton.getFracHealth ();
			FillHeart.fillAmount = frac;
			if (frac < 0.25) {
			} else {
				AnimatorHealth.Stop ();
			}

			frac = PlayerLifeFunctionsSystem.Singleton.getFracDrink ();
			FillDrink.fillAmount = frac;
			if (frac < 0.25) {
			} else {
				AnimatorDrink.Stop ();
			}

			// All three building buttons are hidden first and shown again only while the Hammer is
			// the active item.
			NextItemBtn.gameObject.SetActive (false);
			BtnBackBuildable.gameObject.SetActive (false);
			NextRotBtn.gameObject.SetActive (false);
			if (PlayerSystem.Singleton.getActiveItem () == ItemType.Hammer) {
				NextItemBtn.gameObject.SetActive (true);
				NextRotBtn.gameObject.SetActive (true);
				BtnBackBuildable.gameObject.SetActive (true);
			}

			//
			if (BuildSystem.Singleton.getActiveBuildable () == null) {
				UIInventory.Singleton.HideBuildableWindow ();
			} else {
				if (!UIInventory.Singleton.Window_Buildable.active) {
					UIInventory.Singleton.ShowBuildableWindow ();
					UIInventory.Singleton.ReRenderBuildableWindow ();
				}
			}
			//

			if (PlayerSystem.Singleton.getActiveItem () == ItemType.None || !ItemSystem.isItemUseable(PlayerSystem.Singleton.getActiveItem())) {	
				UseBtn.gameObject.SetActive (false);
			} else {
				UseBtn.gameObject.SetActive (true);
			}
			//

		}
	}

	public void OnJumpBtnUp(){
		PlayerMovement.Singleton.jump = false;
	}

	public void OnJumpBtnDown(){
		PlayerMovement.Singleton.jump = true;
	}

	public void Clicked_UseItemUp(){
		// Ends the hold and sends the total seconds held, which ranges such actions as the hook
		// throw can use.
		bUseDownThisFrame = false;
		bUseHeld = false;
		CoreGameplay.Singleton.SendToAll_OnUseEnd (time_total_use);
	}

	public void Clicked_UseItemDown(){
		bUseDownThisFrame = true;
		bUseHeld = true;
		// The hold timer restarts at each press, before the begin event goes out.
		time_total_use = 0;
		CoreGameplay.Singleton.SendToAll_OnUseBegin ();
	}

	public void Clicked_SetBuildingElementRotation(){
		// The rotate and cycle buttons act only while the Hammer is the active item.
		if (PlayerSystem.Singleton.getActiveItem () == ItemType.Hammer) {
			BuildSystem.Singleton.selectedNextRotation ();
		}
	}

	public void Clicked_SetBuildingElement(){
		if (PlayerSystem.Singleton.getActiveItem () == ItemType.Hammer) {
			BuildSystem.Singleton.selectedNextBuildable();
		}
	}

	public void Clicked_SetBuildingElementPrev(){
		if (PlayerSystem.Singleton.getActiveItem () == ItemType.Hammer) {
			BuildSystem.Singleton.selectedPrevBuildable();
		}
	}
	public override void OnChangedActiveItem(){
	}

	/// <summary>
	/// Graphics quality
	/// </summary>
	public void ChangeGraphicsQuality(int id){
		// 0 means automatic quality; UpdateGraphicsQuality applies the choice at once.
		PlayerPrefs.SetInt("setting_graphics_quality", id);
		UpdateGraphicsQuality ();
	}

	public void UpdateGraphicsQuality(){
		// 0 shows the auto chooser. Other ids count down from the top level: with 6 quality names,
		// id 1 selects level 5 and id 2 selects level 4.
		int actualID = PlayerPrefs.GetInt("setting_graphics_quality");
		if (actualID == 0) {
			AutoQualityChooser.SetActive (true);
		} else {
			AutoQualityChooser.SetActive (false);
			QualitySettings.SetQualityLevel (QualitySettings.names.Length - actualID, true);
		}
	}

	public void ChangeDifficulity(int id){
		PlayerPrefs.SetInt ("difficulity", id);
	}

	/// <summary>
	/// Water quality
	/// </summary>
	public void ChangeWaterQuality(int id){
		// Stored and applied at once.
		PlayerPrefs.SetInt("setting_water_quality", id);
		UpdateWaterQuality ();
	}

	public void UpdateWaterQuality(){
		int actualID = PlayerPrefs.GetInt("setting_water_quality");

		// Every water object is turned off first, and the stored index turns one back on. An index
		// at or past the array length leaves all of them off.
		for (int i = 0; i < WaterQualitis.Length; i++) {
			WaterQualitis [i].SetActive (false);
		}
		if (actualID < WaterQualitis.Length) {
			WaterQualitis [actualID].SetActive (true);
		}
	}

	//
	public void OnPreKilled(){
		// Opens the revoke window, hides the HUD and inventory, and freezes time until the player
		// chooses.
		RevokeDeathWindow.SetActive (true);
		UIInventory.Singleton.HideAllWindows ();
		Hud.SetActive (false);
		Time.timeScale = 0f;
		RevokeWindowDeathReason.text = PlayerLifeFunctionsSystem.Singleton.GetFormatedDeathReason ().ToUpper ();
		API_ShowNotification ("You're dead. You can revoke your death by watching the short video, otherwise you'll lose your entire inventory!");
	}

	public void OnRevokeDeath_Response_Yes(){
		// Revival happens only when the rewarded video finishes, through
		// RewardAd_Callback_Continue.
		ShowAd("rewardedVideo", RewardAd_Callback_Continue); 
	}

	public void Revoke(){
		// Time is restored before the player is, so the restore runs with normal time.
		Time.timeScale = 1f;
		RevokeDeathWindow.SetActive (false);
		Hud.SetActive (true);
		MapSystem.Singleton.restorePlayerNiceAfterDeath ();
	}

	public void OnRevokeDeath_Response_No(){
		// Unfreezes, closes the window and lets the death go ahead. The interstitial request after
		// it still passes through CanShowNormalAd.
		Time.timeScale = 1f;
		RevokeDeathWindow.SetActive (false);
		Hud.SetActive (true);
		PlayerLifeFunctionsSystem.Singleton.Die ();
		Singleton.ShowAd ("video", null);
	}

	public void RewardAd_Callback_Continue(ShowResult result){
		// Skipped or Failed leaves the death window open with time frozen, so the player can
		// choose again.
		if (result == ShowResult.Finished) {
			Revoke ();
		} else if (result == ShowResult.Skipped) {
		} else if (result == ShowResult.Failed) {
			API_ShowNotification ("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
		}
	}
	//

	/// <summary>
	/// FreeGold adds
	/// </summary>
	public void RewardAd_Callback_FreeGold(ShowResult result){
		// A finished video pays 2 gold, and the timestamp starts the 100 s cooldown.
		lastRewardedAdTime = Time.realtimeSinceStartup;
		if (result == ShowResult.Finished) {
			Main.GiveGold (2);
		} else if (result == ShowResult.Skipped) {
		} else if (result == ShowResult.Failed) {
			API_ShowNotification ("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
		}
	}

	public void TryRewardedAdForFreeGold(){
		// Example: last video at 50 and now 110 gives 60 s elapsed, which is under 100, so the
		// message reports 40 sec. lastRewardedAdTime 0 means no video yet, and one is allowed at
		// once.
		float timeRemaining = MinSecsToShowNextRewardedAd- (Time.realtimeSinceStartup - lastRewardedAdTime);
		if (lastRewardedAdTime != 0 && (Time.realtimeSinceStartup - lastRewardedAdTime) < MinSecsToShowNextRewardedAd) {
			API_ShowNotification ("The next reward video for FREE GOLD can be displayed in " + ((int)timeRemaining).ToString () + " sec.");
		} else {
			ShowAd ("rewardedVideo", RewardAd_Callback_FreeGold);
		}
	}

	//
	void PerfromanceTask(){
		// Counts frames until m_refreshTime has passed, then divides: 6 frames in 0.1 s gives 60.
		// The label also shows the current quality level.
		InfoTxt.gameObject.SetActive (true);
		if (m_timeCounter < m_refreshTime)
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}
		else
		{
			m_lastFramerate = m_frameCounter/m_timeCounter;
			m_frameCounter = 0;
			m_timeCounter = 0.0f;
		}
		InfoTxt.text = string.Empty + (int)m_lastFramerate + ", q=" + QualitySettings.GetQualityLevel ();
	}
	//
	public void Options_OnSensivityChanged(float val){
		// Persisted through DataSystem and mirrored in the static field for quick reads.
		DataSystem.SetPlayerSensivity (val);
		GlobalSensivity = val;
	}
	//
	public void Options_OnGUIScaleChanged(float val){
		DataSystem.SetPlayerGUISCale (val);
		UpdateGUISCaleFromUserPrefs ();
	}

	private void UpdateGUISCaleFromUserPrefs(){
		// frac 0..1 linearly moves the reference resolution from 800×600 to 1000×800; a larger
		// reference draws the UI smaller. The iPad default 0.6 gives 920×720.
		float frac = DataSystem.GetPlayerGUIScale ();
		//
		float sv1X = 800f;
		float sv1Y = 600f;
		float sv2X = 1000f;
		float sv2Y = 800f;
		//
		float newSvX = sv1X + (sv2X - sv1X) * frac;
		float newSvY = sv1Y + (sv2Y - sv1Y) * frac;
		CanvasScalerForCanvas1.referenceResolution = new Vector2 (newSvX, newSvY);
	}
	//
	public void OpenGoldPurchables(){
		Window_GoldPurchables.SetActive(true);
	}

	public void CloseGoldPurchables(){
		Window_GoldPurchables.SetActive(false);
	}

	public void RequestPurchaseForGold(UIExtrasItem item){
		// Gold is taken first, and the effect, the achievement and the confirmation follow only if
		// that succeeds.
		if (Main.TryTakeGold (item.Amount)) {
			switch (item.PurchType) {
			case PurchaseForGold.FullFood:
				{
					// The food, health and water refills each add a flat 1000.
					PlayerLifeFunctionsSystem.Singleton.addFood (1000f);
					break;
				}
			case PurchaseForGold.FullHealth:
				{
					PlayerLifeFunctionsSystem.Singleton.addHealth (1000f);
					break;
				}
			case PurchaseForGold.FullWater:
				{
					PlayerLifeFunctionsSystem.Singleton.addDrink (1000f);
					break;
				}
			case PurchaseForGold.SetDay:
				{
					// Day and night set the same 24-hour timeline that sleeping advances: 6 and
					// 18.
					CoreGameplay.Singleton.timeofdaymanager.timeline = 6f;
					break;
				}
			case PurchaseForGold.SetNight:
				{
					CoreGameplay.Singleton.timeofdaymanager.timeline = 18f;
					break;
				}
			case PurchaseForGold.DisableSharkAttackPlayer:
				{
					CoreGameplay.Singleton.IsSharkAttackPlayerDisabled = true;
					// Restored after 60 s of scaled time. Buying again before then schedules a
					// second restore, and the first one to fire clears the flag.
					Invoke ("BackupSharkAttackTime_Player", 60f);
					break;
				}
			case PurchaseForGold.DisableSharkAttackRaft:
				{
					CoreGameplay.Singleton.IsSharkAttackRaftDisabled = true;
					Invoke ("BackupSharkAttackTime_Raft", 60f);
					break;
				}
			default:
				break;
			}
			//
			ScoreSystem.ReportFinishedAchievment (GameAchievment.BuyAnyExtras);
			//
			API_ShowNotification ("Purchase completed!");
		}
	}

	/// <summary>
	/// Invoke targets for the 60 s shark protection.
	/// </summary>
	private void BackupSharkAttackTime_Raft(){
		CoreGameplay.Singleton.IsSharkAttackRaftDisabled = false;
	}

	private void BackupSharkAttackTime_Player(){
		CoreGameplay.Singleton.IsSharkAttackPlayerDisabled = false;
	}

	//
	public void ShowImportantNotification(string text){
		// Snaps to full alpha and then starts a 5 s unscaled fade; the second call replaces the
		// first as the running tween.
		SharkDestroyingNotif.CrossFadeAlpha (1f, 0f, true);
		SharkDestroyingNotif.CrossFadeAlpha (0f, 5f, true);
		SharkDestroyingNotif.text = text.ToUpper();
	}

	/// <summary>
	/// /////////////DAILY REWARD
	/// </summary>
	public void ProcessDailyRewards(){
		// Rewards cycle over 5 days: a stored day number of 7 gives 7 % 5 + 1 = 3. Earlier days
		// get checkmarks, and today's is checked only if already claimed. Later days are dimmed to
		// 0.6 alpha.
		int TodayRewardDay = Main.GetLastRewardDayNum () % 5 + 1;
		foreach (var item in DailyRewards) {
			if (item.day < TodayRewardDay) {
				item.Checkmark.SetActive (true);
			} else if (item.day == TodayRewardDay) {
				// Claim dates are stored as whole days since DateTime.MinValue, so equal values
				// mean the same local calendar day.
				if (Main.GetLastRewardMonthDay () == DateTime.Today.Subtract (DateTime.MinValue).Days) {
					item.Checkmark.SetActive(true);
				} else {
					item.Checkmark.SetActive (false);
					TodayDailyRewardItem = item;
				}
			} else {
				item.Checkmark.SetActive (false);
				item.GetComponent<CanvasGroup> ().alpha = 0.60f;
			}
			item.TxtAmount.text = item.amount.ToString () + " C";
			item.TxtDay.text = "DAY " + item.day.ToString ();
		}

		// Once today is claimed, the claim button is disabled and the after-claim elements replace
		// the before-claim ones.
		if (Main.GetLastRewardMonthDay () == DateTime.Today.Subtract (DateTime.MinValue).Days) {
			ClaimRwrd.interactable = false;

			foreach (var item in ElementsToShowBeforeClaimed) {
				item.SetActive (false);
			}

			foreach (var item in ElementsToShowAfterClaimed) {
				item.SetActive (true);
			}
		} else {
			ClaimRwrd.interactable = true;

			foreach (var item in ElementsToShowBeforeClaimed) {
				item.SetActive (true);
			}

			foreach (var item in ElementsToShowAfterClaimed) {
				item.SetActive (false);
			}
		}
	}

	public void ClaimReward(){
		// Nothing happens when ProcessDailyRewards found no unclaimed reward for today.
		if (TodayDailyRewardItem == null) {
			return;
		}
		GoldForDailyReward = TodayDailyRewardItem.amount;
		ShowAd ("rewardedVideo", Callback_RewardAd_DailyReward);
	}

	public void ShowDailyRewardsWindow(){
		DailyRewardWindow.SetActive (true);
	}

	public void HideDailyRewardsWindow(){
		DailyRewardWindow.SetActive (false);
	}

	public void Callback_RewardAd_DailyReward(ShowResult result){
		// Gold is paid, then the day counter is advanced and today's day number stored.
		// ProcessDailyRewards then redraws the claimed state, so a second claim is blocked.
		if (result == ShowResult.Finished) {
			Main.GiveGold (GoldForDailyReward);
			API_ShowNotification ("You have received your DAILY REWARD, come back tomorrow to grab a more valuable one!");
			Main.SetRewardDayNum ();
			Main.SetRewardMonthDay (DateTime.Today.Subtract (DateTime.MinValue).Days);
			ProcessDailyRewards ();
		} else if (result == ShowResult.Skipped) {
		} else if (result == ShowResult.Failed) {
			API_ShowNotification ("Video not available right now, try again soon!");
		}
	}

	//
	public void ShareFeedShare(){
		FB.FeedShare (string.Empty, new System.Uri ("https://itunes.apple.com/app/idYOUR_APP_STORE_ID"), string.Empty, string.Empty, string.Empty, null, string.Empty, ShareCallback);
	}

	void ShareCallback(IShareResult result){
		// Success needs both no cancellation and an empty error; a cancellation reports
		// "Cancelled!", and anything else reports an error.
		if (!result.Cancelled && string.IsNullOrEmpty (result.Error)) {
			API_ShowNotification ("Thank you!");
		} else if (result.Cancelled) {
			API_ShowNotification ("Cancelled!");
		} else {
			API_ShowNotification ("Error!");
		}
	}

	//
	public void ShowImagePreviewWindow(RawImage image){
		// Without a loaded texture the preview window stays closed.
		if (image.texture == null) {
			return;
		}
		ImagePreviewWin.SetActive(true);
		ImagePreviewTex.texture = image.texture;
	}

	public void ClsoeImagePreviewWindow(){
		ImagePreviewWin.SetActive(false);
	}
	//

	//
	public void OpenInvitingFriendsDialog(){
		FB.AppRequest(
			"Come play this great game!",
			null,
			null,
			null,
			null,
			null,
			null,
			delegate (IAppRequestResult result) {
				if(result.Cancelled)
				{
					API_ShowNotification("Cancelled!");
				}
				else if(result.To != null)
				{
					// Only recipients not yet recorded by FriendsDataSystem count, and each is
					// recorded at once so it never counts again.
					int NewFriends = 0;
					foreach (var item in result.To)
					{
						if (!FriendsDataSystem.IsInvited(item)) {
							FriendsDataSystem.SetInvited (item);
							NewFriends++;
						}
					}
					// Pays 0.2 gold per new friend, truncated: 4 friends give 0.8 and then 0, 5
					// give 1, and 12 give 2.
					int NewGoldInt = (int)(0.2*NewFriends);
					if (NewGoldInt > 0) {
						Main.GiveGold (NewGoldInt);
					}
					API_ShowNotification("You invited "+NewFriends+" new friends. You earned: "+NewGoldInt+" Gold. Remember that you won't be rewarded for inviting the same friends.");
				} 
				else 
				{
					API_ShowNotification("No one has been invited!");
				}
				Debug.Log(result.RawResult);
			}
		);
	}
	//
	public void OpenFBInviteFriendsWindow(){
		FBInviteFriendsOfferWindow.SetActive (true);
	}
	public void CloseFBInviteFriendsWindow(){
		FBInviteFriendsOfferWindow.SetActive (false);
	}

	//
	void FadeRatingStars(){
		// Resets every star to the dim unselected color.
		for (int i = 0; i < RatingStars.Length; i++) {
			RatingStars [i].color = new Color (122f/255f, 106f/255f, 65f/255f, 255f/255f);
		}
	}

	/// <summary>
	/// starId is 1-based: 3 lights array entries 0 to 2 before the rating is recorded.
	/// </summary>
	public void Rating_OnPointerDownOnStar(int starId){
		//
		FadeRatingStars();
		//
		for (int i = 1; i <= starId; i++) {
			RatingStars [i-1].color = new Color (255f/255f, 185f/255f, 0f/255f, 255f/255f);
		}
		//
		RateGame(starId);
	}

	public void ShowRatingWindow(){
		FadeRatingStars ();
		Window_GameRating.SetActive (true);
	}

	public void RateGame(int stars){
		allowRating = false;
		// Only 4 or 5 stars allow the store page to open. Closing waits 0.5 s of scaled time so
		// the lit stars stay visible.
		if (stars >= 4) {
			allowRating = true;
		}
		Invoke ("CloseRatingWindow", 0.5f);
	}

	public void HideRatingWindow(){
		Window_GameRating.SetActive (false);
	}

	public void CloseRatingWindow(){
		// All ratings store the current version under rated_ver, which stops
		// DecideToShowRaitingWindow from offering the window again for this version.
		if (allowRating) {
			Application.OpenURL("market://details?id=YOUR_APP_PACKAGE_NAME");
		}
		HideRatingWindow ();
		API_ShowNotification ("Thank you for your feedback!");
		PlayerPrefs.SetString ("rated_ver", Application.version);
	}

	public void CREDITS_ShowCreditWindow(){
		CredtisWindow.SetActive (true);
	}

	public void CREDITS_HideCreditsWindow(){
		CredtisWindow.SetActive (false);
	}

	public void ShowPremiumMapsWindow(){
		PremiumMapWindow.SetActive (true);
		// Each opening asks every listed image to fetch or show its content.
		foreach (var item in streamableImagesToFetch) {
			item.OnShow ();
		}
	}

	public void HidePremiumMapsWindow(){
		PremiumMapWindow.SetActive (false);
	}

	public void BuyBuyableMap(){
	}

	public void Clicked_RotateItemUp(){
		// Ends the rotate hold and sends the total rotate time.
		bRotateHeld = false;
		CoreGameplay.Singleton.SendToAll_OnRotateEnd (time_total_rotate);
	}

	public void Clicked_RotateItemDown(){
		bRotateHeld = true;
		// Each press restarts the rotate timer that Update advances while bRotateHeld is true.
		time_total_rotate = 0;
	}

	//
	public GameObject ItemEditingRotButton;
	//
}
