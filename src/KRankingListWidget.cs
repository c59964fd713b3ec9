/*
 * Builds a leaderboard screen. Open creates a bottom bar with the award button shown, fills the
 * grid with up to 50 ranking rows from KLeaderboard, and adds a separate highlighted row for the
 * local player. It then sets the level title texture and the score caption. OnEnable must have
 * cached the grid, title, label and parent transforms before Open runs. OpenCompleted subscribes
 * to the bottom bar's buttons, so it relies on Open having created _bw, and Close also closes that
 * bar so both widgets leave together.
 */
using UnityEngine;

public class KRankingListWidget : KNGUIWidget {

    private Transform _grid;
    private KBottomWidget _bw;
    private UITexture _title;
    private UILabel _scoreLabel;
    private Transform _myRankParent;
    
	// Use this for initialization
	public override void Open () {
        // The shared bottom bar is reused with its start button hidden and the rank award button
        // shown; a failed cast leaves _bw null and skips that setup.
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;
        if (_bw != null) {
            _bw.startButton.SetActive(false);
            _bw.ShowRankAward();
        }
        base.Open();
        if (KLeaderboard.Instance.ranking != null && KLeaderboard.Instance.ranking.Count > 0) {
            KShopPlayer[] playerlist = KShop.Instance.GetPlayers();
            // At most the first 50 entries become rows; with 12 entries the loop stops after i =
            // 11.
            for (int i = 0; i < 50 && i < KLeaderboard.Instance.ranking.Count; i++) {
                KLeaderboard.UserData ud = KLeaderboard.Instance.ranking[i];
                KRankingListItem item = KNGUIController.Instance.CreateWidget("KRankingListItem") as KRankingListItem;
                item.transform.parent = _grid;
                // Indices 0, 1 and 2 get a medal sprite instead of a rank number; every later
                // index shows i + 1, so index 3 reads 4.
                if (i == 0) {
                    item.medal.gameObject.SetActive(true);
                    item.medal.spriteName = "34";
                }
                else if (i == 1) {
                    item.medal.gameObject.SetActive(true);
                    item.medal.spriteName = "35";
                }
                else if (i == 2) {
                    item.medal.gameObject.SetActive(true);
                    item.medal.spriteName = "36";
                }
                else {
                    item.rankLabel.text = (i + 1).ToString();
                }
                // An entry with no user name is drawn as the local player: it takes myName and the
                // selected player's id as its avatar, so the icon loop below finds that player's
                // icon.
                if (KUtils.IsNullOrEmpty(ud.userName)) {
                    KShopPlayer player = KShop.Instance.GetPlayer(KUser.selectPlayer);
                    item.nameLabel.text = KLeaderboard.Instance.myName;
                    ud.avatarID = player.id;
                }
                else {
                    item.nameLabel.text = ud.userName;
                }
                item.scoreLabel.text = ud.highScore.ToString();
                // Every shop player whose id equals the entry's avatar id sets the rarity and
                // icon; with no match the row keeps the prefab's icons.
                for (int j = 0; j < playerlist.Length; j++) {
                    KShopPlayer ks = playerlist[j];
                    if (ks.id == ud.avatarID) {
                        KNGUIUtils.SetRarity(ref item.levelIcon, ks.rarityDescription);
                        KNGUIUtils.SetIcon(ref item.icon, ks.iconName, true);
                    }
                }
            }
            // Reposition lays out the newly parented rows, and it runs only when at least one
            // ranking entry exists.
            _grid.GetComponent<UIGrid>().Reposition();
        }
        CreateMyRanking();
        
        KNGUIUtils.SetTexture(ref _title, KLeaderboard.GetTitleIcon(KLeaderboard.Instance.myLevel), false);
        // The caption shows the leaderboard's myScore, while the player's own row shows
        // KUser.monthScore.
        _scoreLabel.text = "当前积分:" + KLeaderboard.Instance.myScore;
	}

    /// <summary>
    /// Adds addDepth to every UIWidget under target, the target included, so the subtree keeps its
    /// internal order while moving as a whole in draw order.
    /// </summary>
    private void AddWidgetDepth(Transform target, int addDepth) {
        UIWidget[] wc = target.GetComponentsInChildren<UIWidget>();
        if (wc.Length == 0 || wc == null)  {
            return;
        }
        foreach (UIWidget u in wc) {
            u.depth += addDepth;
        }
    }

    private void CreateMyRanking() {
        KRankingListItem item = KNGUIController.Instance.CreateWidget("KRankingListItem") as KRankingListItem;
        item.transform.parent = _myRankParent;
        item.name = "MyRank";
        // A tinted, partly transparent background sets this row apart; it is parented under
        // titleBg at a fixed local offset rather than placed in the grid.
        item.bg.color = new Color(253f/255, 238f/255, 46f/255, 225f/255);
        item.transform.localPosition = new Vector3(-13, -92, 0);
        int myIndex = KLeaderboard.Instance.GetMyIndex();
        item.nameLabel.text = KLeaderboard.Instance.myName;
        item.scoreLabel.text = KUser.monthScore.ToString();
        // Same medal rule as the list, applied to the index GetMyIndex reports.
        if (myIndex == 0) {
            item.medal.gameObject.SetActive(true);
            item.medal.spriteName = "34";
        }
        else if (myIndex == 1) {
            item.medal.gameObject.SetActive(true);
            item.medal.spriteName = "35";
        }
        else if (myIndex == 2) {
            item.medal.gameObject.SetActive(true);
            item.medal.spriteName = "36";
        }
        else {
            item.rankLabel.text = (myIndex + 1).ToString();
        }
        // Raising the row's widgets by 4 draws them above widgets of lower depth.
        AddWidgetDepth(item.transform, 4);
        KShopPlayer myPlayer = KShop.Instance.GetPlayer(KUser.selectPlayer);
        KNGUIUtils.SetIcon(ref item.icon, myPlayer.iconName, true);
        KNGUIUtils.SetRarity(ref item.levelIcon, myPlayer.rarityDescription);
    }

    public override void OpenCompleted() {
        base.OpenCompleted();
        // Handlers are attached here rather than in Open, so _bw must already exist.
        UIEventListener.Get(_bw.returnButton).onClick += new UIEventListener.VoidDelegate(ClickReturn);
        UIEventListener.Get(_bw.rankAwardButton).onClick += new UIEventListener.VoidDelegate(ClickAward);
    }

    public override void Close() {
        _bw.Close(); 
        base.Close();
    }

    void ClickAward(GameObject button) {
        // Closes this screen and its bottom bar before opening the ladder info widget.
        Close();
        KNGUIController.Instance.CreateWidget("KLadderInfoWidget");
    }

    public override void OnEnable() {
        base.OnEnable();
        // The first UIGrid found below this widget becomes the parent of all list rows.
        _grid = GetComponentInChildren<UIGrid>().transform;
		_title = transform.Find("bg/titleBg/title").GetComponent<UITexture>();
        _myRankParent = transform.Find("bg/titleBg");
        _scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>();
    }
}
