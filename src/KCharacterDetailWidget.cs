/*
 * Shows one character's detail screen. Open picks the character, builds its 3D model under an
 * anchor and fills the pet slots. Refresh then draws either the level-upgrade panel or the
 * evolution panel, depending on whether the character can evolve now. Upgrade and purchase buttons
 * send requests through KUINetwork and register a callback that removes itself, then refreshes on
 * success; material evolution instead subtracts from stored material counts locally. OnEnable must
 * run before Open, since it caches every label, sprite, slider and button by id or hierarchy path,
 * and OpenCompleted wires the click handlers after Open has filled the view.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class KCharacterDetailWidget : KNGUIWidget
{
	/// <summary>
	/// Shared by every instance of the widget; Open only fills it from KUser.selectPlayer when it
	/// is null, so a value set beforehand decides which character is shown.
	/// </summary>
	public static KShopPlayer currPlayer;
	
	private UILabel _nameLabel;
	private UILabel _skillLabel;
	private UILabel _levelLabel;
	
	//pet
	private UILabel _pet1Label;
	private UILabel _pet2Label;
	private UISprite _pet1;
	private UISprite _pet2;
	
	//upgrade
	private UILabel[] _nowLevelInfoLabel = new UILabel[3];
	private UILabel[] _nextLevelInfoLabel = new UILabel[3];
	
	
	private UILabel _costLabel;
	
	/// <summary>
	/// Names of pets tied to the shown character; the pet slots are filled only when it holds one
	/// or two names.
	/// </summary>
	private List<string> petList = new List<string>();
	
	private GameObject _petButton;
	private GameObject _maxLevelButton;
	private GameObject _upgradeButton;
	
	/// <summary>
	/// One star per evolution step; Refresh switches on stars 0 through current_evolution_level and
	/// never switches any off.
	/// </summary>
	private UnityEngine.GameObject[] _levelStars = new UnityEngine.GameObject[5];
	
	/// <summary>
	/// t is the model returned by KPlayerManager and _t the copy placed under _modelAnchor by
	/// ChangeTransform; EvolutionModelChange destroys both before building the next pair.
	/// </summary>
	Transform _t;
	Transform _modelAnchor;
	Transform t;
	
	
	private UISprite _treasureIcon;
	private UISprite _characterIcon;
	
	private UITexture _playerS;
	
	private string zalroniaGift;
	private UISprite[] _hpSprites;
	
	/// <summary>
	/// Five stat rows share one index: _barLabels hold titles, _bar2Labels current values,
	/// _upLabels next-level values and _upSprites the arrows shown when the next level changes a
	/// value; only the first four rows have a slider in _upBars.
	/// </summary>
	private UILabel[] _barLabels;
	private UILabel[] _bar2Labels;
	private UISprite[] _upSprites;
	private UILabel[] _upLabels;
	private UISlider[] _upBars;
	private UISlider _hpbar;
	private UISprite _skillSprite;
	private UISprite _skillSprite2;
	
	private UISprite _hpSprite;
	private Transform transform1;
	
	private UILabel _rightTitle;
	private UISprite[] _greenBar;
	
	private UnityEngine.GameObject _matEvolutionButton;
	private UnityEngine.GameObject _buyEvolutionButton;
	private UnityEngine.GameObject _showButton;
	private UnityEngine.GameObject _upgradeObj;
	private UnityEngine.GameObject _evolutionObj;
	private UnityEngine.GameObject _bRbg;
	private UnityEngine.GameObject _Rbg;
	
	private UISprite _evolutionSkillSprite;
	private UILabel _evolutionNameLabel;
	private UILabel _evolutionDesLabel;
	private UILabel _matevolutionLabel;
	private UILabel _levelDescriptionLabel;
	private UISprite _matevolutionSprite;
	private UILabel _showLabel;
	private UILabel _maxLevelLabel;
	
	private KShopProduct _evolutionProduct;
	private UISprite _fxBg;
	
	/// <summary>
	/// Result of GetMaterialsByStep, stored by the evolution branch of Refresh; it stays -1 until
	/// that branch has run, and ClickMatEvolution and CompleteMatEvolution read it.
	/// </summary>
	private int _currentEvolutionCount = -1;
	
	private KCharacterPropertyItem item;
	
	private KTopWidget _tw;
	private KBottomWidget _bw;
	
	public override void Open ()
	{
		// The steps below rely on the references cached in OnEnable and on currPlayer being
		// resolved first.
		base.Open ();
		if(KCharacterDetailWidget.currPlayer == null)
		{
			KCharacterDetailWidget.currPlayer = KShop.Instance.GetPlayer(KUser.selectPlayer);
		}
		string skillName = KNGUIUtils.GetSkillIconByName(KCharacterDetailWidget.currPlayer.itemName);
		KNGUIUtils.SetIcon(ref _skillSprite, skillName, true);
		
		if (KCharacterDetailWidget.currPlayer.itemName.Equals("Player_03")){
			KNGUIUtils.SetIcon(ref _skillSprite2, "dadRevive", true);
		}
		else {
			KNGUIUtils.SetIcon(ref _skillSprite2, "186", true);
		}
		
		
		// A top widget and the pet button are offered only when no game mode exists or no game is
		// running; during a game the pet button is hidden.
		if(KIGameMode.Instance == null || !KIGameMode.Instance.isInGame)
		{
			this._tw = KNGUIController.Instance.CreateWidget("KTopWidget", false) as KTopWidget;
			this._petButton.SetActive(true);
		}
		else{
			this._petButton.SetActive(false);
		}
		
		// The bottom widget's start button is hidden; its return button is wired to ClickReturn in
		// OpenCompleted.
		this._bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false) as KBottomWidget;
		if(this._bw != null)
		{
			this._bw.startButton.SetActive(false);
		}
		
		this._nameLabel.text = KCharacterDetailWidget.currPlayer.itemDisplayName;
		this._skillLabel.text = KCharacterDetailWidget.currPlayer.itemDescription;
		
		// This product is the one ClickBuyEvolution buys.
		_evolutionProduct = KShop.Instance.GetProductByID(370);
		
		// Step -1 is requested here; EvolutionModelChange later requests the model for the actual
		// evolution step.
		t = KPlayerManager.Instance.GetPlayerModelWithAdvance(currPlayer.itemName, -1).transform;
		
		if(t != null)
		{
			// The model is centred under _modelAnchor, turned 180 degrees about Y and scaled by 60
			// on every axis.
			_t = KNGUIUtils.ChangeTransform(t, Vector3.zero, new Vector3(0,180,0), 
				new Vector3(60,60,60), _modelAnchor);
		}
		petList = KPurchasingItemManager.Instance.PetNameArrayForRelationshipPlayer(currPlayer.itemName);
		KShopItem[] petArray = KShop.Instance.GetGroupItems("pet");
		KShopPet[] shopPetList = new KShopPet[petArray.Length];
		
		for(int i=0; i<shopPetList.Length;i++)
		{
			shopPetList[i] = petArray[i] as KShopPet;
		}
		
		// Zero names, or more than two, hide both pet slots and clear their labels.
		if(petList.Count == 0 || petList.Count > 2)
		{
			_pet1.gameObject.SetActive(false);
			_pet2.gameObject.SetActive(false);
			
			_pet1Label.text = string.Empty;
			_pet2Label.text = string.Empty;
		}
		else if(petList.Count == 1)
		{
			_pet1.gameObject.SetActive(true);
			_pet2.gameObject.SetActive(false);
			_pet2Label.text = string.Empty;
			
			// Stops at the first pet whose name matches; if none matches, slot one stays visible
			// with its previous icon and label.
			for(int i=0;i<shopPetList.Length;i++)
			{
				KShopPet p = shopPetList[i];
				if(p.itemName == petList[0])
				{
					KNGUIUtils.SetIcon(ref _pet1, p.iconName, true);
					_pet1Label.text = p.itemDisplayName;
					break;
				}
			}
		}
		else if(petList.Count == 2)
		{
			_pet1.gameObject.SetActive(true);
			_pet2.gameObject.SetActive(true);
			
			// There is no break here, because both names must be matched in a single pass over the
			// shop pets.
			for(int i=0;i<shopPetList.Length;i++)
			{
				KShopPet p = shopPetList[i];
				if(p.itemName == petList[0])
				{
					KNGUIUtils.SetIcon(ref _pet1, p.iconName, true);
					_pet1Label.text = p.itemDisplayName;
				}
				if(p.itemName == petList[1])
				{
					KNGUIUtils.SetIcon(ref _pet2, p.iconName, true);
					_pet2Label.text = p.itemDisplayName;
				}
			}					
		}
		
		// The property item found for the character drives the evolution state, level cap and
		// skill values in every refresh below.
		item = KPurchasingItemManager.Instance.GetPurchasingItemByName(KCharacterDetailWidget.currPlayer.itemName)
			as KCharacterPropertyItem;
		
		// RefreshMaxLevel needs item, so it must come after the lookup above.
		RefreshMaxLevel();
				
		Refresh();				
	}
	
	private bool _openCompleted = false;
	public override void OpenCompleted ()
	{
		// Handlers are attached only once opening has finished, so clicks cannot arrive before
		// Open has filled the view.
		base.OpenCompleted();
		
		UIEventListener.Get(this._upgradeButton).onClick += ClickUpgrade;
		UIEventListener.Get(this._maxLevelButton).onClick += ClickBuyFull;
		
		UIEventListener.Get(this._buyEvolutionButton).onClick += ClickBuyEvolution;
		UIEventListener.Get(this._matEvolutionButton).onClick += ClickMatEvolution;
		
		UIEventListener.Get(this._petButton).onClick += OpenPet;
		UIEventListener.Get(this._showButton).onClick += ClickShow;
		
		if(this._bw != null)
		{
			UIEventListener.Get(this._bw.returnButton).onClick += ClickReturn;
		}
		
		RefreshGuide();
		// The flag is set after the first RefreshGuide, so the Refresh call made inside Open does
		// not build the guide a second time.
		_openCompleted = true;
	}
	
	private void RefreshGuide()
	{
		// The forced guide applies only while the achievement id is 2 and the main quest step is
		// 2.
		if(KNGUIUtils.GetAchID() == 2 && KNGUIConfigs.MainQuestStep == 2)
		{
			GameObject lab = GetGOById("upgradeLabel");
			Transform mark = lab.transform.Find("mark");
			Transform hand = lab.transform.Find("hand");
			
			// Below level 5 any earlier mark and hand are removed and a forced guide is placed on
			// the upgrade button. At level 5 or above the quest step is reset to 0, so later
			// refreshes skip this block, and the guide moves to the return button.
			if(currPlayer.currLevel < 5)
			{
				if(mark != null)
				{
					GameObject.Destroy(mark.gameObject);
					GameObject.Destroy(hand.gameObject);
				}
				
				KNGUIUtils.AddForceGuide(lab, _upgradeButton, 30, 20, ClickUpgrade);
			}
			else 
			{
				if(mark != null) GameObject.Destroy(mark.gameObject);
				if(hand != null) GameObject.Destroy(hand.gameObject);
				
				KNGUIConfigs.MainQuestStep = 0;
				KNGUIUtils.AddForceGuide(_bw.returnButton.GetComponentInChildren<UISprite>().gameObject, _bw.returnButton, 40, 35, ClickReturn);
			}
		}
	}
	
	/// <summary>
	/// Maps evolution steps 0 to 3 to the stored material counts for levels 1 to 4; any other step
	/// returns 0.
	/// </summary>
	private int GetEvolutionCountByStep(int step)
	{
		int count = 0;
		
		switch(step)
		{
		case 0:
			count = KGameState.EvolutionMatLv1;
			break;
		case 1:
			count = KGameState.EvolutionMatLv2;
			break;
		case 2:
			count = KGameState.EvolutionMatLv3;
			break;
		case 3:
			count = KGameState.EvolutionMatLv4;
			break;
		}
		
		return count;
	}
	
	/// <summary>
	/// Uses the same step mapping as GetEvolutionCountByStep but returns the material's icon sprite
	/// name; any other step returns an empty string.
	/// </summary>
	private string GetEvolutionNameByStep(int step)
	{
		string name = string.Empty;
		
		switch(step)
		{
		case 0:
			name = "EvolutionMatLv1";
			break;
		case 1:
			name = "EvolutionMatLv2";
			break;
		case 2:
			name = "EvolutionMatLv3";
			break;
		case 3:
			name = "EvolutionMatLv4";
			break;
		}
		
		return name;
	}
	
	/// <summary>
	/// Cached by Refresh. Life values are the HP description divided by 10 and multiplied back by
	/// 10 for display, while the skill fields hold current, level-1, level-cap and next-level
	/// values.
	/// </summary>
	private float nowLife;
	private float maxLife;
	private float nextLife;
	private float _nowSkill1;
	private float _nowSkill2;
	private float _maxSkill1;
	private float _maxSkill2;
	private float _nextSkill1;
	private float _nextSkill2;
	private float _minSkill1;
	private float _minSkill2;
	/// <summary>
	/// Shows exactly one of the upgrade panel and the evolution panel, both chosen by
	/// item.canEvolutionNow(), and then fixes the max-level button. The guide is refreshed only
	/// after opening has completed.
	/// </summary>
	private void Refresh()
	{		
		if(_openCompleted)
		{
			RefreshGuide();
		}
		
		_upgradeObj.SetActive(!item.canEvolutionNow());
		_evolutionObj.SetActive(item.canEvolutionNow());
		
		if(item.canEvolutionNow())
		{			
			// The next cap is the current level plus the fixed per-evolution increase; for
			// example, level 20 with an increase of 10 gives 30.
			int nextLevel = KCharacterDetailWidget.currPlayer.currLevel + 
				KCharacterPropertyItem.levelUpperLimitPerEvolution;
			
			_nowLevelInfoLabel[0].text = "等级上限   "+KCharacterDetailWidget.currPlayer.currLevel;
			_nextLevelInfoLabel[0].text = nextLevel.ToString();
			
			// Bonus fractions are multiplied by 100 for the percent text, so 0.15 is shown as 15%.
			_nowLevelInfoLabel[1].text = "得分加成  "+KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName, KCharacterDetailWidget.currPlayer.currLevel)*100+"%";
			_nextLevelInfoLabel[1].text = KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName, nextLevel)*100+"%";
			
			_nowLevelInfoLabel[2].text = "银币加成  "+KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName)*100+"%";
			_nextLevelInfoLabel[2].text = KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName, nextLevel)*100+"%";
			
			// Only step 0 or lower sets the backgrounds here; at higher steps they keep whatever
			// RefreshSkill last set.
			if(item.current_evolution_level <= 0)
			{
				_bRbg.SetActive(true);
				_Rbg.SetActive(false);
			}
			
			// Turns on stars through the current step; for example, step 2 lights stars 0, 1 and
			// 2.
			for(int i = 0; i < item.current_evolution_level + 1; i++)
			{
				if(!_levelStars[i].activeSelf)
				{
					_levelStars[i].SetActive(true);
				}
			}	
			
			// The label shows the stored material count for the current step, a slash, and then
			// the GetMaterialsByStep value.
			_currentEvolutionCount = KCharacterDetailWidget.currPlayer.GetMaterialsByStep();
			_matevolutionLabel.text = GetEvolutionCountByStep(item.current_evolution_level).ToString() + 
				"/" + _currentEvolutionCount.ToString();
			KNGUIUtils.SetIcon(ref _matevolutionSprite, GetEvolutionNameByStep(item.current_evolution_level), true);
		}
		else 
		{
			_levelLabel.text = "LV."+KCharacterDetailWidget.currPlayer.currLevel;
			
			nowLife = KPurchasingItemManager.Instance.MaxHPDescriptionOfPlayerWithLevel(
				KCharacterDetailWidget.currPlayer.itemName,
				KCharacterDetailWidget.currPlayer.currLevel)/10;
			maxLife = KPurchasingItemManager.Instance.MaxHPDescriptionOfPlayerWithLevel(
				KCharacterDetailWidget.currPlayer.itemName,
				item.currentUpperLevel())/10;
			float lifeWidth = nowLife/2;
			
			int length = (int)lifeWidth/8 + 2;
			
			int depth = this._hpSprite.depth;
			
			// The HP slider fills by current over cap life; for example, 30 over 60 gives 0.5.
			this._hpbar.value = nowLife/maxLife;
			
			this._barLabels[0].text = "血量";
			this._bar2Labels[0].text = nowLife*10 + "/"+maxLife*10;
			
			float currentCoin = 
				KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName);
			float nextCoin = 
				KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName, 
				item.currentUpperLevel());
			
			this._barLabels[1].text = "银币";
			this._bar2Labels[1].text = "+"+currentCoin*100+"%";
			// The coin and score sliders likewise divide the current bonus by the bonus at the
			// level cap.
			this._upBars[0].value = currentCoin/nextCoin;
			
			float currentScore = 
				KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName,
				KCharacterDetailWidget.currPlayer.currLevel);
			float nextScore = 
				KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(
				KCharacterDetailWidget.currPlayer.itemName, 
				item.currentUpperLevel());
			
			this._barLabels[2].text = "得分";
			this._bar2Labels[2].text = "+"+currentScore*100+"%";
			this._upBars[1].value = currentScore/nextScore;
			
			KCharacterPropertyItem playerItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(KCharacterDetailWidget.currPlayer.itemName) as KCharacterPropertyItem;
			
			_nowSkill1 = playerItem.GetPlayerMajorSkillValue();
			_nowSkill2 = playerItem.GetPlayerMajorSkillValue2();
			_minSkill1 = playerItem.GetPlayerMajorSkillValueOfLevel(1);
			_minSkill2 = playerItem.GetPlayerMajorSkillValue2OfLevel(1);
			_maxSkill1 = playerItem.GetPlayerMajorSkillValueOfLevel(playerItem.currentUpperLevel());
			_maxSkill2 = playerItem.GetPlayerMajorSkillValue2OfLevel(playerItem.currentUpperLevel());
			
			// For Player_03 both skill values grow toward the cap, and skill 1 drives bar 2 while
			// skill 2 drives bar 3. Equal minimum and cap values show a full bar, which also
			// avoids dividing by zero.
			if (KCharacterDetailWidget.currPlayer.itemName.Equals("Player_03"))
			{
				if(_maxSkill1 == _minSkill1)
				{
					this._upBars[2].value = 1.0000f;
				}
				else{
					this._upBars[2].value = (_nowSkill1-_minSkill1)/(_maxSkill1-_minSkill1);
				}
				
				if(_maxSkill2 == _minSkill2)
				{
					this._upBars[3].value = 1.0000f;
				}
				else{
					this._upBars[3].value = (_nowSkill2-_minSkill2)/(_maxSkill2-_minSkill2);
				}
				
				this._barLabels[3].text = "恢复体力";
				this._bar2Labels[3].text = _nowSkill1.ToString();
				this._barLabels[4].text = "复活次数";
				this._bar2Labels[4].text = _nowSkill2.ToString();
			}
			else {
				// For other characters skill 1 shrinks as level rises, so its bar measures
				// distance from the level-1 value; for example, min 10, cap 6 and now 8 give
				// (10-8)/(10-6) = 0.5. Skill 2 grows and fills bar 2.
				if(_maxSkill1 == _minSkill1)
				{
					this._upBars[3].value = 1.0000f;
				}
				else{
					this._upBars[3].value = (_minSkill1-_nowSkill1)/(_minSkill1-_maxSkill1);
				}
				
				if(_maxSkill2 == _minSkill2)
				{
					this._upBars[2].value = 1.0000f;
				}
				else{
					this._upBars[2].value = (_nowSkill2-_minSkill2)/(_maxSkill2-_minSkill2);
				}
				
				// Row 3 shows skill 2 as the duration and row 4 shows skill 1 as the interval, the
				// reverse of the Player_03 order.
				this._barLabels[3].text = "技能时间";
				this._bar2Labels[3].text = _nowSkill2+"秒";
				this._barLabels[4].text = "技能间隔";
				this._bar2Labels[4].text = _nowSkill1+"秒";
			}
			// Next-level previews exist only below the cap; at the cap every arrow and both
			// upgrade buttons are hidden instead.
			if(KCharacterDetailWidget.currPlayer.currLevel != item.currentUpperLevel())
			{
				this.nextLife = 
					KPurchasingItemManager.Instance.MaxHPDescriptionOfPlayerWithLevel(
					KCharacterDetailWidget.currPlayer.itemName,KCharacterDetailWidget.currPlayer.currLevel+1)/10;
				
				nextCoin = 
					KPurchasingItemManager.Instance.PlayerCoinAdditionalValue(
					KCharacterDetailWidget.currPlayer.itemName, KCharacterDetailWidget.currPlayer.currLevel+1);
				nextScore = 
					KPurchasingItemManager.Instance.PlayerScoreAdditionalValue(
					KCharacterDetailWidget.currPlayer.itemName, KCharacterDetailWidget.currPlayer.currLevel+1);
				
				_nextSkill1 = playerItem.GetPlayerMajorSkillValueOfLevel(KCharacterDetailWidget.currPlayer.currLevel+1);
				_nextSkill2 = playerItem.GetPlayerMajorSkillValue2OfLevel(KCharacterDetailWidget.currPlayer.currLevel+1);
				
				this._upLabels[0].text = nextLife*10 + "/"+maxLife*10;
				this._upLabels[1].text = nextCoin*100+"%";
				this._upLabels[2].text = nextScore*100+"%";
				
				// An arrow appears only when the next level actually changes the value; arrow 0 is
				// not switched in this block.
				if(currentCoin == nextCoin)
				{
					this._upSprites[1].gameObject.SetActive(false);
				}
				else{
					this._upSprites[1].gameObject.SetActive(true);
				}
				
				if(currentScore == nextScore)
				{
					this._upSprites[2].gameObject.SetActive(false);
				}
				else{
					this._upSprites[2].gameObject.SetActive(true);
				}
				
				// The row-to-skill mapping mirrors the bar mapping chosen above, so the preview
				// sits in the same row as its current value.
				if (KCharacterDetailWidget.currPlayer.itemName.Equals("Player_03"))
				{
					this._upLabels[4].text = playerItem.GetPlayerMajorSkillValue2OfLevel(KCharacterDetailWidget.currPlayer.currLevel+1).ToString();
					this._upLabels[3].text = playerItem.GetPlayerMajorSkillValueOfLevel(KCharacterDetailWidget.currPlayer.currLevel+1).ToString();
					if(_nowSkill1 == _nextSkill1)
					{
						this._upSprites[3].gameObject.SetActive(false);
					}
					else{
						this._upSprites[3].gameObject.SetActive(true);
					}
					
					if(_nowSkill2 == _nextSkill2)
					{
						this._upSprites[4].gameObject.SetActive(false);
					}
					else{
						this._upSprites[4].gameObject.SetActive(true);
					}
				}
				else {
					this._upLabels[3].text = playerItem.GetPlayerMajorSkillValue2OfLevel(KCharacterDetailWidget.currPlayer.currLevel+1).ToString();
					this._upLabels[4].text = playerItem.GetPlayerMajorSkillValueOfLevel(KCharacterDetailWidget.currPlayer.currLevel+1).ToString();
					if(_nowSkill1 == _nextSkill1)
					{
						this._upSprites[4].gameObject.SetActive(false);
					}
					else{
						this._upSprites[4].gameObject.SetActive(true);
					}
					
					if(_nowSkill2 == _nextSkill2)
					{
						this._upSprites[3].gameObject.SetActive(false);
					}
					else{
						this._upSprites[3].gameObject.SetActive(true);
					}
				}
				
				// levelInfos is indexed by currLevel-1, so level 1 reads entry 0 for its upgrade
				// cost; currLevel must be at least 1.
				this._costLabel.text = KCharacterDetailWidget.currPlayer.levelInfos[
					KCharacterDetailWidget.currPlayer.currLevel-1].requiredMoney.ToString();
			}
			else
			{
				for(int i = 0; i < 5; i ++)
				{
					this._upSprites[i].gameObject.SetActive(false);
				}
				
				this._upgradeButton.SetActive(false);
				this._maxLevelButton.SetActive(false);
				
			}
			
			// A slider at zero hides its green foreground sprite.
			for(int i=0; i < 4; i++)
			{
				if(_upBars[i].value == 0)
				{
					_greenBar[i].gameObject.SetActive(false);
				}
				else
				{
					_greenBar[i].gameObject.SetActive(true);
				}
			}
		}
		
		// This runs after both branches, so it shows the button again even when the at-cap branch
		// hid it; only level 30 or higher keeps it hidden.
		this._maxLevelButton.SetActive(true);
		if(KCharacterDetailWidget.currPlayer.currLevel >= 30)
		{
			this._maxLevelButton.SetActive(false);
		}
	}
	
	public override void Close ()
	{
		// Top and bottom widgets created in Open are closed together with this one.
		if(this._tw != null)
		{
			UIEventListener.Get(this._bw.returnButton).onClick -= ClickReturn;
			this._tw.Close();
		}
		
		if(this._bw != null)
		{
			this._bw.Close();
		}
		
		UIEventListener.Get(this._buyEvolutionButton).onClick -= ClickBuyEvolution;
		UIEventListener.Get(this._matEvolutionButton).onClick -= ClickMatEvolution;
		
		UIEventListener.Get(this._showButton).onClick -= ClickShow;
		
		base.Close();
	}
	
	/// <summary>
	/// Updates the evolution backgrounds, the preview button and the skill card. The preview is
	/// offered only below step 4, and the card shows the next step's skill unless the maximum has
	/// been reached.
	/// </summary>
	private void RefreshSkill()
	{
		RefreshMaxLevel();
		
		_bRbg.SetActive(item.current_evolution_level >= 1);
		_Rbg.SetActive(item.current_evolution_level <= 0);
		
		_showButton.SetActive(item.current_evolution_level < 4);
		
		// Clamps to the current step at the maximum; for example, step 2 shows the skill for step
		// 3.
		int nextLevel = item.current_evolution_level == KCharacterPropertyItem.maxEvolutionTimes?
			item.current_evolution_level:item.current_evolution_level + 1;
		KSkillItem skill = KPurchasingItemManager.Instance.GetAdvanceSkill(nextLevel);
		
		KNGUIUtils.SetIcon(ref _evolutionSkillSprite, skill.iconName, true);
		_evolutionNameLabel.text = skill.skillShowingName;
		_evolutionDesLabel.text = skill.itemDescription;
		
		if(item.current_evolution_level == KCharacterPropertyItem.maxEvolutionTimes)
		{
			_levelDescriptionLabel.text = "满阶技能";
		}
	}
	
	private void OpenPet(GameObject button)
	{
		// Closes this widget before opening the egg widget and logging the navigation event.
		this.Close();
		KNGUIController.Instance.CreateWidget("KEggWidget");
		KPlatform.Instance.OpenUiEvent("characherToPet");
	}
	
	private void ClickBuyFull(GameObject button)
	{
		// The callback is registered before the request is sent; NetCallback removes itself when
		// the response arrives.
		KUINetwork.Callback += this.NetCallback;
		KUINetwork.Upgrade(KPacketUpgrade.UpgradeType.PlayerFull, KCharacterDetailWidget.currPlayer.id);
		
		KPlatform.Instance.OpenUiEvent("clickUpgradeFull_"+KCharacterDetailWidget.currPlayer.itemName);
	}
	
	private void ClickUpgrade(GameObject button)
	{
		// Completes running tweens before the click animation starts.
		HOTween.Complete();
		KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick",
			button.gameObject.transform);
		
		KUINetwork.Callback += this.NetCallback;
		KUINetwork.Upgrade(KPacketUpgrade.UpgradeType.Player, KCharacterDetailWidget.currPlayer.id);
		
		KPlatform.Instance.OpenUiEvent("clickUpgrade_"+KCharacterDetailWidget.currPlayer.itemName);
	}
	
	private bool _canshow = false;
	/// <summary>
	/// Toggles between the model for the next evolution step and the current one, switching the
	/// button text each time.
	/// </summary>
	private void ClickShow(GameObject button)
	{
		_canshow = !_canshow;
		
		if(_canshow)
		{
			EvolutionModelChange(item.current_evolution_level+1);
			
			_showLabel.text = "取消";
		}
		else {
			EvolutionModelChange(item.current_evolution_level);
			
			_showLabel.text = "查看下阶";
		}
		
	}
	
	private void ClickMatEvolution(GameObject button)
	{
		// On success the step is advanced before CompleteMatEvolution runs. Its cases are 1 to 4
		// while GetEvolutionCountByStep uses 0 to 3, so a count read from EvolutionMatLv1 at step
		// 0 is deducted from EvolutionMatLv1 once the step reads 1.
		if(_currentEvolutionCount <= GetEvolutionCountByStep(item.current_evolution_level))
		{
			KCharacterDetailWidget.currPlayer.UpgradeStep();
			CompleteMatEvolution(item.current_evolution_level);
			
			// Model, skill card and panel are rebuilt from the new step, and the next-step preview
			// is reset.
			EvolutionModelChange(item.current_evolution_level);
			RefreshSkill();
			Refresh();
			
			_canshow = false;
			_showLabel.text = "查看下阶";
		}
		else {
			// When the comparison fails, a dialog offers GoToParentMap instead.
			KNGUIController.Instance.OpenBuyDialog("宝石不足，无法进阶！要去【亲子模式】收集进阶宝石吗？", this.GoToParentMap, "前往", false);
		}
	}
	
	private void GoToParentMap()
	{
		this.Close();
		KNGUIController.Instance.CreateWidget("KParentCMapWidget");
	}
	
	private void ClickBuyEvolution(GameObject button)
	{
		// Buys _evolutionProduct, fetched in Open, and waits for NetEvolutionCallback.
		KUINetwork.Callback += NetEvolutionCallback;
		KUINetwork.Buy(KPacketBuy.BuyType.Revive, _evolutionProduct);
	}
	
	private void NetEvolutionCallback(bool result)
	{
		// Unsubscribes first so that one response is handled once; a failed result changes
		// nothing.
		KUINetwork.Callback -= NetEvolutionCallback;
		
		if (result)
		{
			KCharacterDetailWidget.currPlayer.UpgradeStep();
			EvolutionModelChange(item.current_evolution_level);
			RefreshSkill();
			Refresh();
			
			_canshow = false;
			_showLabel.text = "查看下阶";
		}
	}
	
	private void RefreshMaxLevel()
	{
		// The cap comes from item.currentUpperLevel(), so it must be called again after an
		// evolution changes it.
		_maxLevelLabel.text = "最高" + item.currentUpperLevel().ToString() + "级";
	}
	
	/// <summary>
	/// Subtracts the _currentEvolutionCount recorded by Refresh from the material store matching
	/// the step; steps outside 1 to 4 change nothing.
	/// </summary>
	private void CompleteMatEvolution(int step)
	{
		switch(step)
		{
		case 1:
			KGameState.EvolutionMatLv1 -= _currentEvolutionCount;
			break;
		case 2:
			KGameState.EvolutionMatLv2 -= _currentEvolutionCount;
			break;
		case 3:
			KGameState.EvolutionMatLv3 -= _currentEvolutionCount;
			break;
		case 4:
			KGameState.EvolutionMatLv4 -= _currentEvolutionCount;
			break;
		}
	}
	
	private void EvolutionModelChange(int step)
	{
		// The effect is spawned under the model anchor with its render queue placed in front of
		// _fxBg, so it draws over the panel.
		GameObject efObj = Resources.Load(KNGUIUtils.FXPath + "upgradeLevelFx1") as GameObject;
		GameObject obj1 = TransformUtils.Instantiate(efObj,_modelAnchor);
		
		KNGUIUtils.RefreshRQByWidget(_fxBg.GetComponent<UIWidget>(),RenderQueueModifier.RenderType.FRONT, obj1);
		
		// The old model and its placed copy are destroyed before the model for the requested step
		// replaces them.
		if(t != null)
		{
			GameObject.Destroy(t.gameObject);
		}
		
		t = KPlayerManager.Instance.GetPlayerModelWithAdvance(currPlayer.itemName, step).transform;
		
		if(t != null)
		{
			if(_t != null)
			{
				GameObject.Destroy(_t.gameObject);
			}
			
			_t = KNGUIUtils.ChangeTransform(t, Vector3.zero, new Vector3(0,180,0), 
				new Vector3(60,60,60), _modelAnchor);
		}
	}
	
	private void NetCallback(bool result)
	{
		// Removes itself before acting, so it handles one upgrade response even though both
		// upgrade buttons register it.
		KUINetwork.Callback -= this.NetCallback;
		
		if(result)
		{
			// On success it plays the level-up effect and sound, then redraws with the new level.
			GameObject efObj = Resources.Load(KNGUIUtils.FXPath + "upgradeLevelFx") as GameObject;
			GameObject obj = TransformUtils.Instantiate(efObj,_modelAnchor);
			
			KNGUIUtils.RefreshRQByWidget(_fxBg.GetComponent<UIWidget>(),RenderQueueModifier.RenderType.FRONT, obj);
			
			KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "upgrade") as AudioClip);
			
			Refresh();
			
			//zalronia flow
			if (KConfig.Instance.GetOnlineConfig("zalronia2").Equals("true")
			               &&KConfig.Instance.version!=KConfig.versionEnum.androidDianxin
			    && KConfig.Instance.version!=KConfig.versionEnum.androidLiantong
			    && KConfig.Instance.version!=KConfig.versionEnum.androidYidong
			               &&KConfig.Instance.version!=KConfig.versionEnum.android_mobileMM){
				// The gift is offered only when the online flag is "true", the build is not one of
				// the four excluded Android versions, and the new level is 5, 10 or 15 with that
				// level's flag still false, so each level awards once.
				if((KCharacterDetailWidget.currPlayer.currLevel == 5 && KNGUIConfigs.zalroniaCoupon1 == false)
				   || (KCharacterDetailWidget.currPlayer.currLevel == 10 &&KNGUIConfigs.zalroniaCoupon2 == false)
				   || (KCharacterDetailWidget.currPlayer.currLevel == 15 &&KNGUIConfigs.zalroniaCoupon3 == false)){
					// Must run before the message is built, because it sets the flag and the
					// _zalroniaMoney amount the text uses.
					this.chargeZalroniaConpon(KCharacterDetailWidget.currPlayer.currLevel);
					zalroniaGift = "恭喜你的"+ KCharacterDetailWidget.currPlayer.itemDisplayName + "升级到"+KCharacterDetailWidget.currPlayer.currLevel+"级，村长在这里奖励你"+_zalroniaMoney+"元苏宁易购券，赶紧下载苏宁易购畅快购物吧~";
					KNGUIController.Instance.OpenGetGiftDialog(zalroniaGift,this.OpenZalroNiaWeb,"领取",false);
				}
			}
		}
	}
	int _zalroniaMoney = 0;
	/// <summary>
	/// Level 5 gives 10, level 10 gives 20 and level 15 gives 30; any other level changes neither
	/// the flags nor the amount.
	/// </summary>
	private void chargeZalroniaConpon(int level){
		switch(level){
		case 5:
			KNGUIConfigs.zalroniaCoupon1 = true;
			_zalroniaMoney = 10;
			break;
		case 10:
			KNGUIConfigs.zalroniaCoupon2 = true;
			_zalroniaMoney = 20;
			break;
		case 15:
			KNGUIConfigs.zalroniaCoupon3 = true;
			_zalroniaMoney = 30;
			break;
		default:
			break;
		}
	}
	
	private void OpenZalroNiaWeb(){
		// The second argument is level times 200; for example, level 5 passes 1000.
		KNGUIController.OpenZalroniaWeb(1001,KCharacterDetailWidget.currPlayer.currLevel*2*100);
	}
	public override void OnEnable ()
	{
		// Every reference used by Open, Refresh and the handlers is cached here by id or path, so
		// the hierarchy paths must match the prefab.
		base.OnEnable();
		
		_nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
		_skillLabel = GetGOById("skillLabel").GetComponent<UILabel>();
		_levelLabel = GetGOById("levelLabel").GetComponent<UILabel>();
		
		_pet1Label = GetGOById("pet1Label").GetComponent<UILabel>();
		_pet2Label = GetGOById("pet2Label").GetComponent<UILabel>();
		_pet1 = this.transform.Find("LEFT/pet1").GetComponent<UISprite>();
		_pet2 = this.transform.Find("LEFT/pet2").GetComponent<UISprite>();
		_petButton = GetGOById("petButton");
		
		_maxLevelButton = GetGOById("maxLevelButton");
		
		_modelAnchor = this.transform.Find("TOP/left/modelAnchor");
		
		_upgradeButton = GetGOById("upgradeButton");
		
		_playerS  = this.transform.Find("TOP/left/Texture").GetComponent<UITexture>();
		
		_costLabel = GetGOById("upCostLabel").GetComponent<UILabel>();
		_skillSprite = this.transform.Find("TOP/right/4/sprite").GetComponent<UISprite>();
		_skillSprite2 = this.transform.Find("TOP/right/5/sprite").GetComponent<UISprite>();
		_hpSprite = this.transform.Find("TOP/right/1/hp").GetComponent<UISprite>();
		transform1 = this.transform.Find("TOP/right/1").transform;
		
		_rightTitle = GetGOById("rightTltle").GetComponent<UILabel>();
		
		_barLabels = new UILabel[5];
		_bar2Labels = new UILabel[5];
		_upSprites = new UISprite[5];
		_upLabels = new UILabel[5];
		// Only four sliders are kept because stat row 5 has none.
		_upBars = new UISlider[4];
		
		_greenBar = new UISprite[4];
		
		_evolutionObj = this.transform.Find("TOP/UpRight").gameObject;
		_upgradeObj = this.transform.Find("TOP/right").gameObject;

		_bRbg = this.transform.Find("bRBg").gameObject;
		_Rbg = this.transform.Find("RIGHT").gameObject;
		
		_hpbar = this.transform.Find("TOP/right/1/redBar1").GetComponent<UISlider>();
		
		_nowLevelInfoLabel[0] = GetGOById("nowLevelLabel").GetComponent<UILabel>();
		_nowLevelInfoLabel[1] = GetGOById("nowScoreLabel").GetComponent<UILabel>();
		_nowLevelInfoLabel[2] = GetGOById("nowCoinLabel").GetComponent<UILabel>();
		
		_nextLevelInfoLabel[0] = GetGOById("nextLevelLabel").GetComponent<UILabel>();
		_nextLevelInfoLabel[1] = GetGOById("nextScoreLabel").GetComponent<UILabel>();
		_nextLevelInfoLabel[2] = GetGOById("nextCoinLabel").GetComponent<UILabel>();
		
		//进阶
		_evolutionSkillSprite = this.transform.Find("bRBg/item1").GetComponent<UISprite>();
		_evolutionNameLabel = GetGOById("skillNameLabel").GetComponent<UILabel>();
		_evolutionDesLabel = GetGOById("skillDesLabel").GetComponent<UILabel>();
		
		_matevolutionLabel = GetGOById("matLabel").GetComponent<UILabel>();
		_matevolutionSprite = this.transform.Find("TOP/UpRight/matSprite").GetComponent<UISprite>();
		
		_matEvolutionButton = this.transform.Find("TOP/UpRight/matButton").gameObject;
		_buyEvolutionButton = this.transform.Find("TOP/UpRight/BuyButton").gameObject;
		
		_showButton = this.transform.Find("TOP/left/Texture/showButton").gameObject;
		_showLabel = GetGOById("buttonLabel").GetComponent<UILabel>();
		
		_levelDescriptionLabel = GetGOById("titleLabel").GetComponent<UILabel>();
		
		_maxLevelLabel = GetGOById("maxLevelLabel").GetComponent<UILabel>();
		
		_fxBg = this.transform.Find("TOP/left").GetComponent<UISprite>();
		
		for(int i=0; i< _levelStars.Length;i++)
		{
			// Paths star1 to star5 map to indexes 0 to 4.
			_levelStars[i] = this.transform.Find("TOP/UpRight/topBg/star"+(i+1).ToString()).gameObject;
		}
		
		for(int i=0; i<5; i++)
		{
			_barLabels[i] = GetGOById("barLabel"+(i+1).ToString()).GetComponent<UILabel>();
			_bar2Labels[i] = GetGOById("bar2Label"+(i+1).ToString()).GetComponent<UILabel>();
			_upLabels[i] = GetGOById("upLabel"+(i+1).ToString()).GetComponent<UILabel>();
			_upSprites[i] = this.transform.Find("TOP/right/"+(i+1).ToString()+"/up")
				.GetComponent<UISprite>();
			
			// Rows 0 to 3 get a slider and green foreground; the foreground lives one row number
			// higher, so i = 0 reads TOP/right/2/greenBar1/Foreground.
			if(i != 4)
			{
				_upBars[i] = GetGOById("greenBar"+(i+1).ToString()).GetComponent<UISlider>();
				
				_greenBar[i] = this.transform.Find("TOP/right/"+(i+2).ToString()+"/greenBar"+(i+1).ToString()+"/Foreground")
					.GetComponent<UISprite>();
			}
		}
	}
}
