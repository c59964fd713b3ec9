/*
 * Boots the game and checks the widget controller through clicks. The title screen is built with
 * its start button under middle. The notice replaces the title screen and hands back to it. The
 * item and gift dialogs run their ok action and close. The top bar follows coin changes, and
 * return empties the widget queue down to the title.
 */
using UnityEngine;
using Xunit;
using static GameHost;

public class UITests
{
	[Fact]
	public void TheTitleScreenIsBuiltFromItsPrefabAndItsNoticeReturnsToIt()
	{
		GameHost.Boot();
		KIndexWidget index = Open<KIndexWidget>();
		Assert.NotNull(index);
		GameObject start = index.GetGOById("startButton");
		Assert.Equal("开始游戏", start.GetComponent<KNGUIButton>().label.label.text);
		Assert.Same(index.middle, start.transform.parent);

		GameHost.Click("noticeButton");
		Assert.Null(Open<KIndexWidget>());
		// Leaving through the notice sets KIndexWidget.clickNotice, and confirming rebuilds the
		// title as the current widget.
		Assert.True(KIndexWidget.clickNotice);
		Assert.NotNull(Open<KNoticeWidget>());

		GameHost.Click("confirmButton");
		Assert.Null(Open<KNoticeWidget>());
		Assert.NotNull(Open<KIndexWidget>());
		Assert.Same(Open<KIndexWidget>(), KNGUIController.Instance.currWidget);
	}

	[Fact]
	public void AnItemDialogShowsItsItemsCallsItsOkActionOnceAndOpensAgainAfterwards()
	{
		GameHost.Boot();
		int oks = 0;
		KNGUIController.Instance.OpenItemDialog(() => oks++, 2, "coinPack2", "x100", "stonePack2", "x2");
		// The second dialog is opened while the first is still pending; only the first's contents
		// are shown.
		KNGUIController.Instance.OpenItemDialog(() => oks += 10, 1, "coinPack2", "x5");
		Engine.Run(0.5f);
		KItemDialogWidget dialog = Open<KItemDialogWidget>();
		Assert.Equal("x100", dialog.GetGOById("nameLabel1").GetComponent<UILabel>().text);
		Assert.True(dialog.GetGOById("item2").activeSelf);
		Assert.False(dialog.GetGOById("item3").activeSelf);

		GameHost.Click("okButton");
		// 1 and not 11 shows that only the first dialog's action ran, and the ok closes the dialog
		// without showing the second one.
		Assert.Equal(1, oks);
		Assert.Null(Open<KItemDialogWidget>());

		KNGUIController.Instance.OpenItemDialog(() => oks++, 1, "coinPack2", "x5");
		Engine.Run(0.5f);
		Assert.Equal("x5", Open<KItemDialogWidget>().GetGOById("nameLabel1").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AGiftDialogShowsItsDefaultTitleAndCallsItsOkAction()
	{
		GameHost.Boot();
		bool ok = false;
		KNGUIController.Instance.OpenGetGiftDialog("送你100银币", () => ok = true);
		Engine.Run(0.5f);
		Assert.Equal("领取", Open<KGetGiftDialogWidget>().GetGOById("buttonTitle").GetComponent<UILabel>().text);
		GameHost.Click("okButton");
		Assert.True(ok);
		Assert.Null(Open<KGetGiftDialogWidget>());
	}

	[Fact]
	public void TheMainScreensTopBarFollowsTheCoinsAndItsReturnGoesBackToTheTitle()
	{
		GameHost.Boot();
		GameHost.Click("startButton");
		GameHost.Click("getButton");
		// The sign-in may or may not open an item dialog, so it is dismissed only when present.
		if (Open<KItemDialogWidget>() != null)
			GameHost.Click("okButton");
		UILabel coins = Open<KTopWidget>().GetGOById("coinLabel").GetComponent<UILabel>();
		Assert.Equal(KGameState.Coin.ToString(), coins.text);
		KGameState.Coin += 100;
		// The label catches up only after a frame runs; the 100 coins are taken back afterwards.
		Engine.Frame();
		Assert.Equal(KGameState.Coin.ToString(), coins.text);
		KGameState.Coin -= 100;

		GameHost.Click("returnButton");
		Assert.Null(Open<KMainWidget>());
		Assert.Null(Open<KTopWidget>());
		Assert.NotNull(Open<KIndexWidget>());
		// Returning leaves only the title widget in the controller's queue.
		Assert.Equal(new object[] { "KIndexWidget" }, KNGUIController.Instance.widgetQueue.ToArray());
	}
}
