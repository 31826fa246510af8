using Xunit;

public class GiftCodeTests
{
	const string Gift = "PVPCanvas/giftRedeem/";

	[Fact]
	public void ACodeIsCheckedRedeemedOnceAndARefusalLocksTheButton()
	{
		using var game = new TestGame();
		PlayerData p = PvpGame.Enter(game, "礼包侠");
		// A malformed code is refused without opening the loading panel.
		game.Run("type " + Gift + "activationCodeInputField WULINWELCOME", "click " + Gift + "activateConfirmButton");
		Assert.Contains(Gift + "activateErrorText: 礼包码有误", game.Show());
		Assert.False(game.Host.Find(Gift + "loadingPanel").activeSelf);

		game.Run("type " + Gift + "activationCodeInputField WULINWELCOME2024", "click " + Gift + "activateConfirmButton");
		Assert.Contains(Gift + "loadingPanel/loadingText: <color=#89FD90>兑换成功!</color>", game.Show());
		Assert.Equal(new[] { "1" }, p.redeemedGiftIds);
		// The success panel closes on its own within two seconds.
		game.Run("wait 2");
		Assert.False(game.Host.Find(Gift + "loadingPanel").activeSelf);

		// Again: the server says it was redeemed already; the refusal locks the button for ten seconds.
		game.Run("click " + Gift + "activateConfirmButton");
		string shown = game.Show();
		Assert.Contains(Gift + "loadingPanel/loadingText: <color=#ff0000>兑换失败</color>", shown);
		Assert.Contains(Gift + "activateConfirmButton: 等待(10)", shown);
		// Five seconds into the ten-second lock the button still refuses clicks; after ten it
		// reads 确认 again.
		Assert.Contains("not interactable", game.Run("wait 5", "click " + Gift + "activateConfirmButton"));
		game.Run("wait 5");
		Assert.Contains(Gift + "activateConfirmButton: 确认", game.Show());
		Assert.Equal(new[] { "1" }, p.redeemedGiftIds);

		// An unknown code of this form is refused by the server with the same lock.
		game.Run("type " + Gift + "activationCodeInputField NOSUCHGIFTCODE00", "click " + Gift + "activateConfirmButton");
		Assert.Contains(Gift + "activateConfirmButton: 等待(10)", game.Show());
	}
}
