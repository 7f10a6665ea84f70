// Stand-in of the game's server that keeps the players' cities, not that server: nothing leaves the machine; it holds
// the city JSON of each user id in memory. The game puts the own city there on save and reads a friend's from it.
using System.Collections.Generic;

public static class GameServer
{
	/// <summary>The city JSON of each user id.</summary>
	public static readonly Dictionary<string, string> Cities = new Dictionary<string, string>();
}
