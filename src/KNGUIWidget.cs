/*
 * Builds a screen's child controls from the serialized controls array, then stacks the screen
 * above earlier ones and plays its open or close animation. Open runs UpdateWidget, then shifts z
 * and every child UIPanel's depth by the controller's running currZ and currDepth, then adds this
 * widget's own increments so the next screen sits above it. Close subtracts those increments
 * again, so opens and closes must pair up or later screens drift. Animations are started by name.
 * Their completion arrives through the shared KAnimationEffect.OnAnimationCompleted event, which
 * this class subscribes to and filters by the stored name. CloseCompleted destroys the GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// With this attribute, OnEnable also runs in the editor, so the controls list is built into the
/// scene while editing.
/// </summary>
[ExecuteInEditMode]
public class KNGUIWidget : MonoBehaviour
{
	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	public float zIncrement; //主控件弹出时z轴增量

	public int depthIncrement; //主控件弹出时depth增量

	public bool returnFlag; //是否触发了返回
	public bool needPanel = true; //子控件有scrollView时，需要panel，其他控件用不到
	public bool statistical; //是否需要统计
	/// <summary>
	/// Starts true so only the first OnEnable rebuilds; later disable and enable cycles keep the
	/// built controls.
	/// </summary>
	private bool updateFlag = true;

	/// <summary>
	/// Container made by UpdateWidget under this transform; new controls are instantiated into it,
	/// and controls without a parent id are moved back under it.
	/// </summary>
	public Transform middle;
	/// <summary>
	/// One entry per child control, keyed by id; a repeated id makes UpdateControls stop at that
	/// entry.
	/// </summary>
	public Control[] controls;

	/// <summary>
	/// Names handed to PlayAnim; an empty or whitespace-only name means no animation, and the open
	/// or close completes at once.
	/// </summary>
	public string openAnim;
	public string closeAnim;
	public string switchAnim;

	/// <summary>
	/// Name of the animation actually started by the last Close or Open; the completion handlers
	/// compare against it and clear it after a match.
	/// </summary>
	private string closeA;
	private string openA;

	#region invoke...
	
	//继承之后重写的弹出方法
	public virtual void Open()
	{
		// Controls, and possibly a newly added UIPanel, are built first so that the depth loop
		// below also offsets them.
		UpdateWidget();

		//Z轴偏移
		Vector3 _v = transform.localPosition;
		// Example: with currZ at -10 and this widget at z 0, it moves to -10; zIncrement is added
		// to currZ afterwards for the next widget.
		_v.z += KNGUIController.Instance.currZ;
		transform.localPosition = _v;

		//设置父panel depth及子children的depth
		UIPanel[] _uiPanelArr = GetComponentsInChildren<UIPanel>(true);
		if(_uiPanelArr != null && _uiPanelArr.Length>0)
		{
			foreach(UIPanel _panel in _uiPanelArr)
			{
				_panel.depth += KNGUIController.Instance.currDepth;
			}
		}

		// Top and bottom bars take their animations from KNGUIUtils instead of their own fields;
		// the match is on the exact name Unity gives an instantiated clone.
		if(name.Equals("KTopWidget(Clone)"))
		{
			openA = KNGUIUtils.Instance.topOpenAnim;
		}
		else if(name.Equals("KBottomWidget(Clone)"))
		{
			openA = KNGUIUtils.Instance.bottomOpenAnim;
		}
		else
		{
			openA = openAnim;
		}

		//添加偏移量，供下一个widget作为参考
		KNGUIController.Instance.currZ += zIncrement;
		KNGUIController.Instance.currDepth += depthIncrement;

		//播放打开动画
		if(PlayAnim(gameObject.transform,openA))
		{
			// Top and bottom bars open silently; other screens play one of two sounds depending on
			// whether the main screen is open.
			if(!name.Equals("KTopWidget(Clone)") && !name.Equals("KBottomWidget(Clone)"))
			{
				if(KMainWidget.Instance!=null && KMainWidget.Instance.isOpenMain)
					KSoundManager.PlayAudio(KNGUIUtils.UISoundPath+"mainUISound");
				else
					KSoundManager.PlayAudio(KNGUIUtils.UISoundPath+"UIShake");
			}
			KAnimationEffect.OnAnimationCompleted += OpenAnimCompleted;
		}
		else
			OpenCompleted();
	}

	/// <summary>
	/// Receives every completion raised on the shared event; only a name equal to openA finishes
	/// the open, so animations with other names are ignored.
	/// </summary>
	public void OpenAnimCompleted(string animName)
	{
		if(animName.Equals(openA))
		{
			KAnimationEffect.OnAnimationCompleted -= OpenAnimCompleted;
			OpenCompleted();
			// Cleared after the match so a later event with the same name no longer counts for
			// this widget.
			openA = string.Empty;
		}
	}
	
	/// <summary>
	/// Hook for subclasses, called when the open animation ends, or straight from Open when no
	/// animation plays; empty here.
	/// </summary>
	public virtual void OpenCompleted()
	{

	}

	//继承之后重写的关闭方法
	public virtual void Close()
	{
		// Bars use the shared utility animations; a screen closed while the controller's
		// returnFlag is set uses switchAnim; anything else uses closeAnim.
		if(name.Equals("KTopWidget(Clone)"))
		{
			closeA = KNGUIUtils.Instance.topCloseAnim;
		}
		else if(name.Equals("KBottomWidget(Clone)"))
		{
			closeA = KNGUIUtils.Instance.bottomCloseAnim;
		}
		else if(KNGUIController.Instance.returnFlag)
		{
			closeA=switchAnim;
		}
		else
		{
			closeA = closeAnim;
		}

		// Undoes the totals added in Open so the next opened widget reuses this level; this
		// transform and its panel depths are left as they are.
		KNGUIController.Instance.currZ -= zIncrement;
		KNGUIController.Instance.currDepth -= depthIncrement;
				
		// Colliders are turned off so the screen takes no clicks while it animates out; without
		// the true argument, colliders on inactive children are left enabled.
		Collider[] _colliderArr = GetComponentsInChildren<Collider>();
		foreach(Collider _c in _colliderArr)
		{
			_c.enabled = false;
		}
		
		if(PlayAnim(gameObject.transform,closeA))
		{
			KAnimationEffect.OnAnimationCompleted += CloseAnimCompleted;
		}
		else
			CloseCompleted();
	}

	/// <summary>
	/// Same filtering as OpenAnimCompleted, but against closeA.
	/// </summary>
	public virtual void CloseAnimCompleted(string animName)
	{
		if(animName.Equals(closeA))
		{
			KAnimationEffect.OnAnimationCompleted -= CloseAnimCompleted;
			CloseCompleted();
			closeA = string.Empty;
		}
	}

	/// <summary>
	/// Removes both handlers, because a Close can start while the open handler is still subscribed.
	/// It then destroys the widget. An override that skips base leaves the GameObject alive and the
	/// handlers subscribed.
	/// </summary>
	public virtual void CloseCompleted()
	{
		KAnimationEffect.OnAnimationCompleted -= OpenAnimCompleted;
		KAnimationEffect.OnAnimationCompleted -= CloseAnimCompleted;
		if(gameObject!=null)
			Destroy(gameObject);
	}
	#endregion
	
	#region animation
	/// <summary>
	/// Returns false without starting anything when the name is empty or only spaces, which lets
	/// callers complete immediately; a null name throws on Trim.
	/// </summary>
	public static bool PlayAnim(Component c,string animName)
	{
		if(animName.Trim().Equals(string.Empty))
			return false;
		
		KAnimationEffectConfig.Instance.StartAnimationByName(animName,c);
		return true;
		
	}

	#endregion

	/// <summary>
	/// Button handler; the closing itself is left to KNGUIController.Return.
	/// </summary>
	public virtual void ClickReturn(GameObject button)
	{
		KNGUIController.Instance.Return();
	}

	#region control

	//实例化拼装控件
	public virtual void UpdateWidget()
	{
		//需要panel的组件，若没有先添加panel
		if(needPanel)
		{
			// Only components on this GameObject are checked, so a panel on a child does not
			// count.
			UIPanel[] _panelArr = gameObject.GetComponents<UIPanel>();
			if(_panelArr==null || _panelArr.Length==0)
				gameObject.AddComponent<UIPanel>();
		}

		// An empty list gets one default entry whose type is nothing, so UpdateControls skips it.
		if(controls==null || controls.Length == 0)
		{
			controls = new Control[1];
			controls[0] = new Control();
		}

		// Every control is placed relative to middle, so it has to exist before UpdateControls
		// runs.
		middle = KNGUIUtils.CreateTransform(transform, "middle", true, 0, 0, 0);
		UpdateControls();

		// After all controls are set, every active KNGUIPrefab below is refreshed again, including
		// ones nested inside controls.
		KNGUIPrefab[] _prefabArr = GetComponentsInChildren<KNGUIPrefab>();
		if(_prefabArr.Length>0)
		{
			foreach(KNGUIPrefab _p in _prefabArr)
			{
				_p.Refresh();
			}
		}
	}

	/// <summary>
	/// For each entry of a real type, InitControl creates or renames and places the GameObject.
	/// InitUIWidget then sizes it. After that, any label, scroll view, button or input found on the
	/// same GameObject is configured. A duplicate id returns from the whole pass, leaving later
	/// entries untouched.
	/// </summary>
	private void UpdateControls()
	{
		for(int i=0;i<controls.Length;i++)
		{
			Control _c = controls[i];
			if(_c.type != KNGUIUtils.UIPrefabType.nothing)
			{
				bool _b = InitControl(i);
				if(!_b)
					return;

				UIWidget _widget = InitUIWidget(i);
				KNGUILabel _label = _c.control.GetComponent<KNGUILabel>();
				if(_label!=null)
				{
					_label.styleIndex = _c.styleIndex;
					
					// Label height is raised to at least the style's font size plus the effect's
					// extra height: outline adds twice the y distance, shadow adds it once, and
					// the y value is truncated to int first. Example: font 24 with outline
					// distance y 2.5 gives 24 + 2*2 = 28, so a 20-high label becomes 28 while a
					// 30-high label stays 30.
					KNGUIUtils.LabelStyle _style = KNGUIUtils.Instance.labelStyleArr[_label.styleIndex];
					int _fontSize = _style.fontSize;
					if(_style.effectType == UILabel.Effect.Outline)
						_fontSize += (int)_style.effectDistance.y*2;
					else if(_style.effectType == UILabel.Effect.Shadow)
						_fontSize += (int)_style.effectDistance.y;
					
					if(_widget.height < _fontSize)
						_widget.height = _fontSize;
				}

				KNGUIScrollView _scrollView = _c.control.GetComponent<KNGUIScrollView>();
				if(_scrollView!=null)
				{
					// The grid is laid out along the scroll direction, and the clip region's size
					// (z width, w height) takes the control's width and height while its centre is
					// kept.
					_scrollView.scrollView.movement = _c.movement;
					if(_c.movement == UIScrollView.Movement.Horizontal)
						_scrollView.grid.arrangement = UIGrid.Arrangement.Horizontal;
					else
						_scrollView.grid.arrangement = UIGrid.Arrangement.Vertical;
					
					_scrollView.grid.cellHeight = _c.cellHeight;
					_scrollView.grid.cellWidth = _c.cellWidth;
					
					Vector4 _v = _scrollView.panel.baseClipRegion;
					_v.w = _c.height;
					_v.z = _c.width;
					_scrollView.panel.baseClipRegion = _v;
				}

				KNGUIButton _button = _c.control.GetComponent<KNGUIButton>();
				if(_button!=null)
				{
					// A button's text goes to its nested label rather than to a UILabel on the
					// button itself.
					_button.label.label.text = _c.text;
				}

				UILabel _uiLabel = _c.control.GetComponent<UILabel>();
				if(_uiLabel!=null)
				{
					_uiLabel.text = _c.text;
					_uiLabel.overflowMethod = _c.overflow;
					_uiLabel.maxLineCount = _c.maxLines;
					_uiLabel.supportEncoding = _c.BBCode;
				}
				
				UIInput _uiInput = _c.control.GetComponent<UIInput>();
				if(_uiInput!=null)
				{
					_uiInput.label.text = _c.text;
				}
			}
		}
	}

	/// <summary>
	/// Returns false only for a repeated id. The check compares this entry against every other
	/// entry, including ones of type nothing.
	/// </summary>
	private bool InitControl(int i)
	{
		Control _c = controls[i];

		//控件id不可以重复
		for(int i2=0;i2<controls.Length;i2++)
		{
			if(i!=i2)
			{
				if(_c.id.Equals(controls[i2].id))
				{
					Debug.LogError("control id:"+_c.id+"repeat");
					return false;
				}
			}
		}

		// The prefab is loaded by the enum value's name, so each UIPrefabType value needs a prefab
		// of that name under PrefabPath.
		string controName = _c.type.ToString();
		//实例化控件
		if(_c.control==null)
		{
			CreateControl(controName,i);
		}
		else if(!_c.control.name.Equals(_c.id))
		{
			_c.control.name = _c.id;
		}

		//父子关系处理
		Transform _trans = _c.control.transform;
		Transform _parent = _trans.parent;
		// With a parentId that differs from the current parent's name, the control moves under the
		// control with that id, or under middle if no control has it. Without a parentId, a
		// control sitting inside another control is moved back under middle; a parent outside the
		// controls list is kept.
		if(!KUtils.IsNullOrEmpty(_c.parentId))
		{
			if(!_c.parentId.Equals(_parent.name))
			{
				GameObject _parentObj = GetGOById(_c.parentId);
				if(_parentObj!=null)
				{
					if(_parent!=_parentObj.transform)
						_trans.parent = _parentObj.transform;
				}
				else if(_parent != middle)
				{
					_trans.parent = middle;
				}
			}
		}
		else if(_parent != middle)
		{
			//目标父对象变middle，原父对象是其他controls，需修正
			foreach(Control _c2 in controls)
			{
				if(_c2.control!=null && _trans.parent == _c2.control.transform)
				{
					_trans.parent = middle;
					break;
				}
			}
		}

		// Position, z rotation and active state are written on every rebuild, replacing whatever
		// the transform held before.
		_c.control.transform.localPosition = _c.position;
		_c.control.transform.localRotation = Quaternion.Euler(0,0,_c.zRotation);
		_c.control.SetActive(_c.activeFlag);

		return true;
	}

	/// <summary>
	/// Applies depth, size and pivot to the control's UIWidget, then sprite, texture or button
	/// settings, the KNGUIPrefab depth, and an optional box collider. It returns the widget, which
	/// is null when the GameObject has none.
	/// </summary>
	private UIWidget InitUIWidget(int i)
	{
		Control _c = controls[i];

		UIWidget _widget = _c.control.GetComponent<UIWidget>();
		if(_widget!=null)
		{
			_widget.depth = _c.depth;
			// Button types keep their own widget size; their width and height only feed the
			// collider.
			if(!_c.type.ToString().Contains("Button"))
			{
				_widget.width = _c.width;
				_widget.height = _c.height;
			}
			_widget.pivot = _c.pivot;
		}
		
		if(_c.type == KNGUIUtils.UIPrefabType.sprite)
		{
			UISprite _sprite = _c.control.GetComponent<UISprite>();
			if(_sprite==null)
			{
				_sprite = _c.control.AddComponent<UISprite>();
			}
			_sprite.atlas = _c.atlas;
			_sprite.spriteName = _c.spriteName;
			_sprite.flip = _c.flip;

			// Pixel-perfect resizes the sprite to its source size and writes that size back into
			// the entry, so the collider below and the stored data use the real size.
			if(_c.pixelPerfect)
			{
				_sprite.MakePixelPerfect();
				_c.width = _sprite.width;
				_c.height = _sprite.height;
			}

			_sprite.type = _c.spriteType;
			_sprite.fillCenter = _c.fillCenter;
			_sprite.fillDirection = _c.fillDir;
			_sprite.fillAmount = _c.fillAmount;
			_sprite.invert = _c.invertFill;
		}
		else if(_c.type == KNGUIUtils.UIPrefabType.texture)
		{
			UITexture _texture = _c.control.GetComponent<UITexture>();
			if(_texture == null)
			{
				_texture = _c.control.AddComponent<UITexture>();
			}
			KNGUIUtils.SetTexture(ref _texture, _c.spriteName,_c.pixelPerfect);
			_texture.flip = _c.flip;
		}
		else if(_c.type == KNGUIUtils.UIPrefabType.normalButton)
		{
			// Normal buttons take width and height from the indexed button style; these values
			// size the collider when colliderSameSize is set.
			KNGUIUtils.ButtonStyle _style = KNGUIUtils.Instance.buttonSytleArr[_c.styleIndex];
			_c.width = _style.width;
			_c.height = _style.height;
		}

		KNGUIPrefab _kPrefab = _c.control.GetComponent<KNGUIPrefab>();
		if(_kPrefab!=null)
		{
			_kPrefab.depth = _c.depth;
			_kPrefab.Refresh();
		}

		// The collider has zero depth and either the entry's width and height or its own collider
		// sizes. Its centre comes from the widget's pivot via GetUIWidgetCenter, so a non-centred
		// pivot still lines up.
		if(_c.collider)
		{
			BoxCollider _collider = _c.control.GetComponent<BoxCollider>();
			if(_collider == null)
			{
				_collider = _c.control.AddComponent<BoxCollider>();
			}
			if(_c.colliderSameSize)
			{
				_collider.size = new Vector3(_c.width,_c.height,0f);
			}
			else
			{
				_collider.size = new Vector3(_c.colliderWidth,_c.colliderHeight,0f);
			}
			if(_widget!=null)
			{
				_collider.center = KNGUIUtils.GetUIWidgetCenter(_widget);
			}
		}

		return _widget;
	}

	private void CheckRubbish()
	{
		if(middle.childCount>0)
		{
			for(int i=0;i<middle.childCount;i++)
			{
				bool _flag=false;
				GameObject _child = middle.GetChild(i).gameObject;

				for(int i2=0;i2<controls.Length;i2++)
				{
					if(_child == controls[i2].control)
					{
						_flag=true;
						break;
					}
				}

				if(!_flag)
					DestroyImmediate(_child);
			}
		}
	}

	private void CreateControl(string controlName,int i)
	{
		GameObject _prefab = Resources.Load(KNGUIUtils.PrefabPath+controlName) as GameObject;
		controls[i].control = TransformUtils.Instantiate(_prefab,middle);
		controls[i].control.name = controls[i].id;
	}

	/// <summary>
	/// Replaces the array with one that is one entry longer; the new entry has type nothing and is
	/// skipped until its type is set.
	/// </summary>
	public void AddControl()
	{
		Control[] _cArr = new Control[controls.Length+1];
		for(int i=0;i<controls.Length;i++)
		{
			_cArr[i] = controls[i];
		}
		_cArr[controls.Length] = new Control();

		controls = _cArr;
	}

	/// <summary>
	/// Copy leaves id, GameObject and parentId unset. The new entry starts with an empty id, which
	/// InitControl treats as a repeat if any other entry also has an empty id.
	/// </summary>
	public void CopyControl(int index)
	{
		Control[] _cArr = new Control[controls.Length+1];
		for(int i=0;i<controls.Length;i++)
		{
			_cArr[i] = controls[i];
		}
		_cArr[controls.Length] = controls[index].Copy();
		
		controls = _cArr;
	}

	/// <summary>
	/// Returns the first entry with that id, or null when none matches or the matching entry has no
	/// GameObject yet.
	/// </summary>
	public GameObject GetGOById(string id)
	{
		foreach(Control _c in controls)
		{
			if(_c.id.Equals(id))
			{
				return _c.control;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns -1 for an empty id, an empty list or no match, and skips null entries.
	/// </summary>
	public int GetIndexById(string id)
	{
		if(KUtils.IsNullOrEmpty(id) || controls==null || controls.Length==0)
		{
			return -1;
		}
		
		for(int i=0;i<controls.Length;i++)
		{
			if(controls[i] != null && controls[i].id.Equals(id))
			{
				return i;
			}
		}
		return -1;
	}

	#endregion

	#region unity callback
	/// <summary>
	/// Only the first enable builds; Open calls UpdateWidget again, so opened screens are rebuilt
	/// regardless of this flag.
	/// </summary>
	public virtual void OnEnable()
	{
		if(updateFlag)
		{
			UpdateWidget();
			updateFlag = false;
		}
	}
	/// <summary>
	/// Drops both completion handlers so a disabled widget is not called back by later animations.
	/// </summary>
	public virtual void OnDisable()
	{
		KAnimationEffect.OnAnimationCompleted -= OpenAnimCompleted;
		KAnimationEffect.OnAnimationCompleted -= CloseAnimCompleted;
	}
	#endregion

	/// <summary>
	/// Serializable so Unity stores the list with the scene or prefab and the inspector can edit
	/// it.
	/// </summary>
	[Serializable]
	public class Control
	{
		public KNGUIUtils.UIPrefabType type = KNGUIUtils.UIPrefabType.nothing;
		public Vector3 position; //localPosition
		public float zRotation;
		public string id = string.Empty;
		public GameObject control;
		public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
		public int depth;
		public int width;
		public int height; //宽高对于图集精灵、纹理精灵、文字、inputlabel是自适应调整，按钮根据传入参数自动调整
		public bool collider;
		public bool colliderSameSize = true;
		public int colliderWidth;
		public int colliderHeight;
		public int styleIndex; //字体样式index
		public bool activeFlag = true; //标记gameobject active状态
		public string text; //文字、按钮、inputLabel的默认文字
		public bool foldout = true; //标记编辑器折叠状态
		
		public UIBasicSprite.Type spriteType = UIBasicSprite.Type.Simple;	//for sprite
		public bool fillCenter = true;										//for sprite
		public UIBasicSprite.FillDirection fillDir =UIBasicSprite.FillDirection.Horizontal;	//for sprite
		public float fillAmount =1f;										//for sprite
		public bool invertFill = false;										//for sprite
		public UIBasicSprite.Flip flip = UIBasicSprite.Flip.Nothing;
		public UIAtlas atlas = null;										//for sprite(atlas) 
		public string spriteName = string.Empty;							//for sprite(atlas)/texture(texture of path)
		public bool pixelPerfect = false;									//for sprite/texture
		public UIScrollView.Movement movement = UIScrollView.Movement.Vertical; //for scrollView
		public float cellWidth;												//for scrollView
		public float cellHeight;											//for scrollView
		public UILabel.Overflow overflow;									//for label
		public int maxLines;												//for label
		public bool BBCode;													//for label
		/// <summary>
		/// Id of another entry to parent under; empty means the control lives under middle.
		/// </summary>
		public string parentId;

		public Control Copy()
		{
			Control _c = new Control();
			_c.position = this.position;
			_c.zRotation = this.zRotation;
			_c.type = this.type;
			_c.depth = this.depth;
			_c.width = this.width;
			_c.height = this.height;
			_c.pivot = this.pivot;
			_c.collider = this.collider;
			_c.colliderSameSize = this.colliderSameSize;
			_c.colliderWidth = this.colliderWidth;
			_c.colliderHeight = this.colliderHeight;
			_c.styleIndex = this.styleIndex;
			_c.activeFlag = this.activeFlag;
			_c.text = this.text;
			_c.foldout = this.foldout;
			_c.spriteType = this.spriteType;
			_c.fillCenter = this.fillCenter;
			_c.fillDir = this.fillDir;
			_c.fillAmount = this.fillAmount;
			_c.invertFill = this.invertFill;
			_c.flip = this.flip;
			_c.atlas = this.atlas;
			_c.spriteName = this.spriteName;
			_c.pixelPerfect = this.pixelPerfect;
			_c.movement = this.movement;
			_c.cellWidth = this.cellWidth;
			_c.cellHeight = this.cellHeight;
			_c.overflow = this.overflow;
			_c.maxLines = this.maxLines;
			_c.BBCode = this.BBCode;
			return _c;
		}
	}
}
