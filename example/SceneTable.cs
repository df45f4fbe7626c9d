// The one short table of what the scenes held that the code cannot work without (the scene stand-in
// fills the rest with blank objects): each scene's roots, components that sit on referenced objects,
// prefabs, array lengths where the code loops over Length or indexes constants, and inspector values.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SceneTable
{
	static readonly Dictionary<string, Type[]> roots = new Dictionary<string, Type[]>
	{
		{ "Logo", new[] { typeof(Logo) } },
		{ "Game", new[] { typeof(SoundManager), typeof(PandoraManager), typeof(LormevexServer), typeof(LobbyMain), // in the order they wake
			typeof(UpdateColor), typeof(UpdateLightColor), typeof(UpdateWhiteStarColor), typeof(HUDFPS), typeof(FPS), typeof(UIViewport), typeof(ColorMapEditor) } },
	};

	/// <summary>Components on an object, by the end of its path (a field's blank object carries the field's name); the longest match counts.</summary>
	static readonly Dictionary<string, Type[]> components = new Dictionary<string, Type[]>
	{
		{ "LormevexServer", new[] { typeof(LormevexServerConnecter) } },
		{ "FPS", new[] { typeof(GUIText) } }, { "HUDFPS", new[] { typeof(GUIText) } },
		{ "kakaoLogInBtn", new[] { typeof(LogInBtn) } },
		{ "GameMain/block", new[] { typeof(BlockMain), typeof(BoxCollider) } },
		{ "WithFriendResult/confetti", new[] { typeof(ConfettiMain) } },
		{ "ResultMain/bestScore", new[] { typeof(tk2dSprite) } },
		{ "rowPrefab", new[] { typeof(FriendRankingGrid) } },
		{ "ChoiceCoOpFriend/rankingUIGrid/rowPrefab", new[] { typeof(ChoiceFriendGrid) } },
		{ "GiftShop/uiGrid/rowPrefab", new[] { typeof(GiftGrid) } },
		{ "InviteFriend/uiGrid/rowPrefab", new[] { typeof(FriendGrid) } },
		{ "WithFriend/resultUIGrid/rowPrefab", new[] { typeof(ResultGrid) } },
	};

	/// <summary>Fields that point at a prefab asset rather than at an object of the scene.</summary>
	static readonly HashSet<string> prefabs = new HashSet<string>
	{
		"rowPrefab", "friendRankingGrid", "choiceFriendGrid", "giftGrid", "friendGrid", "resultdGrid", "messageGrid",
		"block", "blockEffect", "confetti", "numberSet",
	};

	/// <summary>Array lengths, by "Class.field"; an array not named here gets DefaultLength blank elements.</summary>
	static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
	{
		{ "LobbyMain.uiSound", 7 }, { "LobbyMain.connectionString", 2 },
		{ "GameMain.blockComboSound", 25 }, { "GameMain.voiceSound", 14 }, { "GameMain.timerSound", 10 },
		{ "ErrorPopUp.commandString", Enum.GetValues(typeof(CONFIRM_TYPE)).Length }, { "ErrorPopUp.chattingPlusMsg", 2 },
		{ "HeartSlot.hearts", 6 }, { "HotSale.hot", 5 }, { "HotSale.sale", 5 }, { "RePurchaseSale.sale", 3 },
		{ "CookieShop.cookieNum", 5 }, { "CookieShop.price", 5 }, { "CookieShop.saleRatio", 4 }, { "CookieShop.buyBtn", 5 },
		{ "GoldShop.goldNum", 5 }, { "GoldShop.price", 5 }, { "GoldShop.saleRatio", 4 }, { "GoldShop.buyBtn", 5 },
		{ "HeartShop.heartNum", 5 }, { "HeartShop.price", 5 }, { "HeartShop.saleRatio", 4 }, { "HeartShop.buyBtn", 5 },
		{ "ItemShopMain.itemBtn", 6 }, { "ItemShopMain.disabledItemBtn", 6 }, { "ItemShopMain.itemPrice", 6 },
		{ "ItemShopMain.itemLevel", 6 }, { "ItemShopMain.iconCandy", 6 }, { "ItemShopMain.rePurchaseSale", 6 },
		{ "ItemShopMain.itemCookiePrice", 7 }, { "ItemShopMain.itemHelp", 6 }, { "ItemShopMain.selectedItem", 4 },
		{ "ItemShopSelectedItem.itemIcon", 6 }, { "BlockMain.bonus", 10 },
		{ "Setting.infoText", 4 }, { "Setting.infoTitle", 4 }, { "Message.receiveString", 6 }, { "ResultGrid.missionString", 4 },
		{ "ResultGrid.dateString", 2 }, { "ChoiceFriendGrid.dateString", 2 }, { "FriendRankingGrid.dateString", 2 },
		{ "RankingUIMain.dateString", 2 }, { "RankingUIChatMain.dateString", 2 },
		{ "RankingUIMain.addFriendString", 1 }, { "RankingUIChatMain.addFriendString", 1 }, { "ChoiceCoOpFriend.addFriendString", 1 },
		{ "ChoiceFriendGrid.rank", 3 }, { "FriendRankingGrid.rank", 3 },
	};
	const int DefaultLength = 0;

	/// <summary>The game server stand-in the Game scene's LormevexServer points at: a fresh one each time the scene loads.</summary>
	public static GameServerStub server;

	public static bool Has(string scene) { return roots.ContainsKey(scene); }
	public static Type[] Roots(string scene) { return roots[scene]; }
	public static IEnumerable<Type> ComponentsOn(string path)
	{
		string best = null;
		foreach (string key in components.Keys)
			if ((path == key || path.EndsWith("/" + key)) && (best == null || key.Length > best.Length)) best = key;
		return best == null ? new Type[0] : components[best];
	}
	public static bool IsPrefab(string fieldName) { return prefabs.Contains(fieldName); }
	public static int Length(string className, string fieldName)
	{
		int n;
		return lengths.TryGetValue(className + "." + fieldName, out n) ? n : DefaultLength;
	}

	/// <summary>The engine's and the plug-ins' own components: blank, never filled or shared.</summary>
	public static bool IsPlugin(Type t)
	{
		return t.Namespace == "UnityEngine" || t.Name.StartsWith("UI") || t.Name.StartsWith("tk2d") || t.Name == "iTween";
	}

	/// <summary>Inspector values; true where the scene set the field.</summary>
	public static bool Inspector(Component owner, string field, ref object value)
	{
		if (owner is LormevexServer && field == "_currentServerInfo")
		{
			if (server != null) server.Stop();
			server = new GameServerStub();
			value = new ServerInfo(LormevexServer.SERVER.ALPHA) { URL = server.Start() };
		}
		else if (owner is PandoraManager && field == "_targetStore") value = Store.GooglePlay;
		else if (owner is PandoraManager && field == "storeinfoList")
		{
			StoreInfo google = Array.Find((StoreInfo[])value, s => s.targetStore == Store.GooglePlay);
			google.appID = "puzzle.client";
			for (int i = 0; i < 5; i++) google._itemID.Add(new IPAItemInfo { name = "gold_" + i, id = "gold_" + i });
		}
		else if (owner is NumberSet && field == "length") value = 2;
		else if ((owner is LobbyMain || owner is GameMain) && field == "resultBoard") value = SceneStandIn.Get<ResultMain>().gameObject;
		else if (owner is BlockMain && field == "myTransform") value = owner.transform;
		else return false;
		return true;
	}

	/// <summary>Objects the scene kept inactive until the code shows them.</summary>
	public static void AfterLoad(string scene)
	{
		if (scene != "Game") return;
		SceneStandIn.Get<EventPopUp>().gameObject.SetActiveRecursively(false);
		GameObjects(SceneStandIn.Get<ItemShopMain>(), SceneStandIn.Get<GameMain>());
		// The sounds sat on the SoundManager object, which finds them by name when it wakes.
		foreach (Component screen in new Component[] { SceneStandIn.Get<LobbyMain>(), SceneStandIn.Get<GameMain>() })
			foreach (AudioSource sound in screen.GetComponentsInChildren<AudioSource>(true)) sound.transform.parent = SceneStandIn.Get<SoundManager>().transform;
		// The image notice's pictures (its background and the notice) sat in its scrolling panel.
		for (int i = 0; i < 2; i++) new GameObject("image_" + i).AddComponent<EventImageDownLoader>().transform.parent = SceneStandIn.Get<InGameNotice>().panel.transform;
		Viewport(SceneStandIn.Get<UIViewport>(), SceneStandIn.Get<GameMain>());
		// The bottom menu's buttons and badges sat in the bottom menu, which the title and the game hide.
		foreach (GameObject go in BottomMenu(SceneStandIn.Get<LobbyMain>())) go.transform.parent = SceneStandIn.Get<LobbyMain>().bottomMenu.transform;
	}

	static GameObject[] BottomMenu(LobbyMain l)
	{
		return new[] { l.withFriendBtn, l.giftBtn, l.eventBtn, l.nomalGameBtn, l.inviteFriendMenuBtn, l.settingMenuBtn, l.messageMenuBtn,
			l.messageDot, l.countResult, l.messageCount.gameObject, l.withPlayDotCount.gameObject };
	}

	/// <summary>The item shop's buttons and icons, named from their item number as the shop reads it; the board's
	/// camera (a screen point is the same world point) and the block's box (the sprite hangs from its top left);
	/// the objects the lobby and the board (or the shop and its start button) both point at; the pause menu, kept
	/// inactive until the game pauses.</summary>
	static void GameObjects(ItemShopMain shop, GameMain game)
	{
		game.pause.gameObject.SetActiveRecursively(false);
		LobbyMain lobby = SceneStandIn.Get<LobbyMain>();
		Same(ref lobby.gameUI, game.gameUI);
		Same(ref lobby.blockBoard, game.blockBoard);
		Same(ref game.bottomMenu, lobby.bottomMenu);
		UnityEngine.Object.DestroyImmediate(shop.startBtn.heartSlot.gameObject);
		shop.startBtn.heartSlot = shop.heartSlot;
		for (int i = 0; i < 6; i++)
		{
			shop.itemBtn[i].name = i + "_itemBtn";
			shop.disabledItemBtn[i].name = (i + 12) + "_disabledItemBtn";
			foreach (ItemShopSelectedItem slot in shop.selectedItem) slot.itemIcon[i].name = i + "_itemIcon";
		}
		game.mainCamera.transform.position = new Vector3(320, 480, -100);
		BoxCollider box = game.block.GetComponent<BoxCollider>();
		box.center = new Vector3(45, -45, 0);
		box.size = new Vector3(90, 90, 1);
	}

	/// <summary>The viewport camera (an NGUI script, so not filled) shows the area between its two corners as the board's camera sees it.</summary>
	static void Viewport(UIViewport viewport, GameMain game)
	{
		viewport.sourceCamera = game.mainCamera;
		viewport.topLeft = new GameObject("topLeft").transform;
		viewport.bottomRight = new GameObject("bottomRight").transform;
		viewport.topLeft.parent = viewport.bottomRight.parent = viewport.transform;
		viewport.topLeft.position = new Vector3(40, 820, 0);
		viewport.bottomRight.position = new Vector3(600, 180, 0);
	}

	static void Same(ref GameObject field, GameObject go) { UnityEngine.Object.DestroyImmediate(field); field = go; }
}
