/*
 * Drives the title screen and the screens it opens through real taps, key presses and waits: the
 * settings toggles and reset, sending feedback and its history, the back key on each screen, and
 * the lobby's bulletin, items and message boxes. Each test starts with Boot and ends by checking
 * that the engine logged no errors.
 */
using System.Linq;
using Common;
using UnityEngine;
using Xunit;

// The title screen and what it opens: settings, feedback, help, the lobby hub, the back key and the
// message box.
public class ScreenTests : GameTest
{
	const string Login = "Login_UI/Camera/Anchor/Panel/";
	const string Tab1 = "Setting_UI/Camera/Anchor/Panel/Tab1/";
	const string Lobby = "Lobby_UI/Camera/Anchor/Panel/";

	[Fact]
	public void SettingsSaveSoundMusicAndQualityAndResetTheGame()
	{
		Boot();
		// The first pet's uid, read before the reset, later tells a new player apart from the old
		// one.
		int firstPet = Global.Host.holdPets[0].uid;
		Tap(Login + "Setting");
		RunUntil(() => Screen("Setting"));
		Assert.False(Find(Tab1 + "MuteSound").GetComponent<UIToggle>().value);
		Tap(Tab1 + "MuteSound");
		Tap(Tab1 + "MuteMusic");
		Tap(Tab1 + "PictureEffect");
		// The toggle and its checkmark change at once, while Global.MuteSound stays false.
		Assert.True(Find(Tab1 + "MuteSound").GetComponent<UIToggle>().value);
		Assert.NotNull(Find(Tab1 + "MuteSound/Checkmark"));
		Assert.False(Global.MuteSound);
		Assert.False(Global.MuteMusic);
		// PictureEffect stores quality 0; because the read defaults to 1, a missing key fails the
		// assert.
		Assert.Equal(0, PlayerPrefs.GetInt("__THE_CROODS_GAME__Quality", 1));

		Tap("Setting_UI/Camera/Anchor/Panel/Toggle2");
		// Switching to Toggle2 removes Tab1 and shows the bundle version on Tab2.
		Assert.Null(Find("Setting_UI/Camera/Anchor/Panel/Tab1"));
		Assert.Equal(CurrentBundleVersion.version, Label("Setting_UI/Camera/Anchor/Panel/Tab2/Version/Label"));
		Tap("Setting_UI/Camera/Anchor/Panel/Toggle1");

		// Reset asks first: Cancel keeps the save, OK deletes it and the next title screen makes a new player.
		Tap(Tab1 + "Reset");
		Tap("Setting_UI/Camera/Anchor/MessageBox/Sprite/Cancel");
		Assert.False(LgMessageBox.Visible);
		PlayerInfo saved;
		// ReadObjectFromCache returns 1 while a save exists, so Cancel has kept the save.
		Assert.Equal(1, AnalogServer.ReadObjectFromCache(out saved));
		Tap(Tab1 + "Reset");
		Tap("Setting_UI/Camera/Anchor/MessageBox/Sprite/OK");
		Assert.False(LgMessageBox.Visible);
		Tap("Setting_UI/Camera/Anchor/Panel/Close");
		RunUntil(() => Screen("Login"));
		// The title screen reached after the reset makes a new player with a new pet and writes
		// its save.
		Assert.NotEqual(firstPet, Global.Host.holdPets[0].uid);
		Assert.Equal(1, AnalogServer.ReadObjectFromCache(out saved));
		Assert.Equal(Global.Host.holdPets[0].uid, saved.holdPets[0].uid);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void FeedbackSendsALineAndShowsTheHistory()
	{
		Boot();
		Tap(Login + "Feedback");
		RunUntil(() => Screen("Feedback"));
		const string context = "Feedback_UI/Camera/Anchor/Panel/Context";
		var lines = Find(context).GetComponent<UITextList>().lines;
		Assert.Single(lines);
		// A line of only spaces is not sent, so the list stays at one line.
		Find(context + "/InputControl/Input").GetComponent<UIInput>().value = "   ";
		Tap("Feedback_UI/Camera/Anchor/Panel/Submit");
		Assert.Single(lines);
		Find(context + "/InputControl/Input").GetComponent<UIInput>().value = "More levels please";
		Tap("Feedback_UI/Camera/Anchor/Panel/Submit");
		Assert.Contains("More levels please", lines.Last());
		// A sent line is appended to the list and the input is cleared.
		Assert.Equal("", Label(context + "/InputControl/Input/Label"));
		// A second line within three seconds is refused.
		Find(context + "/InputControl/Input").GetComponent<UIInput>().value = "again";
		Tap("Feedback_UI/Camera/Anchor/Panel/Submit");
		Assert.DoesNotContain(lines, l => l.Contains("again"));
		// The player waits a moment for the line to reach the server before leaving.
		Wait(1f);

		Tap("Feedback_UI/Camera/Anchor/Panel/Close");
		RunUntil(() => Screen("Login"));
		Tap(Login + "Feedback");
		// Reopening loads the history again; the wait lasts until the list holds more than its
		// first line, and the sent line is at index 1.
		RunUntil(() => Screen("Feedback") && Find(context).GetComponent<UITextList>().lines.Count > 1);
		Assert.Contains("More levels please", Find(context).GetComponent<UITextList>().lines[1]);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheBackKeyLeavesHelpAndTheLobbyAndQuitsFromTheTitle()
	{
		Boot();
		Tap(Login + "Help");
		RunUntil(() => Screen("Help"));
		EngineHost.PressKey(KeyCode.Escape);
		RunUntil(() => Screen("Login"));
		Tap(Login + "Start");
		RunUntil(() => Screen("Lobby"));
		EngineHost.PressKey(KeyCode.Escape);
		RunUntil(() => Screen("Login"));
		// Leaving the lobby returns to the title without quitting; only Escape on the title asks
		// to quit, and the short run lets that take effect.
		Assert.False(EngineHost.QuitRequested);
		EngineHost.PressKey(KeyCode.Escape);
		Run(0.1f);
		Assert.True(EngineHost.QuitRequested);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheLobbyShowsTheBulletinItemsAndLocksAndAnswersInMessageBoxes()
	{
		Boot();
		// The item is added and saved before Start, so the lobby shows a count of 3 on Item0 and
		// no second item.
		Global.Host.AddItem(100, 3);
		AnalogServer.WriteObjectToCache(Global.Host);
		Tap(Login + "Start");
		RunUntil(() => Screen("Lobby") && Find(Lobby + "Announcement") != null);
		Assert.True(Label(Lobby + "Announcement/Label").Length > 5);
		Assert.Equal("3", Label(Lobby + "RightBar/Item0/Sprite/Label"));
		Assert.Null(Find(Lobby + "RightBar/Item1"));
		Assert.NotNull(Find(Lobby + "GiftBtn"));
		// The guess button is shown but disabled.
		Assert.False(Find(Lobby + "GuessBtn").GetComponent<UIButton>().isEnabled);

		Tap(Lobby + "RightBar/Item0");
		Assert.True(LgMessageBox.Visible);
		// OkAndCancel closes the box.
		Tap("Lobby_UI/Camera/Anchor/MessageBox/Sprite/OkAndCancel");
		Assert.False(LgMessageBox.Visible);
		// The back key closes an open box before it leaves the screen.
		Tap(Lobby + "RightBar/Item0");
		Assert.True(LgMessageBox.Visible);
		EngineHost.PressKey(KeyCode.Escape);
		Run(0.5f);
		Assert.False(LgMessageBox.Visible);
		Assert.Equal("Lobby", Game.CurrentSceneName);
		Assert.Empty(EngineHost.Errors);
	}
}
