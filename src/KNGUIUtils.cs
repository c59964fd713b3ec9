/*
 * Provides shared NGUI helpers for a Unity game: building anchors, sprites, textures, effects and
 * guide marks, mapping world positions to UI coordinates, and looking up icons, dates and colors.
 * OnEnable must run first, because it sets the static Instance that the icon, mark and price
 * helpers read, and the static virtual screen size (W, H, HalfW, HalfH) that TransformPosToUI
 * scales by. The sprite helpers build on each other: AddSprite creates a child through
 * CreateTransform, the mark and hand helpers call AddSprite, and SetIcon and SetPriceSprite finish
 * through SetSprite. Shop, mission and user lookups go to other singletons and return empty, null
 * or default values when those are missing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Because of ExecuteInEditMode, OnEnable also runs in the editor, so Instance and the screen sizes
/// are set while editing scenes as well.
/// </summary>
[ExecuteInEditMode]
public class KNGUIUtils : MonoBehaviour {

	/// <summary>
	/// Set in OnEnable; every helper that reads an atlas through Instance fails until then.
	/// </summary>
	public static KNGUIUtils Instance;
	
	public LabelStyle[] labelStyleArr;
	public ButtonStyle[] buttonSytleArr;

	public static string PrefabPath = "Prefabs/UI/Prefab/";
	public static string WidgetPath = "Prefabs/UI/Widget";
	public static string FXPath = "Prefabs/FX/FX_UI/";
	public static string UISoundPath = "Sounds/Effect/UI/";

	public string topOpenAnim;
	public string topCloseAnim;
	public string bottomOpenAnim;
	public string bottomCloseAnim;

	public enum partEnum{
		top = 0,
		middle = 1,
		bottom = 2
	}

	public enum RenderType{ 
		front,
		back
	}

	public UIAtlas globalAtlas;
	public UIAtlas[] iconAtlass;
	public UIAtlas bonusTimeAtlas;

	public Texture2D logo;

	/// <summary>
	/// The explicit values leave gaps (10, 15–17, 33–34, 42–43). Unity serializes enum fields by
	/// number, so inserting or reordering members before these values would change what stored
	/// values mean.
	/// </summary>
	public enum UIPrefabType{
		blueFontLabel,
		blueProgressBar,
		bonusTimeLabel,
		checkpointBar,
		economyButton,
		economyTabGroup,
		expProgressBar,
		greenButtonSN,
		greenButtonSW,
		itemDurationBar,
		normalLabel = 11,
		pauseButton,
		redButtonM,
		redButtonSN,
		returnButton = 18,
		scoreFontLabel,
		startButton,
		yellowButtonB,
		yellowButtonSN,
		yellowButtonSW,
		bg,
		selectedButton,
		nothing,
		selectedButtonW,
		priceLabelBg,
		toggle,
		rewardTabGroup,
		input,
		yellowButtonBW,
		parentCButton = 35,
		settingsButton,
		arrowButton,
		indicator,
		redButtonSM,
		shield,
		greenButtonB,
		buyButton2 = 44,
		priceLabelBg2,
		rankButton,
		rewardButton,
		redButtonB,
		loadingProgressBar,
		yellowButtonM,
		redButtonSWW,
		blueButtonT,
		giftButton,
		yellowButtonSNN,
		eventButton,
		yellowBar,
		purpleBar,
		MapTabGroup,
		priceLabelBg1,
		blueButton,
		AddLabel,
		MinusLabel,
		sprite,
		texture,
		orangeButton,
		greenProgressBar,
		scrollView,
		NewActivityButton,
		ExchangeAwardButton,
		PreferentialPackageButton,
		FortuneWheelButton,
		NoticeButton,
		normalButton,
		difficultLabel,
		freePackButtonIOS,
		moreGameButton,
		closeButtonS,
		redButtonSSN,
		yellowButtonSSN
	}
	
	/// <summary>
	/// Maps a world position to a local UI offset from the anchor named by side, measured in the
	/// virtual W x H space. The viewport point has the anchor's viewport position subtracted and is
	/// then scaled. For example, with side Center, W = 640 and a viewport x of 0.75, result.x =
	/// (0.75 - 0.5) * 640 = 160. Each case also sets the visible range relative to that anchor, for
	/// use in the clamp below.
	/// </summary>
	public static Vector3 TransformPosToUI(Vector3 pos, UIAnchor.Side side, bool inView){
		Vector3 v = Camera.main.WorldToViewportPoint(pos);
		float sideOffsetX = 0;
		float sideOffsetY = 0;
		float viewMinX = 0;
		float viewMaxX = 0;
		float viewMinY = 0;
		float viewMaxY = 0;
		switch(side){
		case UIAnchor.Side.Bottom:
			sideOffsetX = 0.5f;sideOffsetY = 0;
			viewMinX = -HalfW;viewMaxX = HalfW;viewMinY = 0;viewMaxY = H;
			break;
		case UIAnchor.Side.BottomLeft:
			sideOffsetX = 0;sideOffsetY = 0;
			viewMinX = 0;viewMaxX = W;viewMinY = 0;viewMaxY = H;
			break;
		case UIAnchor.Side.BottomRight:
			sideOffsetX = 1;sideOffsetY = 0;
			viewMinX = -W;viewMaxX = 0;viewMinY = 0;viewMaxY = H;
			break;
		case UIAnchor.Side.Center:
			sideOffsetX = 0.5f;sideOffsetY = 0.5f;
			viewMinX = -HalfW;viewMaxX = HalfW;viewMinY = -HalfH;viewMaxY = HalfH;
			break;
		case UIAnchor.Side.Left:
			sideOffsetX = 0;sideOffsetY = 0.5f;
			viewMinX = 0;viewMaxX = W;viewMinY = -HalfH;viewMaxY = HalfH;
			break;
		case UIAnchor.Side.Right:
			sideOffsetX = 1;sideOffsetY = 0.5f;
			viewMinX = -W;viewMaxX = 0;viewMinY = -HalfH;viewMaxY = HalfH;
			break;
		case UIAnchor.Side.Top:
			sideOffsetX = 0.5f;sideOffsetY = 1;
			viewMinX = -HalfW;viewMaxX = HalfW;viewMinY = -H;viewMaxY = 0;
			break;
		case UIAnchor.Side.TopLeft:
			sideOffsetX = 0;sideOffsetY = 1;
			viewMinX = 0;viewMaxX = W;viewMinY = -H;viewMaxY = 0;
			break;
		case UIAnchor.Side.TopRight:
			sideOffsetX = 1;sideOffsetY = 1;
			viewMinX = -W;viewMaxX = 0;viewMinY = -H;viewMaxY = 0;
			break;
		}
		
		Vector3 result = Vector3.zero;
		result.x = (v.x - sideOffsetX) * W;
		result.y = (v.y - sideOffsetY) * H;
		
		// With inView, each axis is clamped separately to the range for the side, so points off
		// screen are held at the nearest screen edge. z stays 0.
		if(inView){
			if(result.x < viewMinX)
				result.x = viewMinX;
			else if(result.x > viewMaxX)
				result.x = viewMaxX;
			
			if(result.y < viewMinY){
				result.y = viewMinY;
			}
			else if(result.y > viewMaxY){
				result.y = viewMaxY;
			}
		}
		
		return result;
	}

	public static void SetGOCollider(GameObject go, bool flag){
		Collider[] arr = go.GetComponentsInChildren<Collider>();
		for (int k = 0; k < arr.Length; k++) {
			arr[k].enabled = flag;
		}
	}

	/// <summary>
	/// Returns without changing anything when icon is empty or only whitespace. With adjust, the
	/// sprite keeps its current longer side and takes the aspect ratio of the atlas sprite. Without
	/// adjust, it takes the atlas sprite's pixel size.
	/// </summary>
	public static void SetSprite(ref UISprite sprite, string icon, bool adjust, UIAtlas atlas){
		if(icon.Trim().Equals(string.Empty)){
			return;
		}

		sprite.atlas = atlas;
		sprite.spriteName = icon;
		
		if(adjust){
			int w = sprite.width;
			int h = sprite.height;
			// Example: a 100x60 sprite has longSide 100. An atlas sprite of 50x25 gives ratio 2
			// and a result of 100x50. An atlas sprite of 20x40 gives ratio 100/40 = 2.5 and a
			// result of 50x100.
			int longSide = w;
			if(h > w)
				longSide = h;

			UISpriteData def = sprite.GetAtlasSprite();
			if(def != null){
				int origW = def.width;
				int origH = def.height;

				float ratio = 0f;
				if(origW > origH)
					ratio = (float)longSide/origW;
				else
					ratio = (float)longSide/origH;
			
				sprite.width = (int)(ratio * origW);
				sprite.height = (int)(ratio * origH);
			}
		}
		else{
			sprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Searches every atlas in Instance.iconAtlass for the icon name by assigning each atlas to the
	/// sprite in turn. If several atlases contain the name, the last one wins. Because the search
	/// changes the sprite, its previous atlas and name are saved and put back when no atlas
	/// matches.
	/// </summary>
	public static void SetIcon(ref UISprite sprite, string icon, bool adjust = true){
		if (KUtils.IsNullOrWhiteSpace(icon)) {
			return;
		}
	
		UIAtlas target = null;
		UIAtlas prevAtlas = sprite.atlas;
		string prevName = sprite.spriteName;
		foreach (UIAtlas atlas in Instance.iconAtlass) {
			sprite.atlas = atlas;
			sprite.spriteName = icon;
			if(sprite.GetAtlasSprite() != null ){
				target = atlas;
			}
		}

		if (target != null) {
			SetSprite(ref sprite, icon, adjust, target);
		} else {
			sprite.atlas = prevAtlas;
			sprite.spriteName = prevName;
		}
	}

	private void OnEnable() {

		Instance = this;

		// Picks the virtual height from the aspect ratio, then derives the width from it. For
		// example, a 640x1136 screen has a ratio of about 0.563, below 0.62, so H = 1136 and W =
		// 640. A 768x1024 screen has a ratio of 0.75, so H = 960 and W = 720.
		AspectRatio = (float)Screen.width / (float)Screen.height;
		if (AspectRatio < 0.62f) {
			H = 1136;
		} else {
			H = 960;
		}
		W = H * AspectRatio;
		HalfW = W * 0.5f;
		HalfH = H * 0.5f;

		// Writes the logo texture as a PNG to persistent storage only once, when no file exists at
		// that path yet.
		if (!File.Exists(Application.persistentDataPath + "/Screenshot.png")) {
			byte[] bytes = logo.EncodeToPNG ();
			File.WriteAllBytes(Application.persistentDataPath + "/Screenshot.png", bytes);
		}
	}

	public static float AspectRatio;
	public static float W;
	public static float H;
	public static float HalfW;
	public static float HalfH;

	public static void SetGORenderQ(GameObject go, int RQ){
		// Sets one render queue value on the material of every renderer under go, including go
		// itself.
		Renderer[] ss = go.GetComponentsInChildren<Renderer>();
		if(ss.Length > 0) {
			foreach(Renderer r in ss) {
				Material temp = r.material;
				temp.renderQueue = RQ;
				r.material = temp;
			}
		}
	}

	/// <summary>
	/// Both RefreshRQ helpers only add and configure a modifier component on go. The render queue
	/// work is left to that component.
	/// </summary>
	public static void RefreshRQByGO(GameObject target, RenderQueueModifierForGO.RenderType type, GameObject go){
		RenderQueueModifierForGO rq = go.AddComponent<RenderQueueModifierForGO> ();
		rq.target = target;
		rq.type = type;
	}

	public static void RefreshRQByWidget(UIWidget target, RenderQueueModifier.RenderType type, GameObject go){
		RenderQueueModifier rq = go.AddComponent<RenderQueueModifier> ();
		rq.m_target = target;
		rq.m_type = type;
	}

	/// <summary>
	/// Reuses an existing child with the side's name, because CreateTransform is called with check
	/// = true. It then adds a UIAnchor set to that side.
	/// </summary>
	public static Transform CreateAnchor(Transform parent, UIAnchor.Side side){
		GameObject anchor = null;
		switch(side){
		case UIAnchor.Side.TopLeft:
			anchor = CreateTransform(parent, "AnchorTL", true).gameObject;
			break;
		case UIAnchor.Side.Top:
			anchor = CreateTransform(parent, "AnchorT", true).gameObject;
			break;
		case UIAnchor.Side.TopRight:
			anchor = CreateTransform(parent, "AnchorTR", true).gameObject;
			break;
		case UIAnchor.Side.Left:
			anchor = CreateTransform(parent, "AnchorL", true).gameObject;
			break;
		case UIAnchor.Side.Right:
			anchor = CreateTransform(parent, "AnchorR", true).gameObject;
			break;
		case UIAnchor.Side.BottomLeft:
			anchor = CreateTransform(parent, "AnchorBL", true).gameObject;
			break;
		case UIAnchor.Side.Bottom:
			anchor = CreateTransform(parent, "AnchorB", true).gameObject;
			break;
		case UIAnchor.Side.BottomRight:
			anchor = CreateTransform(parent, "AnchorBR", true).gameObject;
			break;
		case UIAnchor.Side.Center:
			anchor = CreateTransform(parent, "AnchorC", true).gameObject;
			break;
		}
		
		anchor.AddComponent<UIAnchor>().side = side;
		return anchor.transform;
	}

	/// <summary>
	/// Children are first collected into a list, because destroying them while enumerating the
	/// transform would change the collection being iterated. DestroyImmediate is used so this also
	/// works in edit mode.
	/// </summary>
	public static void DestroyChildren(Transform t){
		List<GameObject> children = new List<GameObject>();
		foreach(Transform child in t){
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => { DestroyImmediate(child); });
	}
	
	/// <summary>
	/// With check, an existing child that has the same name is returned unchanged, and the offsets
	/// are not applied to it. A new object gets unit scale and the parent's layer, so it is drawn
	/// by the same camera as its parent.
	/// </summary>
	public static Transform CreateTransform(Transform parent, string name, bool check, float offsetX = 0f, float offsetY = 0f, float offsetZ = 0f){

		if (check) {
			Transform tmp = parent.Find (name);
			if (tmp != null) {
				return tmp;
			}
		}

		Transform t = new GameObject (name).transform;
		t.parent = parent;
		Vector3 pos = new Vector3(offsetX, offsetY, offsetZ);
		t.localPosition = pos;
		t.localScale = Vector3.one;
		t.gameObject.layer = parent.gameObject.layer;
		return t;
	}

	public void JumpToMain(string widget){
		// Starts the coroutine by name, so the method name JumpScene must stay in step with this
		// string.
		StartCoroutine ("JumpScene", widget);
	}

	/// <summary>
	/// Waits for mainScene to finish loading before touching the controller. Any target other than
	/// KMainWidget gets KMainWidget added to the widget queue. The detail widgets have their static
	/// current pet or player set from the user's selection before CreateWidget is called.
	/// </summary>
	IEnumerator JumpScene(string widget){
		KMainUIController.showIndex = false;
		yield return KLaunch.LoadLevelAsync ("mainScene");

		if (!widget.Equals ("KMainWidget")) {
			KNGUIController.Instance.widgetQueue.Add ("KMainWidget");
		}
		if (widget.Equals ("KPetDetailWidget")) {
			KPetDetailWidget.currPet = KShop.Instance.GetPet (KUser.selectPet);
		} else if (widget.Equals ("KCharacterDetailWidget")) {
			KCharacterDetailWidget.currPlayer = KShop.Instance.GetPlayer (KUser.selectPlayer);
		}
		KNGUIController.Instance.CreateWidget (widget, false, true);
	}

	/// <summary>
	/// Instantiates go and sets its local transform, after parenting when a parent is given. Only
	/// with a parent are the objects that carry renderers moved to the parent's layer. Other
	/// objects keep their layer.
	/// </summary>
	public static Transform CreateModel(GameObject go, Vector3 pos, Vector3 rot, Vector3 sca, Transform parent){
		Transform t = (Instantiate(go) as GameObject).transform;
		if (parent != null) {
			t.parent = parent;
		}
		t.localPosition = pos;
		t.localRotation = Quaternion.Euler(rot);
		t.localScale = sca;
		
		Renderer[] rs = t.GetComponentsInChildren<Renderer>();
		if(parent != null && rs != null && rs.Length > 0){
			foreach(Renderer r in rs){
				r.gameObject.layer = parent.gameObject.layer;
			}
		}
		return t;
	}

	/// <summary>
	/// Does the same as CreateModel, but for an existing transform instead of a new instance.
	/// </summary>
	public static Transform ChangeTransform(Transform t, Vector3 pos, Vector3 rot, Vector3 sca, Transform parent){
		if(parent != null){
			t.parent = parent;
		}
		t.localPosition = pos;
		t.localRotation = Quaternion.Euler(rot);
		t.localScale = sca;
		
		Renderer[] rs = t.GetComponentsInChildren<Renderer>();
		if(parent != null && rs != null && rs.Length > 0){
			foreach(Renderer r in rs){
				r.gameObject.layer = parent.gameObject.layer;
			}
		}
		return t;
	}

	/// <summary>
	/// Loads the prefab from FXPath plus name and instantiates it under t. When a widget is given,
	/// a modifier is added that draws the effect in front of that widget. With leaveParent, the
	/// effect is detached after it is placed, so it keeps its world position but stops following t.
	/// </summary>
	public static Transform ShowFX(Transform t, string name, UIWidget widget = null, bool leaveParent = false){
		GameObject go = Resources.Load (FXPath + name) as GameObject;
		go = TransformUtils.Instantiate (go, t);
		if(widget != null){
			RefreshRQByWidget (widget, RenderQueueModifier.RenderType.FRONT, go);
		}
		if (leaveParent) {
			go.transform.parent = null;
		}
		return go.transform;
	}

	/// <summary>
	/// Linear search by player id. Returns an empty string when no player matches.
	/// </summary>
	public static string GetIconByPlayerId(int id){
		KShopPlayer[] players = KShop.Instance.GetPlayers ();
		for (int i = 0; i < players.Length; i++) {
			if(players[i].id == id){
				return players[i].iconName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Creates a child named anchor at the offset and adds a sprite on it at the next free depth
	/// under go. Returns null for a null go or atlas, an empty name, or a name the atlas lacks. A
	/// width of 0 means the atlas sprite's own size is used and height is ignored. Atlas sprites
	/// that have a border are made sliced so they can stretch.
	/// </summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, float offsetX = 0f, float offsetY = 0f, int width = 0, int height = 0){
		if(go == null || atlas == null || spriteName.Equals(string.Empty)){
			return null;
		}

		var anchor = CreateTransform (go.transform, "anchor", false, offsetX, offsetY).gameObject;
		UISpriteData sprite = atlas.GetSprite(spriteName);
		if(sprite == null){
			return null;
		}

		int depth = NGUITools.CalculateNextDepth (go);
		UISprite s = anchor.AddComponent<UISprite> ();
		s.depth = depth;
		if (width == 0) {
			s.width = sprite.width;
			s.height = sprite.height;
		} else {
			s.width = width;
			s.height = height;
		}
		if (sprite.hasBorder) {
			s.type = UIBasicSprite.Type.Sliced;
		} else {
			s.type = UIBasicSprite.Type.Simple;
		}
		s.atlas = atlas;
		s.spriteName = spriteName;
		return s;
	}

	public static GameObject AddNewMark(GameObject go, float offsetX = 0f, float offsetY = 0f, float rotationZ = 0f, int width = 0, int height = 0){
		var s = KNGUIUtils.AddSprite (go, Instance.globalAtlas, "207", offsetX, offsetY, width, height);	
		// Replaces only the z rotation and keeps the current x and y angles.
		if(rotationZ != 0f){
			var r = s.transform.localRotation;
			r = Quaternion.Euler(r.eulerAngles.x, r.eulerAngles.y, rotationZ);
			s.transform.localRotation = r;
		}
		// The loop animation and the name "mark" are applied to the sprite's own child object, not
		// to go.
		KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", s.transform);
		s.name = "mark";
		return s.gameObject;
	}

	public static GameObject AddExclamationMark(GameObject go, float offsetX = 0f, float offsetY = 0f, int width = 0, int height = 0){
		var s = KNGUIUtils.AddSprite (go, KNGUIUtils.Instance.globalAtlas, "84", offsetX, offsetY, width, height);
		
		// Tilts the mark 30 degrees about z before its rock animation starts.
		var r = new Vector3(0,0,30);
		s.transform.localEulerAngles = r;
		KAnimationEffectConfig.Instance.StartAnimationByName("rockLoop", s.transform);
		s.name = "mark";
		return s.gameObject;
	}

	public static GameObject AddHand(GameObject go, float offsetX = 30f, float offsetY = -35f, int width = 90, int height = 113, float rotation = 0f){
		// The first sprite is offset by (-30, +35), so with the default offsets it sits at go's
		// origin and the second sprite sits at (30, -35).
		var b = KNGUIUtils.AddSprite (go, KNGUIUtils.Instance.globalAtlas, "222", offsetX - 30, offsetY + 35);
		
		var s = KNGUIUtils.AddSprite (go, KNGUIUtils.Instance.globalAtlas, "86", offsetX, offsetY);
		// The second sprite is moved one depth above the first and parented under it, so it draws
		// on top and scales along with the first sprite's loop animation.
		s.pivot = UIWidget.Pivot.TopLeft;
		s.depth += 1;
		s.transform.parent = b.transform;
		if (rotation != 0f) {
			s.transform.Rotate(new Vector3(0, 0, rotation));
		}
		KAnimationEffectConfig.Instance.StartAnimationByName("scaleUpLoop", b.transform);
		b.name = "hand";
		return b.gameObject;
	}
	
	public static void AddForceGuide(GameObject go, GameObject button, float markOffsetX, float markOffsetY, Action<GameObject> action){
		// Only when the guide widget is created are the exclamation mark and hand added to go and
		// the widget opened on button. action is added to the widget's click handlers and does not
		// replace earlier ones.
		KUIGuideWidget uigw = KNGUIController.Instance.CreateWidget ("KUIGuideWidget", false, false) as KUIGuideWidget;
		if(uigw != null){
			KNGUIUtils.AddExclamationMark (go, markOffsetX, markOffsetY);
			KNGUIUtils.AddHand (go);
			uigw.Open(button);
			uigw.ClickAction += action;
		}
	}

	/// <summary>
	/// Returns true once at least day whole or partial days lie between checkDate and now. By
	/// default this counts from checkDate forward to now. With ago, it counts from now forward to
	/// checkDate. Example: checkDate 36 hours ago and day = 1 gives 1.5 &gt;= 1, so true.
	/// </summary>
	public static bool CheckDate(DateTime checkDate, int day, bool ago = false){
		DateTime now = DateTime.Now;
		double d = 0;
		if(ago){
			d = (checkDate - now).TotalDays;
		}else{
			d = (now - checkDate).TotalDays;
		}

		if (d >= day) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Works like CheckDate, but in seconds.
	/// </summary>
	public static bool CheckSecond(DateTime checkMinute, int second, bool ago = false){
		DateTime now = DateTime.Now;
		double min = 0;
		if(ago){
			min = (checkMinute - now).TotalSeconds;
		}else{
			min = (now - checkMinute).TotalSeconds;
		}
		
		if (min >= second) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// ts is read as whole seconds since 1970. Appending seven zeros multiplies by 10^7 and gives
	/// TimeSpan ticks of 100 ns, so "60" becomes 600000000 ticks, which is one minute. When ts
	/// converts to 0, a fixed local fallback date is returned.
	/// </summary>
	public static DateTime GetTimeByUTCTS(string ts){
		if(KUtils.ToInt(ts) != 0){
			var UTCstart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
			long cT = Int64.Parse(ts + "0000000");
			TimeSpan curTime = new TimeSpan(cT);
			return UTCstart.Add(curTime);
		}else{
			return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(2014, 7, 13, 23, 59, 59));
		}
	}

	/// <summary>
	/// Ids -1, -2 and -3 map to fixed pack icons. Other ids use the shop product's icon. Nothing
	/// changes when the shop is missing or the product is not found.
	/// </summary>
	public static void SetIconByProductID(ref UISprite sprite, int id, bool adjust = true){
		if(KShop.Instance != null){
			if(id == -1){
				SetIcon(ref sprite, "coinPack2", adjust);
			}else if(id == -2){
				SetIcon(ref sprite, "gemPack2", adjust);
			}else if(id == -3){
				SetIcon(ref sprite, "lifePack2", adjust);
			}else{
				KShopProduct product = KShop.Instance.GetProductByID(id);
				if(product != null){
					SetIcon(ref sprite, product.iconName, adjust);
				}
			}
		}
	}

	/// <summary>
	/// Returns {icon name, display name}. The display name defaults to empty. The icon name stays
	/// null when the shop or the product is missing.
	/// </summary>
	public static string[] GetINandDNByProductID(int id){
		string[] arr = new string[2];
		arr[1] = string.Empty;
		if(KShop.Instance != null){
			if(id == -1){
				arr[0] = "coinPack2";
			}else if(id == -2){
				arr[0] = "stonePack2";
			}else if(id == -3){
				arr[0] = "65";
			}else{
				KShopProduct product = KShop.Instance.GetProductByID(id);
				if(product != null){
					arr[0] = product.iconName;
					if(KConfig.Instance != null){
						if(KConfig.Instance.version == KConfig.versionEnum.ios || 
						   KConfig.Instance.version == KConfig.versionEnum.ios91){
							arr[1] = product.itemDisplayName;
						}else{
							arr[1] = product.itemDisplayName;
						}
					}
				}
			}
		}
		return arr;
	}

	/// <summary>
	/// Rarities other than S, A, B and C leave the sprite name unchanged.
	/// </summary>
	public static void SetRarity(ref UISprite sprite, string rarity){
		switch (rarity) {
		case "S":
			sprite.spriteName = "121";
			break;
		case "A":
			sprite.spriteName = "120";
			break;
		case "B":
			sprite.spriteName = "119";
			break;
		case "C":
			sprite.spriteName = "118";
			break;
		}
	}

	public static int GetCurrHitLoss(){
		return GetHitLossByName (KUser.selectPlayer);
	}

	/// <summary>
	/// Returns 255 when the purchasing manager does not exist. Otherwise it truncates the item's
	/// hit loss ratio to an int.
	/// </summary>
	public static int GetHitLossByName(string name){
		if (KPurchasingItemManager.Instance == null) {
			return 255;
		}
		KCharacterPropertyItem charLevel = KPurchasingItemManager.Instance.GetPurchasingItemByName(name) as KCharacterPropertyItem;
		return (int)charLevel.init_hpHitLossRatio;
	}

	/// <summary>
	/// Loads from Textures/UI/texture/. When the texture is not found, the UITexture is left as it
	/// was. With adjust, the widget takes the texture's pixel size.
	/// </summary>
	public static void SetTexture(ref UITexture t, string name, bool adjust = true){
		Texture tex = Resources.Load ("Textures/UI/texture/" + name) as Texture;
		if(tex != null){
			t.mainTexture = tex;
			if(adjust){
				t.height = tex.height;
				t.width = tex.width;
			}
		}
	}

	/// <summary>
	/// Places a new child named sprite at the UI position of a world point, clamped on screen, and
	/// returns the UITexture added to it.
	/// </summary>
	public static UITexture CreateTextureFromPosition(UIAnchor.Side side, Transform parent, Vector3 position){
		Vector3 pos = TransformPosToUI (position, side, true);
		Transform trans = CreateTransform (parent, "sprite", false, pos.x, pos.y, pos.z);
		UITexture t = trans.gameObject.AddComponent<UITexture>();
		return t;
	}

	public static UISprite CreateSpriteFromPlayer(UIAnchor.Side side, Transform parent){
		// Aims 2 world units above the player before mapping to the UI.
		Vector3 pos = KPlayer.Instance.PlayerPosition;
		pos.y += 2f;
		Vector3 posA = TransformPosToUI (pos, side, true);
		Transform trans = CreateTransform (parent, "sprite", false, posA.x, posA.y, posA.z);
		UISprite s = trans.gameObject.AddComponent<UISprite>();
		return s;
	}

	public static GameObject CreateGameObjectFromPlayer(UIAnchor.Side side, Transform parent, string name, GameObject target){
		// Aims 5 units above and 1 unit to the side of the player. The clone's local position is
		// the clamped UI offset, so parent should be the matching anchor.
		Vector3 pos = KPlayer.Instance.PlayerPosition;
		pos.y += 5f;
		pos.x += 1f;
		Vector3 posA = TransformPosToUI (pos, side, true);
		GameObject go = Instantiate (target) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = new Vector3 (1, 1, 1);
		go.transform.name = name;
		go.transform.localPosition = posA;
		return go;
	}

	[Serializable]
	public class LabelStyle{
		public int styleIndex;
		public int fontSize;
		public FontStyle fontStyle;
		public Color color;
		public Vector2 spacing;
		public bool gradient;
		public Color gradientColor1;
		public Color gradientColor2;
		public UILabel.Effect effectType;
		public Color effectColor;
		public Vector2 effectDistance;
	}

	[Serializable]
	public class ButtonStyle{
		public int styleIndex;
		public int normalLabelStyle;
		public int pressedLabelStyle;
		public int disabledLabelStyle;
		public string normalSpriteName = string.Empty;
		public string pressedSpriteName= string.Empty;
		public string disabledSpriteName= string.Empty;
		public string pressedAnim;
		public string normalAnim;
		public int width;
		public int height;
		public UIBasicSprite.Type spriteType;
		public UIBasicSprite.FillDirection fillDir;
		public bool invertFill;
		public UIBasicSprite.Flip flip;
		public bool fillCenter = true;
		public float fillAmount = 1f;
		public bool pixelPerfect;
		public Vector3 labelPosition;
		/// <summary>
		/// The initializer runs whenever an instance is created, so styles created before Instance
		/// is set get a null atlas.
		/// </summary>
		public UIAtlas atlas = KNGUIUtils.Instance != null ? KNGUIUtils.Instance.globalAtlas : null;
	}

	[Serializable]
	public class PrefabClass{
		public UIWidget widget;
		public int depth;
	}

	/// <summary>
	/// Formats each channel as two uppercase hex digits, for example (255, 128, 0) gives "FF8000".
	/// Values above 255 produce more than two digits.
	/// </summary>
	public static string RGB2Hex(int r, int g, int b){
		return string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
	}
	
	public static string RGB2RichText(string text, int r, int g, int b){
		string color = RGB2Hex(r, g, b);
		// Wraps the text in NGUI color tags, for example "[FF8000]text[-]".
		return "[" + color + "]" + text + "[-]";
	}
	
	public static string RGB2RichText(string text, Color c){
		// Channels are truncated, not rounded: 0.5 * 255 = 127.5 becomes 127, which is 7F.
		return RGB2RichText (text, (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
	}

	/// <summary>
	/// Returns the widget's center as an offset from its pivot. For example, a 100x50 widget with a
	/// top-left pivot (pivotOffset 0,1) gives (50, -25).
	/// </summary>
	public static Vector2 GetUIWidgetCenter(UIWidget w){
		Vector2 v = new Vector2();
		v.x = (0.5f - w.pivotOffset.x) * w.width;
		v.y = (0.5f - w.pivotOffset.y) * w.height;
		return v;
	}

	/// <summary>
	/// Treats the first current achievement as the current mission. Returns null when there is no
	/// manager or no achievement.
	/// </summary>
	public static KMission GetCurrMission(){
		if (KMissionManager.Instance == null) {
			return null;
		}
		var missions = KMissionManager.Instance.GetCurrAchievements ();
		if (missions != null && missions.Length > 0) {
			return missions [0];
		}
		return null;
	}

	/// <summary>
	/// Returns null when there is no mission, or when the stored value is not a string.
	/// </summary>
	public static string GetAchData(string key){
		var mission = GetCurrMission ();
		if (mission == null) {
			return null;
		}
		return mission.GetUserData (key) as string;
	}

	public static string GetAchWidget2(){
		return GetAchData ("widget2");
	}

	/// <summary>
	/// Returns 0 when there is no current mission.
	/// </summary>
	public static int GetAchID(){
		KMission mission = GetCurrMission ();
		if (mission == null) {
			return 0;
		}
		return mission.id;
	}

	/// <summary>
	/// Only ids -4 to -7 have icons. Any other id returns an empty string.
	/// </summary>
	public static string GetMatIconById(int id){
		string s = string.Empty;
		switch(id){
		case -4: s = "EvolutionMatLv1"; break;
		case -5: s = "EvolutionMatLv2"; break;
		case -6: s = "EvolutionMatLv3"; break;
		case -7: s = "EvolutionMatLv4"; break;
		}
		return s;
	}

	public static string GetSkillIconByName(string name){
		if(name.Equals("Player_01")){ return "skateboard"; }
		else if(name.Equals("Player_02")){ return "magnet"; }
		else if(name.Equals("Player_03")){ return "187"; }
		else if(name.Equals("Player_04")){ return "releaseDog"; }
		else if(name.Equals("Player_07")){ return "addCoin"; }
		else if(name.Equals("Player_08")){ return "summonCar"; }
		else if(name.Equals("Player_09")){ return "basketBall"; }
		else if(name.Equals("Player_05")){ return "devilRocket"; }
		else if(name.Equals("Player_06")){ return "speedupAndSpring"; }
		else if(name.Equals("Player_10")){ return "DoubleJump"; }
		else if(name.Equals("Player_11")){ return "FreezeObstacle"; }
		else if(name.Equals("Player_12")){ return "Telesport"; }
		else if(name.Equals("Player_13")){ return "CrazyShoot"; }
		return string.Empty;
	}

	/// <summary>
	/// Returns the direction from from to to, measured counterclockwise from +x. A direction
	/// straight up or straight down is handled first. Straight down gives 3π/2, or 270 degrees,
	/// while other downward directions come from Atan2 as negative values, for example -45 degrees
	/// for (1, -1). The factor converts radians to degrees. For example, from (0,0) to (1,1) gives
	/// 45.
	/// </summary>
	public static float GetAngle(Vector2 from, Vector2 to, bool isDegree = true){
		Vector2 _from = to - from;

		float angle = 0f;
		if(_from.x == 0f){
			if(_from.y < 0f){
				angle = 3 * Mathf.PI / 2;
			}else{
				angle = Mathf.PI / 2;
			}
		}else{
			angle = Mathf.Atan2(_from.y, _from.x);
		}
		
		if(isDegree){
			angle *= 57.29578f;
		}
		return angle;
	}

	public static void SetPriceSprite(ref UISprite sprite, KShopProduct.MoneyType type){
		// Any money type not listed keeps the Coin sprite name. The sprite is then set from the
		// global atlas, with its size adjusted.
		string name = "58";
		switch(type){
		case KShopProduct.MoneyType.Coin:
			name = "58";
			break;
			
		case KShopProduct.MoneyType.Rmb:
			name = "6";
			break;
			
		case KShopProduct.MoneyType.Stone:
			name = "68";
			break;
		}

		SetSprite(ref sprite, name, true, Instance.globalAtlas);
	}
}
