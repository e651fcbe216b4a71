/*
 * Runs the game as the master of a room and plays other players by injecting RPCs and remote
 * players into PhotonNetwork. Join opens the room and waits for the match. Receive delivers one
 * RPC to the GameManager's view and then lets 0.1 s pass, so that its effects show before the
 * asserts. The tests cover what the master owns, chat, the kill feed, victory, version checks,
 * filling teams, respawns, and hits sent by clients.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

public class MultiplayerTests
{
	static void Join()
	{
		Play.Start();
		// One second is enough for the game scene to load and the room to be joined.
		Play.Do("click MultiplayerButton", "wait 1");
	}

	static void Receive(PhotonPlayer sender, string rpc, params object[] args)
	{
		// The sender is passed on, so handlers that care who sent an RPC see a master or a client.
		PhotonNetwork.ReceiveRPC(sender, Play.Manager.photonView, rpc, args);
		Play.Do("wait 0.1");
	}

	[Fact]
	public void MultiplayerButtonRunsAMatchInTheRoomAndBackspaceLeavesIt()
	{
		Join();
		Assert.Equal("game", Application.loadedLevelName);
		Assert.True(PhotonNetwork.inRoom);
		// As the only local player, the master owns both capitals and all six of its cannons.
		Assert.All(Play.All<CapitalShip>(), c => Assert.True(c.photonView.isMine));
		Assert.Equal(new[] { "CapitalShip(Blue)", "CapitalShip(Red)" }, Play.All<CapitalShip>().Select(c => c.name).OrderBy(n => n));
		Assert.Equal(6, Play.All<Cannon>().Count(c => c.photonView.isMine));

		Play.Do("click RoyalSelectButton", "wait 6", "key Space", "wait 0.1");
		Assert.Equal(Factions.Red, Play.You.GetFaction());
		// Unlike the single-player first launch, this launch costs one of the 84 reinforcements.
		Assert.Equal(83, Play.Manager.GetTeamResources(Factions.Red));

		// Return opens the chat, the short wait lets the field take focus, and the second Return
		// sends the text.
		Play.Do("key Return", "wait 0.02", "type gg", "key Return", "wait 0.1");
		Assert.Contains(PhotonNetwork.playerName + ": gg", Play.Show());

		// The kill feed, at the top right, shows the first death the master hears of.
		for (int i = 0; i < 60 && !Play.Show().Contains("gui Label (830, 10)"); i++)
			Play.Do("wait 1");
		// Once the poll has seen a label at x 830 or has used up its 60 s, a label at x 980 must
		// show a kill message.
		Assert.Matches("gui Label \\(980, 10\\) .*: (killed|flew into|got killed)", Play.Show());
		// No RPC trace lines were printed.
		Assert.DoesNotContain(Play.output, line => line.Contains("[RPC]"));

		Receive(PhotonNetwork.masterClient, "VictoryMessage", (int)Factions.Red);
		// The local player is Red, so a Red victory reads as won.
		Assert.Contains("GameOverHeader: label \"You have won the battle!\"", Play.Show());

		Play.Do("key Backspace", "wait 0.1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void OnlyTheMastersOtherVersionLeavesTheRoomForTheMenu()
	{
		Join();
		Receive(PhotonNetwork.AddRemotePlayer("Other"), "VersionCheck", "0.9");
		// A version check from a non-master is ignored.
		Assert.True(PhotonNetwork.inRoom);

		Receive(PhotonNetwork.masterClient, "VersionCheck", "0.9");
		// The same version from the master makes the player leave the room and load the menu.
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void MasterGivesAClientASideWhileAnNpcCanMakeRoomAndRespawnsIt()
	{
		Join();
		Play.Do("click RoyalSelectButton");
		// 17 clients join, one more than the 16 places on a side.
		List<PhotonPlayer> clients = Enumerable.Range(1, 17).Select(i => PhotonNetwork.AddRemotePlayer("Client" + i)).ToList();
		Play.Do("wait 0.1");
		// All sixteen RPCs are delivered before one shared wait.
		foreach (PhotonPlayer client in clients.Take(16))
			PhotonNetwork.ReceiveRPC(client, Play.Manager.photonView, "FactionSelect", (int)Factions.Blue);
		Play.Do("wait 0.1");
		Assert.All(clients.Take(16), c => Assert.Equal(Factions.Blue, Play.Manager.GetGamePlayer(c).faction));
		// Each Blue NPC has given its place to a client.
		Assert.DoesNotContain(Play.Manager.GetGamePlayerList(), g => g.isNPC && g.faction == Factions.Blue);

		Receive(clients[16], "FactionSelect", (int)Factions.Blue);
		// With Blue full, the seventeenth client gets no game player at all.
		Assert.Null(Play.Manager.GetGamePlayer(clients[16]));

		Play.Do("wait 6", "key Space", "wait 0.1");
		int blue = Play.Manager.GetTeamResources(Factions.Blue);
		Receive(clients[0], "RequestRespawn");
		Assert.Equal(blue - 1, Play.Manager.GetTeamResources(Factions.Blue));
		// The master answers the client with RecieveRespawn, and the team loses one reinforcement.
		Assert.Contains("RecieveRespawn to Client1", PhotonNetwork.sentToOthers);
	}

	[Fact]
	public void AClientsHitsOnACannonBringItDownAndACopyOfItsShipIsLeftToIt()
	{
		Join();
		// The final 5.5 s takes the local ship past its spawn immunity.
		Play.Do("click RoyalSelectButton", "wait 6", "key Space", "wait 5.5");
		PhotonPlayer client = PhotonNetwork.AddRemotePlayer("Client");
		Cannon cannon = Play.All<Cannon>().First();
		// 400 damage sent by a client is enough to bring a cannon down.
		PhotonNetwork.ReceiveRPC(client, cannon.photonView, "RPC_InflictDamage", 400f);
		Play.Do("wait 0.1");
		Assert.True(cannon.dead);

		// A ship that the client owns, as this client sees it.
		Player copy = Play.Npc(Factions.Blue);
		// Giving the view to the client makes this NPC behave as a copy of a ship that client
		// flies.
		copy.photonView.ownerPlayer = client;
		GameManager.GamePlayer pilot = Play.Manager.GetGamePlayer(copy.GetID());
		Play.Put(copy, new Vector3(-250, 0, 30), 0);
		Play.Do("wait 0.1");
		// No stream has come for it, so it keeps drifting to the centre.
		Play.Put(copy, Vector3.zero, 0);
		Player you = Play.You;
		// The local ship is held on top of the copy for five steps of 0.02 s, so they collide.
		for (int i = 0; i < 5; i++)
		{
			Play.Put(you, copy.transform.position, 0);
			Play.Do("wait 0.02");
		}
		// The local ship takes damage, but the copy's health and its pilot's death count stay
		// untouched, leaving those to the owning client.
		Assert.True(you.aircraft.health < you.aircraft.maxHealth);
		Assert.Equal(copy.aircraft.maxHealth, copy.aircraft.health);
		Assert.Equal(0, pilot.deaths);
	}
}
