// Stand-in for the Google Play Games plug-in's BasicApi types that the game's partial copy of it names but does
// not hold; nothing in the game reads their members.
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
	}

	public interface OnStateLoadedListener
	{
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.BasicApi.Nearby
{
	public class EndpointDetails
	{
	}
}
