/// <summary>
/// Names three kinds of server connection: the master server, the game server and the name server.
/// </summary>
public enum ServerConnection {
	MasterServer,
	GameServer,
	NameServer
}
