// Stand-in for the Unity player's scene and prefabs (not Unity's code): the game's objects built in code, with blank art and sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using AC.TimeOfDaySystemFree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class RaftScene
{
    static readonly List<GameObject> roots = new List<GameObject>(), wake = new List<GameObject>(), prefabs = new List<GameObject>();
    static Material mat;
    public static string BlankImagePath;
    const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    // A fresh play session: empty world, the game's statics as after a domain reload, the scene, one frame.
    public static void Boot(bool testNetwork = false)
    {
        StubPlayer.Reset();
        roots.Clear(); wake.Clear(); prefabs.Clear();
        ResetStatics(typeof(CoreGameplay).Assembly);
        ResetStatics(typeof(UnityEngine.Advertisements.Advertisement).Assembly);
        BlankImagePath = Path.Combine(Application.persistentDataPath, "blank.png");
        File.WriteAllBytes(BlankImagePath, Convert.FromBase64String(BlankPng));
        Build(testNetwork);
        StubPlayer.Frame();
    }

    static void ResetStatics(Assembly asm)
    {
        foreach (var t in asm.GetTypes())
        {
            // Types with open generic parameters are skipped, and GetTypes lists no constructed
            // generic types, so statics of generic classes keep their values here, where a Unity
            // domain reload would discard them.
            if (t.ContainsGenericParameters) continue;
            // Statics declared readonly are skipped and keep their values unless the rerun static
            // constructor sets them again; the rest go to zero or null first.
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // Every static constructor runs here, in GetTypes order, not at first use as after a
            // Unity domain reload; a constructor that sets another type's statics sees them
            // cleared if that type comes later in the list.
            if (t.TypeInitializer == null) continue;
            // TypeInitializer.Invoke does not run a static constructor twice; a call from emitted code does.
            var dm = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
            var il = dm.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)dm.CreateDelegate(typeof(Action)))();
        }
    }

    // The scene's objects (inactive ones too) in hierarchy order, active ones first; the lookup the host commands use.
    static List<Object> FindAll(Type type)
    {
        var gos = new List<GameObject>();
        foreach (var r in roots) if (r != null) Collect(r.transform, gos);
        foreach (var t in Object.FindObjectsOfType<Transform>()) if (t.parent == null && !roots.Contains(t.gameObject)) Collect(t, gos);
        var res = new List<Object>();
        foreach (var g in gos.OrderBy(g => g.activeInHierarchy ? 0 : 1))
            if (type == typeof(GameObject)) res.Add(g); else res.AddRange(g.GetComponents(type));
        return res;
    }

    static void Collect(Transform t, List<GameObject> into)
    {
        into.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), into);
    }

    // The index-th (from 1) object of the type whose object name or a label text in it equals the label, else contains it.
    public static Object Find(Type type, string label, int index)
    {
        var all = FindAll(type);
        if (!string.IsNullOrEmpty(label))
        {
            var exact = all.Where(o => Labels(o).Any(s => string.Equals(s, label, StringComparison.OrdinalIgnoreCase))).ToList();
            all = exact.Count > 0 ? exact : all.Where(o => Labels(o).Any(s => s.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }
        return index >= 1 && index <= all.Count ? all[index - 1] : null;
    }

    public static T Find<T>(string label = null, int index = 1) where T : Object => (T)Find(typeof(T), label, index);

    // The first label text shown in the object (for printing), or null.
    public static string Label(Object o) => o is GameObject || o is Component ? Labels(o).Skip(1).FirstOrDefault() : null;

    static IEnumerable<string> Labels(Object o)
    {
        var go = o as GameObject ?? ((Component)o).gameObject;
        yield return go.name;
        foreach (var t in go.GetComponentsInChildren<Text>(true)) if (!string.IsNullOrEmpty(t.text)) yield return t.text;
    }

    // ---------------------------------------------------------------- building helpers

    // Adds the components; a renderer gets the blank material.
    static GameObject Add(GameObject go, params Type[] comps)
    {
        foreach (var c in comps) go.AddComponent(c);
        if (go.GetComponent<MeshRenderer>() is MeshRenderer r) r.sharedMaterial = mat;
        return go;
    }

    static GameObject Mesh(GameObject go) => Add(go, typeof(MeshRenderer));

    static GameObject Root(string name, bool active, params Type[] comps)
    {
        var go = new GameObject(name);
        // Roots start inactive so nothing wakes while Build wires fields; Build activates them in
        // the order they were added to wake, an order a Unity scene does not promise for Awake.
        go.SetActive(false);
        roots.Add(go);
        if (active) wake.Add(go);
        return Add(go, comps);
    }

    static GameObject Prefab(GameObject go)
    {
        // A Unity prefab asset lives outside the scene; here each prefab is a scene object kept
        // inactive until Build passes it to StubPlayer.MarkAsPrefab and only then activates it.
        go.SetActive(false);
        prefabs.Add(go);
        return go;
    }

    static GameObject Prefab(string name, params Type[] comps) => Add(Prefab(new GameObject(name)), comps);

    static GameObject Child(GameObject parent, string name, Vector3 local, bool active = true, params Type[] comps)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        // A new Unity GameObject starts on layer 0 whatever its parent; Child copies the parent's
        // layer instead, so the models built under PlayerCamera after its layer is set, the hook
        // among them, are on layer 2 too.
        go.layer = parent.layer;
        Add(go, comps);
        if (!active) go.SetActive(false);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var b = go.AddComponent<BoxCollider>();
        b.center = center; b.size = size; b.isTrigger = trigger;
        return b;
    }

    // UI objects live in screen pixels: x, y is the centre on the 1280x720 screen.
    static RectTransform R(Transform parent, string name, float x, float y, float w, float h, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(w, h);
        rt.position = new Vector3(x, y, 0);
        if (!active) go.SetActive(false);
        return rt;
    }

    static GameObject Win(Transform parent, string name, bool active = false, float w = 1000, float h = 560)
    {
        var rt = R(parent, name, 640, 380, w, h, active);
        rt.gameObject.AddComponent<Image>();
        return rt.gameObject;
    }

    // A widget: Text (its text is empty), Image, RawImage, Button (with child 0 the label), Slider, Dropdown, InputField.
    static T W<T>(Transform parent, string name, float x, float y, float w = 180, float h = 40, bool active = true) where T : Component
    {
        // Nothing else is built under a widget: a Slider has no fill or handle, a Dropdown no
        // template or options, an InputField no text component and a ScrollRect no viewport,
        // unlike the widgets that Unity's GameObject menu makes.
        var rt = R(parent, name, x, y, w, h, active);
        var go = rt.gameObject;
        if (typeof(Selectable).IsAssignableFrom(typeof(T))) go.AddComponent<Image>();
        var c = go.AddComponent<T>();
        if (c is Button) { var t = R(rt, "Text", x, y, w, h).gameObject.AddComponent<Text>(); t.text = name; t.raycastTarget = false; }
        return c;
    }

    static Button On(Button b, params UnityEngine.Events.UnityAction[] actions)
    {
        foreach (var a in actions) b.onClick.AddListener(a);
        return b;
    }

    static Button Handler(Transform parent, ButtonType type, float x, float y, bool active = true)
    {
        var b = W<Button>(parent, type.ToString(), x, y, 200, 40, active);
        var h = b.gameObject.AddComponent<DefaultButtonHandler>();
        h.BtnType = type;
        h.Txt = b.transform.GetChild(0).GetComponent<Text>();
        b.onClick.AddListener(h.OnClicked);
        return b;
    }

    static void Iap(Transform parent, string name, float x, float y, PurchableItemType type)
    {
        var p = W<Button>(parent, name, x, y, 140, 100).gameObject.AddComponent<PurchableItem>();
        p.PurchType = type;
        On(p.GetComponent<Button>(), () => MainSystem.Singleton.BuyIap(p));
    }

    static RectTransform Grid(Transform parent, string name, float x, float y, float w, float h, int columns, float cw, float ch)
    {
        var rt = R(parent, name, x, y, w, h);
        var l = rt.gameObject.AddComponent<HostLayout>();
        l.columns = columns; l.cw = cw; l.ch = ch;
        return rt;
    }

    // ---------------------------------------------------------------- the scene

    static void Build(bool testNetwork)
    {
        mat = new Material(Shader.Find("Standard")) { name = "Blank" };
        var blankTex = new Texture2D(1, 1) { name = "Blank" };

        // Canvas with the main UI controller
        var cv = R(null, "Canvas", 640, 360, 1280, 720, false);
        roots.Add(cv.gameObject); wake.Add(cv.gameObject);
        var ui = cv.gameObject.AddComponent<UIGamePlayMain>();
        ui.CanvasScalerForCanvas1 = cv.gameObject.AddComponent<CanvasScaler>();

        // HUD
        var hud = R(cv, "Hud", 640, 360, 1280, 720);
        ui.Hud = hud.gameObject;
        ui.FillFood = W<Image>(hud, "FillFood", 100, 690, 120, 20);
        ui.FillHeart = W<Image>(hud, "FillHeart", 250, 690, 120, 20);
        ui.FillDrink = W<Image>(hud, "FillDrink", 400, 690, 120, 20);
        ui.AnimatorFood = ui.FillFood.gameObject.AddComponent<Animator>();
        ui.AnimatorHealth = ui.FillHeart.gameObject.AddComponent<Animator>();
        ui.AnimatorDrink = ui.FillDrink.gameObject.AddComponent<Animator>();
        ui.FracCircle = W<Image>(hud, "FracCircle", 640, 360, 80, 80);
        ui.FracCircle.raycastTarget = false;
        ui.UseBtn = W<Button>(hud, "UseBtn", 1180, 130, 120, 80);
        ui.NextItemBtn = W<Button>(hud, "NextItemBtn", 1180, 230, 120, 60);
        var uiInv = R(cv, "UIInventory", 640, 360, 1280, 720).gameObject.AddComponent<UIInventory>();
        On(ui.NextItemBtn, ui.Clicked_SetBuildingElement, uiInv.OnClickedNextBuildable);
        ui.BtnBackBuildable = On(W<Button>(hud, "BtnBackBuildable", 1050, 230, 120, 60), ui.Clicked_SetBuildingElementPrev, uiInv.OnClickedNextBuildable);
        ui.NextRotBtn = On(W<Button>(hud, "NextRotBtn", 1180, 310, 120, 60), ui.Clicked_SetBuildingElementRotation);
        ui.ItemEditingRotButton = W<Button>(hud, "ItemEditingRotButton", 1050, 310, 120, 60).gameObject;
        ui.CurrentItemText = W<Text>(hud, "CurrentItemText", 640, 150, 400, 30);
        ui.InventoryText = W<Text>(hud, "InventoryText", 120, 450, 220, 300);
        var jump = W<Image>(hud, "JumpButton", 1180, 40, 100, 60);
        var moveOutline = W<Image>(hud, "MoveOutline", 200, 160, 200, 200);
        var movePad = W<Image>(hud, "MovePad", 200, 160, 80, 80);

        // always on the canvas
        ui.GoldAmountLabel = W<Text>(cv, "GoldAmountLabel", 1100, 690, 160, 30);
        ui.NotificationBox = On(W<Button>(cv, "NotificationBox", 640, 610, 900, 60), ui.API_HideNotification).gameObject;
        ui.NotificationBox.transform.GetChild(0).GetComponent<Text>().text = "";
        ui.NotificationText = ui.NotificationBox.transform.GetChild(0).GetComponent<Text>();
        ui.SharkDestroyingNotif = W<Text>(cv, "SharkDestroyingNotif", 640, 540, 900, 40);
        ui.SharkDestroyingNotif.raycastTarget = false;
        ui.Btn_ShowMenu = Handler(cv, ButtonType.Pause, 1230, 690);
        ui.InfoTxt = W<Text>(cv, "InfoTxt", 60, 20, 120, 30, false);
        ui.FullScreenDamage = W<RawImage>(cv, "FullScreenDamage", 640, 360, 1280, 720);
        ui.FullScreenDamage.raycastTarget = false;
        ui.MapLoadingScreen = Win(cv, "MapLoadingScreen");
        ui.SteeringInfoScreen = Win(cv, "SteeringInfoScreen");

        // joystick (controlling mode 1), awake from the start so RaftJoystick.Singleton is set
        var joy = R(cv, "JoystickSystem", 200, 160, 200, 200);
        ui.JoystickSystem = joy.gameObject;
        var rj = joy.gameObject.AddComponent<RaftJoystick>();
        rj.imgBg = W<Image>(joy, "JoystickBg", 200, 160, 200, 200);
        rj.joystickImg = W<RawImage>(joy, "JoystickKnob", 200, 160, 80, 80);

        // 3D buttons and hints: inactive scene objects on the canvas, cloned by createButton3D / createHint3D
        var b3 = R(cv, "Buttons3D", 640, 360, 1280, 720);
        ui.PrefabButton3D = W<Button>(b3, "Button3D", 640, 360, 240, 50, false);
        On(ui.PrefabButton3D, ui.PrefabButton3D.gameObject.AddComponent<MyButton3D>().MyOnClick);
        ui.PrefabHint3D = W<Button>(b3, "Hint3D", 640, 360, 240, 50, false);
        ui.PrefabHint3D.gameObject.AddComponent<MyButton3D>().bIsHintOnly = true;

        // the menu
        var menu = R(cv, "Overlay_Menu", 640, 360, 1280, 720);
        ui.Overlay_Menu = menu.gameObject;
        var main = Win(menu, "WindowMain", true).transform;
        ui.WindowMain = main.gameObject;
        Handler(main, ButtonType.Show_CreateMap, 640, 560);
        Handler(main, ButtonType.Show_MapList, 640, 500);
        Handler(main, ButtonType.Options, 640, 440);
        Handler(main, ButtonType.HelpTopics, 640, 380);
        ui.ResumeBtn = Handler(main, ButtonType.Resume, 640, 620);
        ui.MultiplayerButton = W<Button>(main, "MultiplayerButton", 640, 320).gameObject;
        ui.GameExitButton = On(W<Button>(main, "GameExitButton", 640, 260), ui.Clicked_ExitGame).gameObject;
        ui.RestoreIapsBtn = On(W<Button>(main, "RestoreIapsBtn", 900, 200), ui.Clicked_RestoreIaps);
        var removeAds1 = On(W<Button>(main, "RemoveAdsBtn", 380, 200), ui.Clicked_BuyRemoveAds).gameObject;
        ui.HidesForAndroid = new[] { W<Button>(main, "GameCenterBtn", 640, 200).gameObject };
        var newGame = Win(menu, "WindowNewGame").transform;
        ui.WindowNewGame = newGame.gameObject;
        ui.Input_NewGameName = W<InputField>(newGame, "Input_NewGameName", 640, 450, 400, 50);
        Handler(newGame, ButtonType.CreateMap, 640, 370);
        var list = Win(menu, "WindowGameList").transform;
        ui.WindowGameList = list.gameObject;
        ui.ScrollView_GameList = W<ScrollRect>(list, "ScrollView_GameList", 640, 380, 500, 440);
        ui.ScrollView_GameList.content = Grid(ui.ScrollView_GameList.transform, "Content", 640, 380, 500, 440, 1, 500, 50);
        Handler(list, ButtonType.LoadMap, 640, 120, false);
        var options = Win(menu, "OptionsWin").transform;
        ui.OptionsWin = options.gameObject;
        ui.SensivitySlider = W<Slider>(options, "SensivitySlider", 640, 600, 400, 30);
        ui.SliderGUISCale = W<Slider>(options, "SliderGUISCale", 640, 550, 400, 30);
        ui.GraphicsQualityDropdown = W<Dropdown>(options, "GraphicsQualityDropdown", 640, 500);
        ui.AutoQualityChooser = W<Text>(options, "AutoQualityChooser", 860, 500).gameObject;
        ui.WaterQualityDropdown = W<Dropdown>(options, "WaterQualityDropdown", 640, 450);
        ui.DropdownDifficulity = W<Dropdown>(options, "DropdownDifficulity", 640, 400);
        ui.DropdownControllingMode = W<Dropdown>(options, "DropdownControllingMode", 640, 350);
        ui.SensivitySlider.onValueChanged.AddListener(ui.Options_OnSensivityChanged);
        ui.SliderGUISCale.onValueChanged.AddListener(ui.Options_OnGUIScaleChanged);
        ui.GraphicsQualityDropdown.onValueChanged.AddListener(ui.ChangeGraphicsQuality);
        ui.WaterQualityDropdown.onValueChanged.AddListener(ui.ChangeWaterQuality);
        ui.DropdownDifficulity.onValueChanged.AddListener(ui.ChangeDifficulity);
        ui.DropdownControllingMode.onValueChanged.AddListener(ui.SetControllingMode);
        var help = Win(menu, "WindowHelpTopics").transform;
        ui.WindowHelpTopics = help.gameObject;
        W<Dropdown>(help, "HelpTopicsDropdown", 640, 600).onValueChanged.AddListener(ui.OnHelpTopicChanged);
        ui.HelpTopicDesc = W<Text>(help, "HelpTopicDesc", 640, 400, 900, 300);
        ui.Btn_Back = Handler(menu, ButtonType.Show_MainMenuAkaBack, 120, 690);
        ui.CredtisBtn = On(W<Button>(menu, "CredtisBtn", 640, 140), ui.CREDITS_ShowCreditWindow).gameObject;

        // game windows of UIGamePlayMain
        var revoke = Win(cv, "RevokeDeathWindow").transform;
        ui.RevokeDeathWindow = revoke.gameObject;
        ui.RevokeWindowDeathReason = W<Text>(revoke, "RevokeWindowDeathReason", 640, 500, 800, 40);
        On(W<Button>(revoke, "RevokeYes", 540, 300), ui.OnRevokeDeath_Response_Yes);
        On(W<Button>(revoke, "RevokeNo", 740, 300), ui.OnRevokeDeath_Response_No);
        var sleep = Win(cv, "SleepingWindow").transform;
        ui.SleepingWindow = sleep.gameObject;
        ui.SleepingTimeSlider = W<Slider>(sleep, "SleepingTimeSlider", 640, 500, 400, 30);
        ui.SleepingTimeSlider.onValueChanged.AddListener(ui.OnSleepingTimeSliderChanged);
        ui.SleepingTxtTime = W<Text>(sleep, "SleepingTxtTime", 640, 450);
        ui.SleepingTxtPriceGold = W<Text>(sleep, "SleepingTxtPriceGold", 640, 400);
        On(W<Button>(sleep, "SleepForGold", 540, 300), () => ui.RequestSleep(0));
        On(W<Button>(sleep, "SleepForAd", 740, 300), () => ui.RequestSleep(1));
        var extras = Win(cv, "Window_GoldPurchables").transform;
        ui.Window_GoldPurchables = extras.gameObject;
        int[] extraPrices = { 5, 5, 5, 3, 3, 10, 10 };
        foreach (PurchaseForGold p in Enum.GetValues(typeof(PurchaseForGold)))
        {
            var b = W<Button>(extras, p.ToString(), 640, 600 - 60 * (int)p);
            var e = b.gameObject.AddComponent<UIExtrasItem>();
            e.PurchType = p; e.Amount = extraPrices[(int)p];
            On(b, () => ui.RequestPurchaseForGold(e));
        }
        var daily = Win(cv, "DailyRewardWindow").transform;
        ui.DailyRewardWindow = daily.gameObject;
        int[] dailyGold = { 5, 10, 20, 35, 50 };
        ui.DailyRewards = new DailyRewardItem[5];
        for (int i = 0; i < 5; i++)
        {
            float x = 340 + 150 * i;
            var d = R(daily, "Day" + (i + 1), x, 450, 130, 160).gameObject;
            d.AddComponent<Image>(); d.AddComponent<CanvasGroup>();
            var dr = ui.DailyRewards[i] = d.AddComponent<DailyRewardItem>();
            dr.day = i + 1; dr.amount = dailyGold[i];
            dr.Checkmark = W<Image>(d.transform, "Checkmark", x, 500, 40, 40).gameObject;
            dr.TxtAmount = W<Text>(d.transform, "TxtAmount", x, 430, 120, 30);
            dr.TxtDay = W<Text>(d.transform, "TxtDay", x, 390, 120, 30);
        }
        ui.ClaimRwrd = On(W<Button>(daily, "ClaimRwrd", 640, 250), ui.ClaimReward);
        ui.ElementsToShowBeforeClaimed = new[] { W<Text>(daily, "TxtClaimToday", 640, 310, 400, 30).gameObject };
        ui.ElementsToShowAfterClaimed = new[] { W<Text>(daily, "TxtComeBackTomorrow", 640, 310, 400, 30).gameObject };
        var preview = Win(cv, "ImagePreviewWin").transform;
        ui.ImagePreviewWin = preview.gameObject;
        ui.ImagePreviewTex = W<RawImage>(preview, "ImagePreviewTex", 640, 380, 800, 450);
        ui.FBInviteFriendsOfferWindow = Win(cv, "FBInviteFriendsOfferWindow");
        var rating = Win(cv, "Window_GameRating").transform;
        ui.Window_GameRating = rating.gameObject;
        ui.RatingStars = Enumerable.Range(1, 5).Select(i => W<RawImage>(rating, "Star" + i, 460 + 60 * i, 400, 50, 50)).ToArray();
        ui.CredtisWindow = Win(cv, "CredtisWindow");
        var premium = Win(cv, "PremiumMapWindow").transform;
        ui.PremiumMapWindow = premium.gameObject;

        // the services the UI reaches through CoreGameplay
        var itemImg = Root("ItemImg", true, typeof(ItemImg)).GetComponent<ItemImg>();
        ui.streamableImagesToFetch = new StreamableImage[3];
        for (int i = 0; i < 3; i++)
        {
            var raw = W<RawImage>(premium, "PremiumMap" + (i + 1), 340 + 300 * i, 450, 260, 160);
            var si = ui.streamableImagesToFetch[i] = raw.gameObject.AddComponent<StreamableImage>();
            // Link is the blank PNG file that Boot writes, not a web address, so ItemImg is
            // pointed at that file.
            si.Name = raw.name; si.Link = BlankImagePath; si.img = raw; si.streamer = itemImg;
            Iap(premium, "Buy" + raw.name, 340 + 300 * i, 320, PurchableItemType.PremiumMap1 + i);
        }

        // UIInventory
        var inv = uiInv.transform;
        var quick = R(inv, "WindowQuickInventory", 640, 50, 640, 100);
        uiInv.WindowQuickInventory = quick.gameObject;
        var quickWin = R(quick, "QuickInvWindow", 640, 50, 640, 100);
        uiInv.QuickInvWindow = quickWin.gameObject;
        uiInv.QuickInvContent = Grid(quickWin, "QuickInvContent", 640, 50, 600, 100, 6, 100, 100);
        uiInv.ButtonShowInv = On(W<Button>(inv, "ButtonShowInv", 60, 140, 100, 50), uiInv.ToggleInventoryShow);
        uiInv.ButtonShowCraft = On(W<Button>(inv, "ButtonShowCraft", 60, 200, 100, 50), uiInv.ToggleCraftShow);
        On(W<Button>(inv, "ButtonShowItemShop", 60, 260, 100, 50), uiInv.ToggleItemShop);
        uiInv.ButtonCloseInventoryWindows = On(W<Button>(inv, "ButtonCloseInventoryWindows", 1150, 640, 100, 50), uiInv.Clicked_CloseInvWindows);
        var invWin = Win(inv, "WindowInventory").transform;
        uiInv.WindowInventory = invWin.gameObject;
        uiInv.InventoryWindowContent = Grid(invWin, "InventoryWindowContent", 500, 400, 440, 330, 4, 110, 110);
        uiInv.PageNum = W<Text>(invWin, "PageNum", 500, 200, 100, 30);
        uiInv.BackPage = On(W<Button>(invWin, "BackPage", 380, 200, 100, 40), uiInv.BackInventoryPage);
        uiInv.NextPage = On(W<Button>(invWin, "NextPage", 620, 200, 100, 40), uiInv.NextInventoryPage);
        var selected = R(invWin, "InventorySelectedItemWindow", 950, 400, 300, 400);
        uiInv.InventorySelectedItemWindow = selected.gameObject;
        uiInv.InventorySelectedItemName = W<Text>(selected, "InventorySelectedItemName", 950, 550, 280, 30);
        uiInv.InventorySelectedItemDesc = W<Text>(selected, "InventorySelectedItemDesc", 950, 450, 280, 120);
        var craft = Win(inv, "CraftWindow").transform;
        uiInv.CraftWindow = craft.gameObject;
        uiInv.CraftWindowContent = Grid(craft, "CraftWindowContent", 450, 380, 550, 550, 5, 110, 110);
        var craftInfo = R(craft, "CraftWindowSubwindowInfo", 950, 380, 320, 500);
        uiInv.CraftWindowSubwindowInfo = craftInfo.gameObject;
        uiInv.CraftableItemInfo = W<Text>(craftInfo, "CraftableItemInfo", 950, 600, 300, 30);
        uiInv.CraftableItemDesc = W<Text>(craftInfo, "CraftableItemDesc", 950, 520, 300, 100);
        uiInv.RequiredItemsToCraftContent = Grid(craftInfo, "RequiredItemsToCraftContent", 950, 380, 300, 100, 3, 100, 100);
        On(W<Button>(craftInfo, "CraftBtn", 950, 250), uiInv.CraftSelectedCraftableItem);
        var shop = Win(inv, "WindowItemShop").transform;
        uiInv.WindowItemShop = shop.gameObject;
        uiInv.BuyableWindowContent = Grid(shop, "BuyableWindowContent", 450, 380, 550, 550, 5, 110, 110);
        var shopInfo = R(shop, "WindowItemShopInfo", 950, 380, 320, 500, false);
        uiInv.WindowItemShopInfo = shopInfo.gameObject;
        uiInv.ItemShop_ItemName = W<Text>(shopInfo, "ItemShop_ItemName", 950, 600, 300, 30);
        uiInv.ItemShop_ItemDesc = W<Text>(shopInfo, "ItemShop_ItemDesc", 950, 520, 300, 100);
        uiInv.ItemShop_Amount = W<InputField>(shopInfo, "ItemShop_Amount", 950, 400, 120, 40);
        uiInv.ItemShop_Amount.onEndEdit.AddListener(uiInv.OnItemAmountChangedFromUI);
        On(W<Button>(shopInfo, "ItemShopDecrese", 850, 400, 60, 40), uiInv.ItemShopDecreseAmount);
        On(W<Button>(shopInfo, "ItemShopIncrese", 1050, 400, 60, 40), uiInv.ItemShopIncreseAmount);
        uiInv.ItemShop_GoldTxt = W<Text>(shopInfo, "ItemShop_GoldTxt", 950, 340, 200, 30);
        On(W<Button>(shopInfo, "BuyBtn", 950, 270), uiInv.RequestBuyActualBuyableItem);
        var goldShop = Win(inv, "WindowGoldShop").transform;
        uiInv.WindowGoldShop = goldShop.gameObject;
        for (int i = 0; i < 8; i++)
            Iap(goldShop, "GoldPack" + (i + 1), 400 + 160 * (i % 4), 520 - 120 * (i / 4), PurchableItemType.GoldPack1 + i);
        var removeAds2 = On(W<Button>(goldShop, "RemoveAdsBtn", 640, 250), ui.Clicked_BuyRemoveAds).gameObject;
        ui.HideWhenNoAds = new[] { removeAds1, removeAds2 };
        var buildWin = R(inv, "Window_Buildable", 1100, 450, 300, 260, false);
        buildWin.gameObject.AddComponent<Image>();
        uiInv.Window_Buildable = buildWin.gameObject;
        uiInv.Buidlable_Window_Building_Item_Name = W<Text>(buildWin, "Buidlable_Window_Building_Item_Name", 1100, 550, 280, 30);
        uiInv.Window_Buildable_Content = Grid(buildWin, "Window_Buildable_Content", 1100, 430, 280, 100, 3, 90, 90);
        var moving = Win(inv, "MovingItemsWindow").transform;
        uiInv.MovingItemsWindow = moving.gameObject;
        uiInv.MovingItemsLeftContent = Grid(moving, "MovingItemsLeftContent", 400, 400, 400, 400, 4, 100, 100);
        uiInv.MovingItemsRightContent = Grid(moving, "MovingItemsRightContent", 880, 400, 400, 400, 4, 100, 100);
        uiInv.MovingItemsRightName = W<Text>(moving, "MovingItemsRightName", 880, 630, 300, 30);
        uiInv.MovingItems_AmountInput = W<InputField>(moving, "MovingItems_AmountInput", 640, 150, 120, 40);
        uiInv.MovingItems_AmountInput.onEndEdit.AddListener(uiInv.MovingItems_OnItemAmountChangedFromUI);
        On(W<Button>(moving, "MovingItemsDecrese", 540, 150, 60, 40), uiInv.MovingItems_DecreseAmount);
        On(W<Button>(moving, "MovingItemsIncrese", 740, 150, 60, 40), uiInv.MovingItems_IncreseAmount);
        On(W<Button>(moving, "MoveToRight", 640, 450, 60, 40), uiInv.MovingItems_Clicked_MoveToRight);
        On(W<Button>(moving, "MoveToLeft", 640, 350, 60, 40), uiInv.MovingItems_Clicked_MoveToLeft);
        On(W<Button>(moving, "CloseMovingItemsWindow", 1080, 630, 100, 40), uiInv.CloseMovingItemsWindow);

        // item box prefab: the raycast target (BgImg) on the root with the ItemInfoBox
        var box = Prefab(R(null, "ItemInfoBox", 0, 0, 90, 90).gameObject);
        var ib = box.AddComponent<ItemInfoBox>();
        ib.BgImg = box.AddComponent<RawImage>();
        On(box.AddComponent<Button>(), ib.OnClicked); box.AddComponent<CanvasGroup>(); box.AddComponent<EventTrigger>();
        ib.Img = W<Image>(box.transform, "Img", 0, 10, 60, 60);
        ib.Name = W<Text>(box.transform, "Name", 0, -38, 90, 20);
        ib.Num = W<Text>(box.transform, "Num", 30, -30, 40, 24);
        ib.Img.raycastTarget = ib.Num.raycastTarget = ib.Name.raycastTarget = false;
        uiInv.Prefab_ItemInfoBox = box;
        uiInv.Icons = new IconData();
        foreach (var f in typeof(IconData).GetFields())
        {
            // Each IconData field, found by reflection, gets a sprite of the one blank 1 x 1
            // texture, named after the field, instead of the game's icon art.
            var s = Sprite.Create(blankTex, new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = f.Name;
            f.SetValue(uiInv.Icons, s);
        }

        // map-list and default button prefabs
        foreach (var n in new[] { "Prefab_DefaultBtn", "Prefab_DefaultBtnForMapLoading" })
        {
            var b = W<Button>(null, n, 0, 0, 480, 44);
            var h = Prefab(b.gameObject).AddComponent<DefaultButtonHandler>();
            h.Txt = b.transform.GetChild(0).GetComponent<Text>();
            On(b, h.OnClicked);
            typeof(UIGamePlayMain).GetField(n).SetValue(ui, b.gameObject);
        }

        // new-item rows
        var queue = Grid(cv, "NewItemQueue", 1150, 450, 220, 240, 1, 220, 60);
        var q = queue.gameObject.AddComponent<UINewItemQueue>();
        var row = Prefab(R(null, "NewItem", 0, 0, 220, 50).gameObject);
        var nq = row.AddComponent<NewQueueItem>();
        nq.cnvsGroup = row.AddComponent<CanvasGroup>();
        nq.Name = W<Text>(row.transform, "Name", -30, 0, 150, 40);
        nq.Num = W<Text>(row.transform, "Num", 80, 0, 60, 40);
        q.Prefab_NewItem = row;
        q.Slots = new NewQueueItem[4];

        // multiplayer UI
        var mp = R(cv, "UIMultiplayer", 640, 360, 1280, 720);
        var um = mp.gameObject.AddComponent<UIMultiplayer>();
        var mpWin = Win(mp, "MultiplayerWindow").transform;
        um.MultiplayerWindow = mpWin.gameObject;
        um.ServerListContent = Grid(mpWin, "ServerListContent", 640, 400, 600, 400, 1, 600, 50);
        On(W<Button>(mpWin, "RefreshServerList", 400, 150), um.RequestRefreshServerList);
        On(W<Button>(mpWin, "ShowCreateRoomUI", 640, 150), um.ShowCreateRoomUI);
        On(W<Button>(mpWin, "ShowChangeNameWindow", 880, 150), um.ShowChangeNameWindow);
        On(ui.MultiplayerButton.GetComponent<Button>(), um.ShowMultiplayerUI);
        um.MultiplayerWaitingWindow = Win(mp, "MultiplayerWaitingWindow", false, 400, 200);
        um.MultiplayerConnectionWindow = Win(mp, "MultiplayerConnectionWindow", false, 400, 200);
        var nameWin = Win(mp, "ChangeNameWindow", false, 500, 300).transform;
        um.ChangeNameWindow = nameWin.gameObject;
        um.MultiplayerNameField = W<InputField>(nameWin, "MultiplayerNameField", 640, 400, 300, 40);
        On(W<Button>(nameWin, "TryChangeMultiplayerName", 640, 320), um.TryChangeMultiplayerName);
        var createRoom = Win(mp, "CreateRoomUI", false, 500, 300).transform;
        um.CreateRoomUI = createRoom.gameObject;
        um.MultiplayerRoomNameField = W<InputField>(createRoom, "MultiplayerRoomNameField", 640, 430, 300, 40);
        um.MultiplayerRoomPasswordField = W<InputField>(createRoom, "MultiplayerRoomPasswordField", 640, 370, 300, 40);
        On(W<Button>(createRoom, "TryCreateRoom", 640, 300), um.TryCreateRoom);
        var passWin = Win(mp, "PasswordWindow", false, 500, 300).transform;
        um.PasswordWindow = passWin.gameObject;
        um.passwordField = W<InputField>(passWin, "passwordField", 640, 400, 300, 40);
        On(W<Button>(passWin, "OnTryJoinWithPassword", 640, 320), um.OnTryJoinWithPassword);
        var server = W<Button>(null, "UIServerItem", 0, 0, 600, 44);
        var serverItem = Prefab(server.gameObject).AddComponent<ServerItem>();
        serverItem.TxtName = server.transform.GetChild(0).GetComponent<Text>();
        // Unity adds persistent listeners with an object argument only in the editor, through
        // UnityEventTools; this host's onClick takes one at run time and calls TryJoinToServer
        // with serverItem as its argument.
        server.onClick.AddObjectPersistentListener<ServerItem>(um.TryJoinToServer, serverItem);
        um.UIServerItem = server.gameObject;

        Root("EventSystem", true, typeof(EventSystem));

        // the world: water, the ground under it, placing planes, cameras, sun
        var water = Root("WaterPlane", true, typeof(MeshRenderer));
        water.layer = 4;
        Box(water, new Vector3(0, -0.5f, 0), new Vector3(2000, 1, 2000), true);
        ui.WaterQualitis = new[] { Mesh(Root("WaterLow", true)), Mesh(Root("WaterHigh", true)) };
        Box(Root("GroundCollisionPlane", true), new Vector3(0, -1.3f, 0), new Vector3(2000, 1, 2000));
        var plane = Root("PlacingPlane", true);
        var planeTop = Root("PlacingPlaneTop", true);
        plane.layer = planeTop.layer = 8;
        Box(plane, Vector3.zero, new Vector3(2000, 0.02f, 2000), true);
        Box(planeTop, Vector3.zero, new Vector3(2000, 0.02f, 2000), true);
        planeTop.transform.position = new Vector3(0, BuildSystem.GRID_Y, 0);
        var menuCam = Root("MenuCamera", true, typeof(Camera));
        menuCam.tag = "MainCamera";
        menuCam.transform.position = new Vector3(8, 6, -10);
        menuCam.transform.LookAt(new Vector3(8, 0, 1));
        var tod = Root("TimeOfDayManager", true, typeof(TimeOfDayManager)).GetComponent<TimeOfDayManager>();
        var sun = Root("Sun", true, typeof(Light));
        sun.transform.position = new Vector3(-30, 40, -30);
        sun.transform.LookAt(Vector3.zero);
        var dnc = sun.AddComponent<DayNightCycle>();
        dnc.light = sun.GetComponent<Light>(); dnc.WaterMat = water;
        var day = Root("Daytime", true, typeof(Daytime)).GetComponent<Daytime>();
        day.WaterMat = water; day.timeofdaymanager = tod;
        dnc.NightWaterCol = day.NightWaterCol = new Color(0.05f, 0.1f, 0.2f);
        dnc.MidDayWaterCol = day.MidDayWaterCol = new Color(0.2f, 0.5f, 0.7f);

        // the shark, in the water near the raft
        var shark = Root("Shark", true, typeof(Animator), typeof(MeshRenderer));
        shark.layer = 12;
        shark.transform.position = new Vector3(6, -0.4f, -6);
        Box(shark, Vector3.zero, new Vector3(0.8f, 0.6f, 2.4f), true);
        shark.AddComponent<SharkAI>().animator = shark.GetComponent<Animator>();

        // the player (inactive until a map loads), its camera with the item models, the fishing float
        var player = Root("Player", false);
        player.layer = 2;
        player.transform.position = new Vector3(0, 2, 0);
        var cc = player.AddComponent<CharacterController>();
        cc.height = 2; cc.radius = 0.3f;
        var pm = player.AddComponent<PlayerMovement>();
        pm.jumpButton = jump; pm.moveOutline = moveOutline; pm.movePad = movePad;
        var life = player.AddComponent<PlayerLifeFunctionsSystem>();
        var cam = Root("PlayerCamera", false, typeof(Camera));
        cam.tag = "MainCamera";
        cam.layer = 2;
        cam.transform.position = player.transform.position;
        pm.c = cam.GetComponent<Camera>();

        var ps = player.AddComponent<PlayerSystem>(); // on the player: the shark flees a lit torch from its position
        ps.pm = pm;
        foreach (var f in typeof(PlayerSystem).GetFields().Where(f => f.Name.StartsWith("cam_")))
            f.SetValue(ps, Child(cam, f.Name, new Vector3(0.25f, -0.25f, 0.6f), true, typeof(MeshRenderer)));
        Child(ps.cam_mug, "mug_water", Vector3.up * 0.05f, true, typeof(MeshRenderer));
        Child(ps.cam_torch, "Fire", Vector3.up * 0.3f, true, typeof(MeshRenderer));
        Child(ps.cam_fishingRod, "RodTip", new Vector3(0, 0.4f, 0.9f));
        ps.cam_hook.transform.localRotation = Quaternion.Euler(0, 90, 0);
        Box(ps.cam_hook, Vector3.zero, Vector3.one * 0.6f).enabled = false;
        ps.cam_hook.AddComponent<HookLogic>();
        ps.fishingRodFloater = Mesh(Root("FishingRodFloater", true, typeof(FishingRodFloater)));
        ps.mat_line = new Material(Shader.Find("Legacy Shaders/Diffuse Fast")) { name = "Line" };

        // placeable objects: layer 10, a collider on the root, the named children the scripts look up
        GameObject Placeable(string name, Type comp, params string[] children)
        {
            var p = Prefab(name, comp, typeof(MeshRenderer));
            p.layer = 10;
            Box(p, new Vector3(0, 0.3f, 0), new Vector3(0.6f, 0.6f, 0.6f));
            for (int i = 0; i < children.Length; i++) Child(p, children[i], new Vector3(0.2f * i - 0.2f, 0.6f, 0), true, typeof(MeshRenderer));
            return p;
        }
        ps.pfb_waterPurifier = Placeable("WaterPurifier", typeof(WaterPurifier), "Fire", "mug_water_src", "mug_water_dst", "mug_body_dst");
        ps.pfb_cooker = Placeable("Cooker", typeof(Cooker), "Fire");
        ps.pfb_seedBox = Placeable("SeedBox", typeof(SeedBox), "Slot0", "Slot1", "Slot2");
        ps.pfb_seedBox.GetComponent<SeedBox>().pfb_plant = Mesh(Prefab("Plant"));
        ps.pfb_fire = Mesh(Prefab("Fire"));
        ps.pfb_palmBox = Placeable("PalmBox", typeof(PalmBox));
        Box(Child(ps.pfb_palmBox, "Palm", Vector3.zero, false, typeof(MeshRenderer)), new Vector3(0, 1.5f, 0), new Vector3(0.4f, 3, 0.4f));
        ps.pfb_table = Placeable("Table", typeof(TableScript));
        ps.pfb_bench = Placeable("Bench", typeof(SimpleBenchScript));
        ps.pfb_chair = Placeable("Chair", typeof(ChairScript));
        ps.pfb_standingTorch = Placeable("StandingTorch", typeof(StandingTorchScript), "Fire");
        Child(Child(ps.pfb_standingTorch.transform.GetChild(0).gameObject, "FireEx", Vector3.zero, true, typeof(MeshRenderer)), "Light", Vector3.up * 0.2f, true, typeof(Light));
        ps.pfb_chest = Placeable("Chest", typeof(Chest));
        ps.pfb_bed = Placeable("Bed", typeof(BedScript));

        // buildables: layer 11, a collider and a material on the root, what building them costs
        var bs = Root("BuildSystem", true, typeof(BuildSystem)).GetComponent<BuildSystem>();
        bs.placingPlane = plane; bs.placingPlaneTop = planeTop;
        Buildable Bld(BuildableType t, Vector3 center, Vector3 size, params object[] cost)
        {
            var p = Prefab(t.ToString(), typeof(Buildable), typeof(MeshRenderer));
            p.layer = 11;
            Box(p, center, size);
            var b = p.GetComponent<Buildable>();
            b.type = t;
            b.reqTypes = cost.Where((v, i) => i % 2 == 0).Cast<ItemType>().ToArray();
            b.reqCnts = cost.Where((v, i) => i % 2 == 1).Cast<int>().ToArray();
            return b;
        }
        var floorSize = new Vector3(1, 0.2f, 1);
        bs.prefab_floor = Bld(BuildableType.Floor, Vector3.zero, floorSize, ItemType.Plank, 2).gameObject;
        bs.prefab_stairs = Bld(BuildableType.Stairs, new Vector3(0, 1, -1), new Vector3(1, 2, 3), ItemType.Plank, 4, ItemType.Rope, 1).gameObject;
        bs.prefab_wall = Bld(BuildableType.Wall, new Vector3(0, 1.1f, 0.45f), new Vector3(1, 2, 0.1f), ItemType.Plank, 2).gameObject;
        bs.prefab_wall_window = Bld(BuildableType.WallWithWindow, new Vector3(0, 1.1f, 0.45f), new Vector3(1, 2, 0.1f), ItemType.Plank, 2, ItemType.Rope, 1).gameObject;
        bs.prefab_wall_balustrade = Bld(BuildableType.WallBalustrade, new Vector3(0, 0.6f, 0.45f), new Vector3(1, 1, 0.1f), ItemType.Plank, 1).gameObject;
        bs.prefab_catcher = Bld(BuildableType.Floor_Catcher, Vector3.zero, floorSize, ItemType.Plank, 2, ItemType.Rope, 2).gameObject;
        bs.prefab_door = Bld(BuildableType.Door, new Vector3(0, 1.1f, 0.45f), new Vector3(1, 2, 0.1f), ItemType.Plank, 3, ItemType.Rope, 1).gameObject;
        bs.prefab_floor.tag = bs.prefab_catcher.tag = "BuildableGround";
        var net = Child(bs.prefab_catcher, "Net", Vector3.zero, true, typeof(MeshRenderer), typeof(CatcherNet));
        net.layer = 2; // not hit by the axe or placing rays
        Box(net, Vector3.zero, new Vector3(0.95f, 0.6f, 0.95f), true);

        // floating items
        var items = Root("ItemSystem", true, typeof(ItemSystem)).GetComponent<ItemSystem>();
        items.itemPrefabs = new[] { ItemType.Plank, ItemType.Scrap, ItemType.Leaves, ItemType.Barrel, ItemType.FloatingWoodenBox }.Select(t =>
        {
            var p = Prefab(t.ToString(), typeof(Item), typeof(MeshRenderer));
            p.GetComponent<Item>().type = t;
            Box(p, Vector3.zero, new Vector3(0.5f, 0.5f, 0.3f));
            return p;
        }).ToArray();

        // sound
        var sound = Root("SoundSystem", true, typeof(SoundSystem)).GetComponent<SoundSystem>();
        // Every AudioSource field gets a new source on this object, and every AudioClip field gets
        // a clip one sample long, mono, at 44100 Hz, with no data set.
        foreach (var f in typeof(SoundSystem).GetFields())
            if (f.FieldType == typeof(AudioSource)) f.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(sound, AudioClip.Create(f.Name, 1, 1, 44100, false));

        // network
        var nm = Root("NetworkManager", true, typeof(NetworkManager)).GetComponent<NetworkManager>();
        nm.pfb_netPlayer = Mesh(Prefab("NetPlayer", typeof(NetPlayer)));
        if (testNetwork) Root("TestNetworkManager", true, typeof(TestNetworkManager));

        // CoreGameplay last: its Awake runs every Init once everything else is awake
        var core = Root("CoreGameplay", false, typeof(CoreGameplay)).GetComponent<CoreGameplay>();
        core.dataSystem = Root("DataSystem", true, typeof(DataSystem)).GetComponent<DataSystem>();
        core.mainSystem = Root("MainSystem", true, typeof(MainSystem)).GetComponent<MainSystem>();
        core.scoreSystem = Root("ScoreSystem", true, typeof(ScoreSystem)).GetComponent<ScoreSystem>();
        core.mapSystem = Root("MapSystem", true, typeof(MapSystem)).GetComponent<MapSystem>();
        core.inventorySystem = Root("InventorySystem", true, typeof(InventorySystem)).GetComponent<InventorySystem>();
        core.craftSystem = Root("CraftSystem", true, typeof(CraftSystem)).GetComponent<CraftSystem>();
        core.buildSystem = bs; core.itemSystem = items; core.playerSystem = ps; core.soundSystem = sound;
        core.playerLifeFunctionsSystem = life;
        core.uiInventory = uiInv; core.uiGamePlayMain = ui;
        core.iaps = Root("IAPManager", true, typeof(IAPManager)).GetComponent<IAPManager>();
        core.imageStreamer = itemImg;
        core.timeofdaymanager = tod;
        wake.Add(core.gameObject);

        foreach (var p in prefabs) { StubPlayer.MarkAsPrefab(p); p.SetActive(true); }
        // Objects wake in the order of the wake list, from the Canvas first to CoreGameplay last;
        // Player and PlayerCamera were never added and stay inactive.
        foreach (var r in wake) r.SetActive(true);
    }
}

// Stand-in for Unity's layout groups (Horizontal/Vertical/GridLayoutGroup): puts a UI object's active children
// in rows of `columns` cells of cw x ch pixels from its top left corner, every LateUpdate.
public class HostLayout : MonoBehaviour
{
    /// <summary>
    /// Unlike Unity's layout groups, there is no spacing, padding, child alignment or size control:
    /// children are only moved, never resized, and the grid always starts at the top left corner.
    /// </summary>
    public int columns = 1;
    public float cw = 100, ch = 100;

    void LateUpdate()
    {
        var size = ((RectTransform)transform).sizeDelta;
        Vector3 first = transform.position + new Vector3((cw - size.x) / 2, (size.y - ch) / 2, 0);
        int i = 0;
        for (int k = 0; k < transform.childCount; k++)
        {
            var c = transform.GetChild(k);
            // Children are placed by world position in pixels rather than through anchors, and a
            // LayoutElement's ignoreLayout is not honoured; an inactive child keeps no cell, so
            // the next active one takes its place.
            if (c.gameObject.activeSelf) { c.position = first + new Vector3(i % columns * cw, -(i / columns) * ch, 0); i++; }
        }
    }
}
