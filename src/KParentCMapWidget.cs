/*
 * Runs a level-select screen where each normal level is a card in a wrapping three-slot carousel
 * (left, front, right), with indicator dots, player models and start and return buttons on a
 * bottom bar. Open builds it in a fixed order: InitMap splits the level list, then the dots and
 * cards are sized from it and InitActive places the cards. Swipes enter DragMove and end, through
 * chained tweens, in MoveEnd; clicking the front card flips it between its normal and difficult
 * level. The shared canMove flag blocks input while a tween runs, and KLevelManager.loadLevelName
 * carries the choice to ClickStart, StartCallback and Update, which start the level.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;

public class KParentCMapWidget : KNGUIWidget
{
    public enum MoveType
    {
        LeftToRight = 1,
        RightToFront,
        FrontToLeft
    }

    public static KParentCMapWidget Instance;
    /// <summary>
    /// Input lock: cleared when a swipe, flip or start begins, and set again only by the tween
    /// callbacks (MoveEnd, CanMove) or by OpenCompleted.
    /// </summary>
    public bool canMove;
    /// <summary>
    /// True only when there are at least two cards; InitActive leaves it false for a single card,
    /// so DragMove does nothing.
    /// </summary>
    private bool _needMove;
    private KTopWidget _tw;
    private KLevel[] _levels;
    /// <summary>
    /// Difficult levels, paired with _levels by position, so _diffLevels[i] must exist for every
    /// normal index i.
    /// </summary>
    private KLevel[] _diffLevels;

    private KBottomWidget _bw;
    private GameObject _hand;
    private KSelectPointItem[] _points;
    private KParentMapItem[] _parentMapItems;
    private Transform _fatherAnchor, _childAnchor1, _childAnchor2;
    #region 位置，角度，转换的相关变量
    private float _inGameTS;
    private bool _inGame;
    private Vector3 _leftScale;
    private Vector3 _frontScale;
    private Vector3 _rightScale;
    private Vector3 _pointEndPos;
    private Vector3 _leftPosition;
    private Vector3 _pointStartPos;
    private Vector3 _frontPosition;
    private Vector3 _rightPosition;
    private Vector3 _toLeftPosition;
    private Vector3 _toRightPosition;
    private Quaternion _leftRotation;
    private Quaternion _rightRotation;
    private Quaternion _frontRotation;
    private Quaternion _toLeftRotation;
    private Quaternion _toRightRotation;
    #endregion
    /// <summary>
    /// leftnow and rightnow hold the card that slides into the far side slot during a swipe, and
    /// the Active callbacks show it.
    /// </summary>
    private int leftnow = -1;
    private int rightnow = -1;
    /// <summary>
    /// Index of the neighbour card that is coming to the front during a swipe.
    /// </summary>
    private int _leftIndex = -1;
    private int _rightIndex = -1;
    private int _currentIndex = -1;
    /// <summary>
    /// The three cards that SetActive keeps visible after a swipe: new front, left and right.
    /// </summary>
    private int _nowLevelIndex = -1;
    private int _leftLevelIndex = -1;
    private int _rightLevelIndex = -1;

    /// <summary>
    /// The bottom widget must exist before ShowLife. InitMap has to run before CreatePoints and
    /// CreateMapItem because both size themselves from _levels, and CreateMapItem ends by placing
    /// the cards through InitActive.
    /// </summary>
    public override void Open()
    {
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;

        base.Open();
        _bw.ShowLife();
        InitMap();
        CreatePoints();
        CreateMapItem();
        CreatePlayerModel();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        //显示提示 
        if (KNGUIConfigs.hasEndParent && !KNGUIConfigs.hasShowParentMapGuide)
        {
            // The guide hand is shown once, after the first parent stage has been finished; while
            // it is visible DragMove refuses to swipe, until ClickChange hides it.
            CreateHand();
            KNGUIConfigs.hasShowParentMapGuide = true;
        }
        canMove = true;
        UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        UIEventListener.Get(_bw.startButton).onClick += ClickStart;
    }

    /// <summary>
    /// Swipes the carousel by one card, wrapping at both ends. A left swipe sends the front card to
    /// the left slot, brings its right neighbour to the front and slides the next card into the
    /// right slot; a right swipe mirrors this. Example with 4 cards and _currentIndex 3, swiping
    /// left: the front card is 0, card 1 fills the right slot and card 2 is hidden.
    /// </summary>
    public void DragMove(bool left)
    {
        if (!_needMove)
            return;
        if (!canMove)
            return;
        //如果卡片切换过来了 就不能再主动切换
        if (_hand && _hand.activeSelf)
            return;
        canMove = false;
        if (left)//按照需求面板 先判断左滑动 的行为
        {
            // The outgoing card loses 10 depth here and 10 more in SetActive, 20 in total, the
            // same offset InitActive gives every back card.
            Tweener t = HOTween.To(_parentMapItems[_currentIndex].transform, 0.2f, new TweenParms()
                .Prop("localPosition", _leftPosition)
                .Prop("localScale", _leftScale)
                .Prop("localRotation", _leftRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(SetActive)
                );

            ChangeDepths(_parentMapItems[_currentIndex].transform, -10);
            _leftLevelIndex = _currentIndex;
            // Wraps past the last card to card 0.
            _rightIndex = _currentIndex == _parentMapItems.Length - 1 ? 0 : _currentIndex + 1;
            // A near-instant tween snaps the incoming card into the right slot; its completion
            // starts the two-step path out to _toRightPosition and then to the front.
            Tweener t1 = HOTween.To(_parentMapItems[_rightIndex].transform, 0.01f, new TweenParms()
                .Prop("localPosition", _rightPosition)
                .Prop("localScale", _rightScale)
                .Prop("localRotation", _rightRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(FrontToLeft)
                );

            _nowLevelIndex = _rightIndex;
            // The card after the new front, wrapping again, becomes the new right-hand neighbour.
            rightnow = _rightIndex == _parentMapItems.Length - 1 ? 0 : _rightIndex + 1;
            _rightLevelIndex = rightnow;
            Tweener t2 = HOTween.To(_parentMapItems[rightnow].transform, 0.2f, new TweenParms()
                .Prop("localPosition", _rightPosition)
                .Prop("localScale", _rightScale)
                .Prop("localRotation", _rightRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(FrontToLeftActive)
                );

            // Adds back the 20 depth that InitActive or an earlier swipe took from this card, so
            // it draws above the others at the front.
            ChangeDepths(_parentMapItems[_rightIndex].transform, 20);
        }
        else
        {
            Tweener t = HOTween.To(_parentMapItems[_currentIndex].transform, 0.2f, new TweenParms()
                .Prop("localPosition", _rightPosition)
                .Prop("localScale", _rightScale)
                .Prop("localRotation", _rightRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(SetActive)
                );

            ChangeDepths(_parentMapItems[_currentIndex].transform, -10);
            _rightLevelIndex = _currentIndex;
            // Wraps before card 0 to the last card.
            _leftIndex = _currentIndex == 0 ? _parentMapItems.Length - 1 : _currentIndex - 1;
            Tweener t1 = HOTween.To(_parentMapItems[_leftIndex].transform, 0.01f, new TweenParms()
                .Prop("localPosition", _leftPosition)
                .Prop("localScale", _leftScale)
                .Prop("localRotation", _leftRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(FrontToRight)
                );

            _nowLevelIndex = _leftIndex;
            // The card before the new front, wrapping, becomes the new left-hand neighbour.
            leftnow = _leftIndex == 0 ? _parentMapItems.Length - 1 : _leftIndex - 1;
            _leftLevelIndex = leftnow;
            Tweener t2 = HOTween.To(_parentMapItems[leftnow].transform, 0.2f, new TweenParms()
                .Prop("localPosition", _leftPosition)
                .Prop("localScale", _leftScale)
                .Prop("localRotation", _leftRotation)
                .Ease(EaseType.EaseInOutSine)
                .OnComplete(FrontToRightActive)
                );

            ChangeDepths(_parentMapItems[_leftIndex].transform, 20);
        }
    }

    private void FrontToRightActive()
    {
        _parentMapItems[leftnow].gameObject.SetActive(true);
    }

    private void FrontToLeftActive()
    {
        _parentMapItems[rightnow].gameObject.SetActive(true);
    }

    /// <summary>
    /// Step one for a card arriving from the right: it swings outward to x 300 with a tilt before
    /// RightToFront moves it to the centre.
    /// </summary>
    private void FrontToLeft()
    {
        Tweener t = HOTween.To(_parentMapItems[_rightIndex].transform, 0.2f, new TweenParms()
            .Prop("localPosition", _toRightPosition)
            .Prop("localRotation", _toRightRotation)
            .Ease(EaseType.Linear)
            .OnComplete(RightToFront)
            );

        (_parentMapItems[_rightIndex].gameObject).SetActive(true);
    }

    private void RightToFront()
    {
        Tweener t = HOTween.To(_parentMapItems[_rightIndex].transform, 0.2f, new TweenParms()
            .Prop("localPosition", _frontPosition)
            .Prop("localScale", _frontScale)
            .Prop("localRotation", _frontRotation)
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(MoveEnd)
            );

        // _currentIndex changes only here, more than 0.2 s after the swipe began, so SetActive,
        // which runs when the 0.2 s tweens finish, still sees the outgoing card.
        _currentIndex = _rightIndex;
    }

    private void FrontToRight()
    {
        // Mirror of FrontToLeft for a card arriving from the left, swinging out to x -300 first.
        Tweener t = HOTween.To(_parentMapItems[_leftIndex].transform, 0.2f, new TweenParms()
            .Prop("localPosition", _toLeftPosition)
            .Prop("localRotation", _toLeftRotation)
            .Ease(EaseType.Linear)
            .OnComplete(LeftToFront)
            );

        _parentMapItems[_leftIndex].gameObject.SetActive(true);
    }

    private void LeftToFront()
    {
        Tweener t = HOTween.To(_parentMapItems[_leftIndex].transform, 0.2f, new TweenParms()
            .Prop("localPosition", _frontPosition)
            .Prop("localScale", _frontScale)
            .Prop("localRotation", _frontRotation)
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(MoveEnd)
            );

        _currentIndex = _leftIndex;
    }

    /// <summary>
    /// Ends a swipe: moves the dot highlight, unlocks input, leaves only the front card clickable
    /// and, if its level (normal or difficult, by the card's face) is playable, makes it the level
    /// to load.
    /// </summary>
    private void MoveEnd()
    {
        SelectPoint(_currentIndex);
        canMove = true;
        SetCollider(_currentIndex);
        KLevel cur = _parentMapItems[_currentIndex].isDifficult ? _diffLevels[_currentIndex] : _levels[_currentIndex];
        // Index 0 counts as unlocked even when its level says otherwise.
        if (cur.unLocked || _currentIndex == 0)
        {
            KLevelManager.Instance.loadLevelName = cur.name;
        }
    }

    /// <summary>
    /// Runs when the outgoing card reaches its side slot and hides every card except the three now
    /// on show.
    /// </summary>
    private void SetActive()
    {
        ChangeDepths(_parentMapItems[_currentIndex].transform, -10);
        for (int i = 0; i < _parentMapItems.Length; i++)
        {
            if (i != _nowLevelIndex && i != _leftLevelIndex && i != _rightLevelIndex)
            {
                _parentMapItems[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shifts the NGUI draw depth of every UIWidget under the card by the given amount; the offsets
    /// add up across calls, so each negative shift needs a matching positive one later.
    /// </summary>
    private void ChangeDepths(Transform target, int depth)
    {
        UIWidget[] ws = target.GetComponentsInChildren<UIWidget>();
        if (ws != null && ws.Length > 0)
        {
            for (int i = 0; i < ws.Length; i++)
            {
                ws[i].depth += depth;
            }
        }

    }

    /// <summary>
    /// 控制卡片可以切换
    /// </summary>
    /// <param name="index"></param>
    private void SetCollider(int index)
    {
        for (int i = 0; i < _parentMapItems.Length; i++)
        {
            _parentMapItems[i].changeButton.GetComponent<BoxCollider>().enabled = (i == index);
        }
    }

    /// <summary>
    /// 创建关卡地图item
    /// </summary>
    private void CreateMapItem()
    {
        // Builds one card per normal level, showing its normal face, and chooses the starting card
        // from the last chosen level name.
        if (_levels.Length > 0 && _levels != null)
        {
            _parentMapItems = new KParentMapItem[_levels.Length];
            for (int i = 0; i < _levels.Length; i++)
            {
                KParentMapItem mapItem = KNGUIController.Instance.CreateWidget("KParentMapItem", false, true) as KParentMapItem;
                // starRewards must hold at least three entries: the first gives the material icon
                // and the third the count shown on the card.
                string mat = KNGUIUtils.GetMatIconById(KUtils.ToInt(_levels[i].starRewards[0].id));
                mapItem.InitMap(_levels[i].iconName, _levels[i].description, mat, _levels[i].degreeOfDifficulty, _levels[i].starRewards[2].count);
                mapItem.name = _levels[i].levelName;
                _parentMapItems[i] = mapItem;
                UIEventListener.Get(mapItem.changeButton).onClick += ClickChange;
                mapItem.transform.parent = this.transform;
                // The search stops once a match above index 0 is found; a match at index 0 or no
                // match leaves it at 0.
                if (_currentIndex == 0 || _currentIndex == -1)
                {
                    _currentIndex = KLevelManager.Instance.loadLevelName.Equals(_levels[i].name) ? i : 0;
                    #region 上次选择的是困难的地图 进入时显示
                    // If the last loaded level is the difficult pair of card i, that card starts
                    // as current and turned to its difficult face.
                    if (KLevelManager.Instance.loadLevel.name.Equals(_diffLevels[i].name))
                    {
                        _currentIndex = i;
                        _parentMapItems[i].isDifficult = true;
                        string diffMat = KNGUIUtils.GetMatIconById(KUtils.ToInt(_diffLevels[i].starRewards[0].id));
                        _parentMapItems[i].ChangeMap(_parentMapItems[i].isDifficult, _diffLevels[i].iconName, _diffLevels[i].description, diffMat, _diffLevels[i].degreeOfDifficulty, _diffLevels[i].starRewards[2].count);
                    }
                    #endregion
                }
            }
            #region 上次的关卡做过调整
            // When the loaded level matches neither face of card 0, the stored level name falls
            // back to the first normal level.
            if (_currentIndex == 0 && !(KLevelManager.Instance.loadLevel.name.Equals(_levels[_currentIndex].name)) && !(KLevelManager.Instance.loadLevel.name.Equals(_diffLevels[_currentIndex].name)))
            {
                KLevelManager.Instance.loadLevelName = _levels[0].name;
            }
            #endregion
            //设置卡片上的按钮是否能用
            SetCollider(_currentIndex);

        }
        InitActive();
    }

    /// <summary>
    /// Places cards for the starting state: the current card at the front, its neighbours
    /// (wrapping) in the side slots and the rest hidden. Example with 5 cards: current 0 gives left
    /// 4 and right 1; current 4 gives left 3 and right 0.
    /// </summary>
    private void InitActive()
    {
        SelectPoint(_currentIndex);
        // A single card is just placed at the front and swiping stays disabled.
        if (_parentMapItems.Length == 1)
        {
            _parentMapItems[0].transform.localPosition = _frontPosition;
            _needMove = false;
            return;
        }
        for (int i = 0; i < _parentMapItems.Length; i++)
        {
            if (i != _currentIndex)
            {
                // Back cards start 20 depth lower so the front card draws over them; DragMove's
                // +20 and -10 shifts rely on this baseline.
                ChangeDepths(_parentMapItems[i].transform, -20);
            }
            _parentMapItems[i].gameObject.SetActive(false);
        }

        SetTransform(_parentMapItems[_currentIndex].transform, _frontPosition, _frontRotation, _frontScale, true);
        if (_currentIndex != 0 && _currentIndex != _parentMapItems.Length - 1)
        {
            SetTransform(_parentMapItems[_currentIndex - 1].transform, _leftPosition, _leftRotation, _leftScale, true);
            SetTransform(_parentMapItems[_currentIndex + 1].transform, _rightPosition, _rightRotation, _rightScale, true);
        }
        else
        {
            int left = _currentIndex == 0 ? _parentMapItems.Length - 1 : _currentIndex - 1;
            SetTransform(_parentMapItems[left].transform, _leftPosition, _leftRotation, _leftScale, true);
            int right = _currentIndex == 0 ? _currentIndex + 1 : 0;
            SetTransform(_parentMapItems[right].transform, _rightPosition, _rightRotation, _rightScale, true);
        }

        _needMove = true;
    }

    private void SetTransform(Transform target, Vector3 position, Quaternion rotation, Vector3 scale, bool active)
    {
        target.localPosition = position;
        target.localRotation = rotation;
        target.localScale = scale;
        target.gameObject.SetActive(active);
    }

    /// <summary>
    /// Splits the manager's level list by name length: names as long as "World0-00" are normal
    /// levels and names one character longer are difficult ones. The original order is kept, which
    /// is what pairs _levels[i] with _diffLevels[i].
    /// </summary>
    private void InitMap()
    {
        if (KLevelManager.Instance)
        {
            List<KLevel> normals = new List<KLevel>();
            List<KLevel> difs = new List<KLevel>();
            for (int i = 0; i < KLevelManager.Instance.levels.Length; i++)
            {
                if (KLevelManager.Instance.levels[i].name.Length == "World0-00".Length)
                {
                    normals.Add(KLevelManager.Instance.levels[i]);
                }
                if (KLevelManager.Instance.levels[i].name.Length == "World0-000".Length)
                {
                    difs.Add(KLevelManager.Instance.levels[i]);

                }
            }
            _levels = normals.ToArray();
            _diffLevels = difs.ToArray();
        }
    }

    private void CreatePlayerModel()
    {
        // Picks the model group the selected player belongs to; only the 11 to 13 group fills the
        // third slot, and a player outside every group leaves all slots null so no model is made.
        string[] playerIndexArray = new string[3];
        if (KUser.selectPlayer.Equals("Player_01") || KUser.selectPlayer.Equals("Player_02"))
        {
            playerIndexArray[0] = "Player_01";
            playerIndexArray[1] = "Player_02";
        }
        else if (KUser.selectPlayer.Equals("Player_03") || KUser.selectPlayer.Equals("Player_04"))
        {
            playerIndexArray[0] = "Player_03";
            playerIndexArray[1] = "Player_04";
        }
        else if (KUser.selectPlayer.Equals("Player_05") || KUser.selectPlayer.Equals("Player_06"))
        {
            playerIndexArray[0] = "Player_05";
            playerIndexArray[1] = "Player_06";
        }
        else if (KUser.selectPlayer.Equals("Player_07") || KUser.selectPlayer.Equals("Player_08"))
        {
            playerIndexArray[0] = "Player_07";
            playerIndexArray[1] = "Player_08";
        }
        else if (KUser.selectPlayer.Equals("Player_11") || KUser.selectPlayer.Equals("Player_12") || KUser.selectPlayer.Equals("Player_13"))
        {
            playerIndexArray[0] = "Player_11";
            playerIndexArray[1] = "Player_12";
            playerIndexArray[2] = "Player_13";
        }
        else if (KUser.selectPlayer.Equals("Player_09") || KUser.selectPlayer.Equals("Player_10"))
        {
            playerIndexArray[0] = "Player_09";
            playerIndexArray[1] = "Player_10";
        }
        Vector3 rotation = new Vector3(0, 180, 0);
        Vector3 scale = new Vector3(80, 80, 80);
        Vector3 fatherPos = new Vector3(0, 100, -100);
        // Each model goes under its own anchor with the same local position, rotation and scale;
        // the anchors are looked up in OnEnable.
        if (playerIndexArray[0] != null)
        {
            Transform father = KPlayerManager.Instance.GetPlayerModelWithAdvance(playerIndexArray[0].ToString(), -1).transform;
            Transform fatherModel = KNGUIUtils.ChangeTransform(father, fatherPos, rotation, scale, _fatherAnchor);
        }
        if (playerIndexArray[1] != null)
        {
            Transform father1 = KPlayerManager.Instance.GetPlayerModelWithAdvance(playerIndexArray[1].ToString(), -1).transform;
            Transform fatherModel1 = KNGUIUtils.ChangeTransform(father1, fatherPos, rotation, scale, _childAnchor1);
        }
        if (playerIndexArray[2] != null)
        {
            Transform father2 = KPlayerManager.Instance.GetPlayerModelWithAdvance(playerIndexArray[2].ToString(), -1).transform;
            Transform fatherModel2 = KNGUIUtils.ChangeTransform(father2, fatherPos, rotation, scale, _childAnchor2);
        }
    }

    /// <summary>
    /// 创建关卡选择点
    /// </summary>
    private void CreatePoints()
    {
        // Lays the dots evenly from x -40 to x 40. With 5 levels the step is 80 / 4 = 20, giving
        // -40, -20, 0, 20, 40; with 2 levels the step is 40, giving -40 and 0.
        if (_levels == null || _levels.Length == 0)
            return;
        _points = new KSelectPointItem[_levels.Length];
        float offset = 0;
        // Dividing by 2 for one or two levels avoids a zero divisor when there is one level and
        // keeps two dots close together.
        if (_levels.Length <= 2)
        {
            offset = (_pointEndPos.x - _pointStartPos.x) / ((float)2);
        }
        else
        {
            offset = (_pointEndPos.x - _pointStartPos.x) / ((float)(_levels.Length - 1));
        }
        for (int i = 0; i < _levels.Length; i++)
        {
            Vector3 pos = _pointStartPos;
            KSelectPointItem point = KNGUIController.Instance.CreateWidget("KSelectPointItem", false, true) as KSelectPointItem;
            point.transform.parent = this.transform;
            point.transform.localScale = new Vector3(1, 1, 1);
            pos.x += i * offset;
            point.transform.localPosition = pos;
            _points[i] = point;
        }
        //只有一个关卡时放在中间
        if (_levels.Length == 1)
        {
            // One dot is moved from -40 by one step of 40, to the centre at x 0.
            Vector3 pos = _pointStartPos;
            pos.x += offset;
            _points[0].transform.localPosition = pos;
        }
    }

    private void CreateHand()
    {
        string guideText = "点击卡牌,即可切换关卡难度，少年赶快来挑战吧！";
        // Puts the guide hand on the current front card and opens the guide text with it.
        if (_parentMapItems[_currentIndex].gameObject != null)
        {
            _hand = KNGUIUtils.AddHand(_parentMapItems[_currentIndex].gameObject, 30, -35, 90, 113);
            KNGUIController.Instance.OpenGameGuide(guideText, true, false, null);
        }
    }

    private void HideHand()
    {
        if (_hand)
        {
            _hand.SetActive(false);
        }
    }

    private void SelectPoint(int index)
    {
        if (_points == null || _points.Length == 0)
            return;
        for (int i = 0; i < _points.Length; i++)
        {
            _points[i].SetSelect(i == index);
            // The locked look of a dot follows the normal level only; dot 0 always looks unlocked.
            _points[i].SetUnLock(_levels[i].unLocked || (i == 0));
        }
    }

    private void BuyLevel()
    {
        //防止误触
        if (KNGUIController.Instance.selectDialogWidget != null)
            KNGUIController.Instance.selectDialogWidget = null;
        KUINetwork.Callback += BuyCallback;
    }

    private void BuyCallback(bool result)
    {
        //只轮训一次
        KUINetwork.Callback -= BuyCallback;
        if (result)
        {

        }
    }

    private void ClickBuyLevel(GameObject button)
    {
        if (!canMove)
            return;
    }

    /// <summary>
    /// 翻卡牌之后的调用
    /// </summary>
    private void Move()
    {
        // Runs while the card is edge-on at 90 degrees: it swaps the card to the level of its new
        // face, then turns it back to face the viewer, so the swap cannot be seen.
        KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "clickLevelCard") as AudioClip);
        KLevel l = _parentMapItems[_currentIndex].isDifficult ? _diffLevels[_currentIndex] : _levels[_currentIndex];
        // Same rule as MoveEnd: only an unlocked level, or the first card, becomes the level to
        // load.
        if (l.unLocked || _currentIndex == 0)
        {
            KLevelManager.Instance.loadLevelName = l.name;
        }
        string mat = KNGUIUtils.GetMatIconById(KUtils.ToInt(l.starRewards[0].id));
        _parentMapItems[_currentIndex].ChangeMap(_parentMapItems[_currentIndex].isDifficult, l.iconName, l.description, mat, l.degreeOfDifficulty, l.starRewards[2].count);

        Tweener t = HOTween.To(_parentMapItems[_currentIndex].transform, 0.2f, new TweenParms()
            .Prop("localRotation", Quaternion.Euler(new Vector3(0, 0, 0)))
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(CanMove)
            );
    }

    private void CanMove()
    {
        canMove = true;
    }

    /// <summary>
    /// 正反面切换
    /// </summary>
    /// <param name="button"></param>
    private void ClickChange(GameObject button)
    {
        // Flips the front card between its normal and difficult levels in two quarter turns (0 to
        // 90 here, back to 0 in Move), with canMove locked until CanMove runs.
        if (!canMove)
            return;
        canMove = false;
        if (_hand && _hand.activeSelf)
        {
            HideHand();
        }
        // The face is toggled before the tween, so Move reads the new face.
        _parentMapItems[_currentIndex].isDifficult =
            !_parentMapItems[_currentIndex].isDifficult;
        Tweener t = HOTween.To(_parentMapItems[_currentIndex].transform, 0.2f, new TweenParms()
            .Prop("localRotation", Quaternion.Euler(new Vector3(0, 90, 0)))
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(Move)
            );

    }

    /// <summary>
    /// Starts the chosen level after a server round trip. The chosen face's level must be unlocked
    /// unless it is the first card.
    /// </summary>
    private void ClickStart(GameObject button)
    {
        if (!canMove)
            return;
        KLevel sel = _parentMapItems[_currentIndex].isDifficult ? _diffLevels[_currentIndex] : _levels[_currentIndex];
        if (!sel.unLocked && _currentIndex != 0)
        {
            KNGUIController.Instance.OpenDialog("关卡未解锁，请选踢鸡关卡！", null, "知道了");
            return;
        }
        KAnimationEffectConfig.Instance.StartAnimationByName("buttonClick", button.gameObject.transform);
        KSoundManager.PlayAudio(KNGUIUtils.UISoundPath + "UIShake");
        KGameSource.Instance.PlayVoice(KUser.selectPlayer, "go");
        // Both buttons are unhooked until the reply, so a second click cannot send another
        // request; StartCallback hooks them back on failure.
        KUINetwork.Callback += StartCallback;
        UIEventListener.Get(_bw.startButton).onClick -= ClickStart;
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        KUINetwork.GameIn();

    }

    /// <summary>
    /// Handles the start reply once, then unsubscribes. On success it stamps the time that Update
    /// uses to close the screen and start the level, and shows a copy of the life label with the
    /// level's requiredLife.
    /// </summary>
    private void StartCallback(bool result)
    {
        KUINetwork.Callback -= StartCallback;
        if (result)
        {
            KGameEndWidget.tempLevel = KUser.userLevel;
            // Update reads any positive value here as "start pending".
            _inGameTS = Time.time;
            Transform loseLifeObj = KNGUIUtils.CreateModel(_bw.lifeLabel.gameObject, Vector3.zero, Vector3.zero, Vector3.one, _bw.lifeLabel.transform);
            loseLifeObj.parent = _bw.life;
            //得到loseLifeObj 对象中的UILabel组件
            loseLifeObj.GetComponent<UILabel>().text = "+" + KLevelManager.Instance.loadLevel.requiredLife;
            KAnimationEffectConfig.Instance.StartAnimationByName("lifeLose", _bw.life);
            KSoundManager.PlayAudio(Resources.Load(KNGUIUtils.UISoundPath + "feeder_Minus") as AudioClip);
        }
        else
        {
            // On failure the buttons are hooked again so the player can retry.
            UIEventListener.Get(_bw.startButton).onClick += ClickStart;
            UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
        }
    }

    /// <summary>
    /// Unhooks the bottom bar buttons before closing the bar and the top widget that Open created.
    /// </summary>
    public override void Close()
    {
        UIEventListener.Get(_bw.returnButton).onClick -= ClickReturn;
        UIEventListener.Get(_bw.startButton).onClick -= ClickStart;
        _bw.Close();
        _tw.Close();
        base.Close();
    }

    /// <summary>
    /// Sets the static Instance and the carousel layout: the front slot at (0, 100) with scale 1,
    /// side slots at x ±140 with scale 0.8 and a ±25 degree turn, and swing-out points at x ±300
    /// with a tilt, used by cards on their way to the front.
    /// </summary>
    void Awake()
    {
        Instance = this;
        _frontScale = new Vector3(1f, 1f, 1f);
        _leftScale = new Vector3(0.8f, 0.8f, 0.8f);
        _rightScale = new Vector3(0.8f, 0.8f, 0.8f);
        _frontPosition = new Vector3(0, 100, 0);
        _leftPosition = new Vector3(-140, 100, 0);
        _rightPosition = new Vector3(140, 100, 0);
        _toLeftPosition = new Vector3(-300, 100, 0);
        _toRightPosition = new Vector3(300, 100, 0);
        _leftRotation = Quaternion.Euler(new Vector3(2, 25, 5));
        _frontRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        _rightRotation = Quaternion.Euler(new Vector3(2, -25, -5));
        _toLeftRotation = Quaternion.Euler(new Vector3(-15, 0, 15));
        _toRightRotation = Quaternion.Euler(new Vector3(15, 0, -15));
        _pointEndPos= new Vector3(40, -200, 0);
        _pointStartPos = new Vector3(-40, -200, 0);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The model anchors are child objects found by name; CreatePlayerModel parents the models
        // to them.
        _fatherAnchor = transform.Find("fatherAnchor");
        _childAnchor1 = transform.Find("childAnchor1");
        _childAnchor2 = transform.Find("childAnchor2");
    }

    /// <summary>
    /// After a successful start: more than 1.1 s later the screen closes, and once more than 1.4 s
    /// have passed the level is started.
    /// </summary>
    void Update()
    {
        if (_inGameTS > 0)
        {
            if (!_inGame && Time.time - _inGameTS > 1.1f)
            {
                _inGame = true;
                Close();
            }
            else if (_inGame && Time.time - _inGameTS > 1.4f)
            {
                //关闭后进入关卡
                KLevelManager.Instance.StartLevel();
            }
        }
    }

}
