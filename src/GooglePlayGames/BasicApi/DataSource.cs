/*
 * Chooses between reading cached-or-network data and network-only data, and declares the
 * invitation-received callback.
 */
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
  public enum DataSource
  {
    ReadCacheOrNetwork,
    ReadNetworkOnly
  };

  public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
