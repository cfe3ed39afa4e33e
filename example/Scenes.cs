// The two scenes, built as their scene files would be: the objects, components and serialized references the code
// uses, the named transforms, the UI item prefabs and the Inspector's button wiring. Unfilled UI references get blank
// children named after the field (prefix + field name, e.g. HeroUpgradeButton), which is how commands address them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Builds a scene by name in code; any name other than LoadingScene and PlayScene throws
	/// ArgumentException.
	/// </summary>
	public static void Build(string name)
	{
		if (name == "LoadingScene") Loading();
		else if (name == "PlayScene") Play();
		else throw new ArgumentException("no scene " + name);
	}

	static void Loading()
	{
		// GameManager and LoadingScene are plain root objects, and the loading canvas gets only
		// the progress image, loading text and block image that LoadingScene references.
		new GameObject("GameManager").AddComponent<GameManager>();
		var loading = new GameObject("LoadingScene").AddComponent<LoadingScene>();
		var canvas = Canvas(null);
		loading._progressUI = UI<Image>("Progress", canvas);
		loading._loadingTextUI = UI<Text>("LoadingText", canvas);
		loading._blockImage = UI<Image>("BlockImage", canvas);
	}

	static void Play()
	{
		var play = new GameObject("PlayScene", typeof(TouchEvent)).AddComponent<PlayScene>();
		// The mask 1 << 5 selects layer 5, the layer that every canvas and UI object here is put
		// on.
		play.GetComponent<TouchEvent>()._touchInputMaks = 1 << 5;
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		new GameObject("EventSystem").AddComponent<EventSystem>();
		// Empty marker objects that are found later by name; the hero and enemy spots get
		// positions just below, and the rest stay at the origin.
		foreach (string spot in new[] { "PlayerHeroTransform", "WeaponTransform", "EnemyHeroTransform", "AutoTransform", "CoinCreateTransform", "FairyStartTransform", "FairyMiddleTransform", "FairyEndTransform" })
			new GameObject(spot);
		// Slots run from Slot_1 to Slot_{Define.UNIT_SLOT_MAX}, each half a unit further left than
		// the last and alternating in depth: Slot_1 sits at (-1.5, 0, 1) and Slot_2 at (-2, 0, 0).
		for (int i = 1; i <= Define.UNIT_SLOT_MAX; i++) new GameObject("Slot_" + i).transform.position = new Vector3(-1f - i * 0.5f, 0, i % 2);
		GameObject.Find("PlayerHeroTransform").transform.position = new Vector3(-1, 0, 0);
		GameObject.Find("EnemyHeroTransform").transform.position = new Vector3(2, 0, 0);

		var fairy = new GameObject("Fairy").AddComponent<Fairy>();
		// The fairy's three path points are the marker objects created above, so those must exist
		// before these Find calls.
		fairy._startTransform = GameObject.Find("FairyStartTransform").transform;
		fairy._middleTransform = GameObject.Find("FairyMiddleTransform").transform;
		fairy._endTransform = GameObject.Find("FairyEndTransform").transform;
		var fairyBody = new GameObject("FairyModel");
		fairyBody.transform.SetParent(fairy.transform, false);
		// The fairy's model is a child object holding a single one-second "fly" clip.
		fairyBody.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "fly");

		var previewCamera = new GameObject("PreviewCamera").AddComponent<Camera>();
		// The parts preview uses a hero-shaped model, placed at x = 100 away from the play field
		// and handed to PartsUI together with the preview camera.
		GameObject preview = Art.Model("Preview", "idle01_1 idle02_1 idle03_1", "attack_start_1", true);
		preview.AddComponent<Preview>();
		preview.transform.position = new Vector3(100, 0, 0);

		Transform canvas = Canvas(null);
		var background = UI<Image>("Background", canvas);
		var ingame = UI<IngameUI>("IngameUI", canvas);
		ingame._baseImage = background;
		var resource = UI<ResourceUI>("ResourceUI", canvas);
		UI<IngameAfforestUI>("IngameAfforestUI", canvas);
		var combo = UI<IngameComboUI>("IngameComboUI", canvas);
		combo._comboLabelAnimator = Animated("ComboLabel", combo.transform, "combo_label");
		combo._comboCountAnimator = Animated("ComboCountAnimation", combo.transform, "combo");
		combo._comboSprite = Enumerable.Range(1, 11).Select(i => new Sprite { name = "combo_" + i }).ToArray();
		UI<IngameFeverUI>("IngameFeverUI", canvas);
		var damage = UI<DamageValueUI>("DamageValueUI", canvas);
		// Both damage prefabs are Text objects with a damage_value animator state and a DamageUI
		// component.
		damage._prefab = DamagePrefab("DamageText");
		damage._criticalPrefab = DamagePrefab("CriticalDamageText");
		Transform skillBar = UI<RectTransform>("SkillBar", canvas);
		// Five skill icons, SkillIcon_1 to SkillIcon_5, each with its own Button set as its active
		// button.
		for (int i = 1; i <= 5; i++)
		{
			var icon = UI<SkillIconItemUI>("SkillIcon_" + i, skillBar);
			icon._activeButton = icon.gameObject.AddComponent<Button>();
		}
		var achievement = UI<Button>("AchievementButton", canvas);
		achievement.gameObject.AddComponent<AchievementUI>();
		var notice = UI<NoticeUI>("NoticeUI", canvas);
		notice.gameObject.AddComponent<Animator>().AddState("notice", 2f, "end");
		UI<Image>("BlockPanel", canvas);

		// Popups (inactive until opened).
		var rebornEffect = Popup<RebornEffectUI>("RebornEffectUI", canvas);
		// The reborn effect's animator is made on its own popup and passed to RebornUI below.
		rebornEffect._animator = rebornEffect.gameObject.AddComponent<Animator>();
		rebornEffect._animator.AddState("fade", 1f, "end");
		var reborn = Popup<RebornUI>("RebornUI", canvas);
		reborn._rebornEffectUI = rebornEffect;
		var unitInfo = Popup<UnitInfoUI>("UnitInfoUI", canvas);
		var unitReborn = Popup<UnitRebornUI>("UnitRebornUI", canvas);
		var sell = Popup<ArtifactSellUI>("ArtifactSellUI", canvas);
		var book = Popup<ArtifactBookUI>("ArtifactBookUI", canvas);
		book._prefab = Prefab<ArtifactBookItemUI>("ArtifactBookItem", "Book");
		var bossAd = Popup<BossAdUI>("BossAdUI", canvas);
		bossAd._rootObject = bossAd.gameObject;
		var fairyUI = Popup<FairyUI>("FairyUI", canvas);
		var adPopup = Popup<ADPopupUI>("ADPopupUI", canvas);
		// The ad popup's four concept images are children named "1" to "4", in that order.
		adPopup._conceptImageArray = Enumerable.Range(1, 4).Select(i => UI<Image>(i.ToString(), adPopup.transform)).ToArray();
		var ingameAd = Popup<IngameADUI>("IngameADUI", canvas);
		var afforestInfo = Popup<AfforestInfoUI>("AfforestInfoUI", canvas);
		var option = Popup<OptionUI>("OptionUI", canvas);
		var parts = Popup<PartsUI>("PartsUI", canvas);
		parts._camera = previewCamera;
		parts._viewCenterTransform = preview.transform;
		parts._prefab = Prefab<PartsItemUI>("PartsItem", "Parts");
		// Nest must follow Prefab, because it moves children that Wire created inside Prefab.
		Nest(parts._prefab, "PartsMountButton", "PartsMountValueText", "PartsMountCostText");
		foreach (string type in new[] { "weapon", "head", "hand", "amulet" })
		{
			// For each part type, e.g. "weapon", this makes WeaponScrollView with a Content child
			// and sets PartsUI's _weaponScrollView and _weaponContent by reflection.
			var view = UI<RectTransform>(Cap(type) + "ScrollView", parts.transform).gameObject;
			Field(parts, "_" + type + "ScrollView").SetValue(parts, view);
			Field(parts, "_" + type + "Content").SetValue(parts, UI<RectTransform>("Content", view.transform).gameObject);
		}

		var fold = Popup<FoldUI>("FoldUI", canvas);
		((RectTransform)fold.transform).sizeDelta = new Vector2(640, 400);
		// One FoldUI object carries the hero, unit, artifact and shop lists; each list's scroll
		// view is a child of it, and that view's Content child becomes the list's _content.
		var hero = fold.gameObject.AddComponent<HeroUI>();
		var unit = fold.gameObject.AddComponent<UnitUI>();
		var artifact = fold.gameObject.AddComponent<ArtifactUI>();
		var shop = fold.gameObject.AddComponent<ShopUI>();
		hero._content = ScrollView(fold, "_heroScrollView", "HeroScrollView");
		unit._content = ScrollView(fold, "_unitScrollView", "UnitScrollView");
		artifact._content = ScrollView(fold, "_artifactScrollView", "ArtifactScrollView");
		shop._content = ScrollView(fold, "_shopScrollView", "ShopScrollView");
		// Hero item labels are nested under their buttons, using names such as HeroUpgradeButton
		// that come from Wire's prefix rule.
		hero._prefab = Prefab<HeroItemUI>("HeroItem", "Hero");
		Nest(hero._prefab, "HeroUpgradeButton", "HeroUpgradeCostText", "HeroUpgradeValueText");
		Nest(hero._prefab, "HeroUnlockButton", "HeroUnlockCostText");
		Nest(hero._prefab, "HeroNeedImage", "HeroNeedValueText");
		Nest(hero._prefab, "HeroEasyButton", "HeroEasyLevelText", "HeroEasyCostText");
		hero._rebornUI = reborn;
		unit._prefab = Prefab<UnitItemUI>("UnitItem", "Unit");
		unit._infoUI = unitInfo;
		unit._rebornUI = unitReborn;
		Nest(unit._prefab, "UnitSummonButton", "UnitSummonLabel", "UnitSummonCostLable");
		Nest(unit._prefab, "UnitUpgradeButton", "UnitUpgradeLabel", "UnitUpgradeCostLabel", "UnitUpgradeNextLabel");
		Nest(unit._prefab, "UnitEasyButton", "UnitEasyLevelText", "UnitEasyCostText");
		// ArtifactUI gets the sell popup as a GameObject and two item prefabs that share the
		// "Artifact" prefix.
		artifact._sellPopupUI = sell.gameObject;
		artifact._buyPrefab = Prefab<AritifactBuyItemUI>("ArtifactBuyItem", "Artifact");
		artifact._itemPrefab = Prefab<ArtifactItemUI>("ArtifactItem", "Artifact");
		artifact._book = book;
		shop._prefab = Prefab<ShopItemUI>("ShopItem", "Shop");

		Transform menu = UI<RectTransform>("BottomMenu", canvas);
		var foldButton = UI<Button>("FoldButton", menu);
		UI<Text>("FoldText", foldButton.transform);
		// The fold button's BottomFoldUI gets the fold popup and the bottom menu's RectTransform.
		var bottom = foldButton.gameObject.AddComponent<BottomFoldUI>();
		bottom._foldUI = fold;
		bottom._rectTransform = (RectTransform)menu;

		play._foldUI = fold; play._partsUI = parts; play._resourceUI = resource; play._ingameUI = ingame;
		play._fairyUI = fairyUI; play._ingameADUI = ingameAd;
		// Each listed UI is wired with a prefix made from its class name with every "UI" removed,
		// e.g. RebornUI gives Reborn and ADPopupUI gives ADPopup; IngameUI and ResourceUI use no
		// prefix, so their children are named after the field alone.
		foreach (var c in new Component[] { ingame, resource, combo, notice, damage, reborn, unitInfo, unitReborn, sell, book, bossAd, fairyUI, adPopup, afforestInfo, option, parts })
			Wire(c, c is IngameUI || c is ResourceUI ? "" : c.GetType().Name.Replace("UI", ""));
		// This moves a child that the Wire loop above creates when the field is empty, so it must
		// stay after that loop.
		ingame._eventRewardButton.transform.SetParent(ingame._eventRewardUI.transform, false);   // the button is on the reward UI
		var afforest = UnityEngine.Object.FindObjectOfType<IngameAfforestUI>();
		Wire(afforest, "Afforest");
		afforest._textAfforestAdCount.transform.SetParent(afforest._buttonAfforestAdButton.transform, false);   // the time-ad counts hide with their buttons
		afforestInfo._timeAdCountText.transform.SetParent(afforestInfo._timeAdButton.transform, false);
		Wire(UnityEngine.Object.FindObjectOfType<IngameFeverUI>(), "Fever");
		// Each icon uses its own name as prefix, so its fields become children such as SkillIcon_1
		// followed by the field name.
		foreach (SkillIconItemUI icon in skillBar.GetComponentsInChildren<SkillIconItemUI>()) Wire(icon, icon.name);

		// The Inspector's button wiring.
		OnClick(UI<Button>("HeroTabButton", menu), fold.ViewHero);
		OnClick(UI<Button>("UnitTabButton", menu), fold.ViewUnit);
		OnClick(UI<Button>("ArtifactTabButton", menu), fold.ViewArtifact);
		OnClick(UI<Button>("ShopTabButton", menu), fold.ViewShop);
		OnClick(parts._weaponButton, parts.ViewWeaponPartsList);
		OnClick(parts._headButton, parts.ViewHeadPartsList);
		OnClick(parts._handButton, parts.ViewHandsPartsList);
		OnClick(parts._amuletButton, parts.ViewAmuletPartsList);
		// Opens wires one button to show the popup and another button, created here as the popup's
		// child, to hide it.
		Opens(UI<Button>("PartsButton", menu), parts.gameObject, UI<Button>("PartsCloseButton", parts.transform));
		Opens(UI<Button>("OptionButton", menu), option.gameObject, UI<Button>("OptionCloseButton", option.transform));
		Opens(UI<Button>("AfforestInfoButton", canvas.Find("IngameAfforestUI")), afforestInfo.gameObject, UI<Button>("AfforestInfoCloseButton", afforestInfo.transform));
		Opens(ingame._rematchButton, bossAd.gameObject, UI<Button>("BossAdCloseButton", bossAd.transform));
		Opens(null, sell.gameObject, UI<Button>("ArtifactSellCloseButton", sell.transform));
		Opens(null, book.gameObject, UI<Button>("ArtifactBookCloseButton", book.transform));
		Opens(null, fairyUI.gameObject, UI<Button>("FairyCloseButton", fairyUI.transform));
		var adButton = ingameAd.gameObject.AddComponent<Button>();
		// Listeners run in the order added: show the ad popup, call its Activate, then hide the
		// in-game ad.
		adButton.onClick.AddPersistentListener(() => adPopup.gameObject.SetActive(true));
		adButton.onClick.AddPersistentListener(adPopup.Activate);
		adButton.onClick.AddPersistentListener(() => ingameAd.gameObject.SetActive(false));
	}

	/// <summary>
	/// Upper-cases only the first character, e.g. "weapon" to "Weapon"; the string must not be
	/// empty.
	/// </summary>
	static string Cap(string s) { return char.ToUpperInvariant(s[0]) + s.Substring(1); }

	static Transform Canvas(Transform parent)
	{
		var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
		canvas.layer = 5;
		return canvas.transform;
	}

	/// <summary>A UI object (RectTransform, layer UI) with the component T, under parent.</summary>
	static T UI<T>(string name, Transform parent) where T : Component
	{
		var g = new GameObject(name, typeof(RectTransform));
		g.layer = 5;
		if (parent != null) g.transform.SetParent(parent, false);
		// The constructor has already added a RectTransform, so for that type the existing one is
		// returned instead of adding a second.
		return typeof(T) == typeof(RectTransform) ? g.GetComponent<T>() : g.AddComponent<T>();
	}

	static T Popup<T>(string name, Transform parent) where T : Component
	{
		T popup = UI<T>(name, parent);
		popup.gameObject.SetActive(false);
		return popup;
	}

	static Animator Animated(string name, Transform parent, string state)
	{
		var animator = UI<Animator>(name, parent);
		// The same pattern as Art.Effect: a named state that leads to "end", here given 0.5.
		animator.AddState(state, 0.5f, "end");
		animator.AddState("end", 0f, null);
		return animator;
	}

	static GameObject DamagePrefab(string name)
	{
		Engine.BeginDefer();
		var text = UI<Text>(name, null);
		var animator = text.gameObject.AddComponent<Animator>();
		animator.AddState("damage_value", 0.5f, "end");
		text.gameObject.AddComponent<DamageUI>();
		Engine.EndDefer();
		return Engine.Asset(text.gameObject);
	}

	/// <summary>A UI item prefab carrying T, its references filled with children named prefix + field.</summary>
	static GameObject Prefab<T>(string name, string prefix) where T : Component
	{
		Engine.BeginDefer();
		// The item is a root object, and Wire names its children prefix plus field, e.g.
		// HeroUpgradeButton for a field _upgradeButton with prefix Hero.
		T item = UI<T>(name, null);
		Wire(item, prefix);
		Engine.EndDefer();
		return Engine.Asset(item.gameObject);
	}

	static GameObject ScrollView(FoldUI fold, string field, string name)
	{
		var view = UI<RectTransform>(name, fold.transform).gameObject;
		// The scroll view is stored in FoldUI's named field by reflection, and its Content child
		// is returned to become the list's _content.
		Field(fold, field).SetValue(fold, view);
		return UI<RectTransform>("Content", view.transform).gameObject;
	}

	static FieldInfo Field(object o, string name)
	{
		// Covers public and private instance fields and gives null when no such field exists.
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	/// <summary>Fills every empty serialized Text/Image/Button/InputField/GameObject/Sprite reference with a blank child.</summary>
	static void Wire(Component c, string prefix)
	{
		// Walks from the component's own class up to, but not including, MonoBehaviour;
		// DeclaredOnly limits each class to one visit of its own fields.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only fields Unity would serialize are filled: public ones or those marked
				// SerializeField.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				object value = f.GetValue(c);
				// References already set and all array fields are left alone, so assignments made
				// before Wire take precedence.
				if (value is UnityEngine.Object && (UnityEngine.Object)value != null || value is Array) continue;
				string name = f.Name.TrimStart('_');
				name = Cap(name);
				// A name that already starts with the prefix is kept: _heroNeedImage with prefix
				// Hero stays HeroNeedImage, and _needImage also becomes HeroNeedImage; an empty
				// prefix always matches.
				if (!name.StartsWith(prefix)) name = prefix + name;
				// Sprite fields get blank sprites, GameObject fields get a RectTransform child,
				// and the four UI component types get a child carrying that component; fields of
				// any other type stay empty.
				if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite { name = name });
				else if (f.FieldType == typeof(GameObject)) f.SetValue(c, UI<RectTransform>(name, c.transform).gameObject);
				else if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(Button) || f.FieldType == typeof(InputField))
					f.SetValue(c, UIOf(f.FieldType, name, c.transform));
			}
	}
	static Component UIOf(Type type, string name, Transform parent)
	{
		var g = new GameObject(name, typeof(RectTransform));
		g.layer = 5;
		g.transform.SetParent(parent, false);
		return g.AddComponent(type);
	}

	/// <summary>Puts an item prefab's labels under the button they belong to, so they hide with it (the code sets them, never hides them).</summary>
	static void Nest(GameObject prefab, string button, params string[] labels)
	{
		// Transform.Find looks up the named direct child, and each label keeps its local placement
		// under the button.
		foreach (string label in labels) prefab.transform.Find(label).SetParent(prefab.transform.Find(button), false);
	}

	static void OnClick(Button button, UnityAction call) { button.onClick.AddPersistentListener(call); }

	static void Opens(Button open, GameObject popup, Button close)
	{
		if (open != null) open.onClick.AddPersistentListener(() => popup.SetActive(true));
		close.onClick.AddPersistentListener(() => popup.SetActive(false));
	}
}
