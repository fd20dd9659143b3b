// Stand-in for an asset package the scripts name with a using directive; nothing of it is called.
namespace PathologicalGames { }
