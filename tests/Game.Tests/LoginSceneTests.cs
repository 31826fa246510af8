using Xunit;

public class LoginSceneTests
{
	[Fact]
	public void StartingShowsTheAnnouncementAndConfirmingLogsAStoredAccountIn()
	{
		using var game = new TestGame();
		game.SignUp("device-start", "device-startpsw");
		game.Start();
		Assert.Equal("event:/Music/Denglu", FMODUnity.RuntimeManager.Playing);
		game.Run("wait 3");
		Assert.Contains("Preload/announcementPanel/announcementText: 欢迎来到江湖!\\n本服务器为本地测试服。", game.Show());
		Assert.Contains("Preload/versionText: V1.0", game.Show());
		game.Run("click Preload/announcementPanel/announcementConfirmButotn", "wait 1");
		Assert.Contains("连接成功", game.Show());
		game.Run("wait 2");
		Assert.Contains("CharCreation/charCreationView/nameInputField [input]:", game.Show());
	}
}
