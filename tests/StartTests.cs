/*
 * Boots the game, checks the cached player against the host, then taps Start until the Lobby
 * screen appears.
 */
using Common;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void ANewPlayerStartsOnTheTitleScreenAndReachesTheLobby()
	{
		Boot();
		Assert.Equal(1, NetTime.Code);
		Assert.NotNull(Global.Host);
		PlayerInfo saved;
		Assert.Equal(1, AnalogServer.ReadObjectFromCache(out saved));
		// Only the first held pet's uid is compared, so both lists need an entry.
		Assert.Equal(Global.Host.holdPets[0].uid, saved.holdPets[0].uid);
		Tap("Login_UI/Camera/Anchor/Panel/Start");
		RunUntil(() => Screen("Lobby"));
		Assert.Empty(EngineHost.Errors);
	}
}
