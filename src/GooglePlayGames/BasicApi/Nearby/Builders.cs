using System;
using GooglePlayGames.BasicApi.Nearby;

namespace GooglePlayGames.BasicApi.Nearby
{
  #region Callbacks

  /// <summary>
  /// Nearby connection listener called to notify when another player calls
  /// UnityEngine.Environment.Nearby.SendReliable or
  /// UnityEngine.Environment.Nearby.SendUnreliable with this player as the recipient.
  /// </summary>
  /// <param name="remoteEndpointId">A unique identifier of the remote endpoint sending
  ///  the message.</param>
  /// <param name="data">The message bytes.</param>
  /// <param name="isReliableMessage">Whether the message was reliable.</param>
  public interface IMessageListener
  {
    /// <summary>
    /// Called once per incoming message. data holds the raw payload bytes. isReliableMessage says
    /// whether it came through the reliable or the unreliable send, so unreliable messages may
    /// arrive out of order or not at all.
    /// </summary>
    void OnMessageReceived(string remoteEndpointId, byte[] data,
      bool isReliableMessage);

    /// <summary>
    /// Callback for when a remote endpoint is disconnected.
    /// </summary>
    /// <param name="remoteEndpointId">Remote endpoint id.</param>
    void OnRemoteEndpointDisconnected(string remoteEndpointId);
  }


  /// <summary>
  /// Nearby connection listener called to notify when endpoints become discoverable or
  /// are no longer discoverable due to movement or other factors.
  /// </summary>
  public interface IDiscoveryListener
  {
    /// <summary>
    /// Called when an endpoint is discovered.
    /// </summary>
    /// <param name="discoveredEndpoint">The found endpoint.</param>
    void OnEndpointFound(EndpointDetails discoveredEndpoint);

    /// <summary>
    /// Called when a previously discovered endpoint is no longer detectable.
    /// </summary>
    /// <param name="lostEndpointId">The id of the lost endpoint.</param>
    void OnEndpointLost(string lostEndpointId);
  }
  #endregion

  #region Enums
  /// <summary>
  /// Nearby connection initialization status codes.
  /// </summary>
  public enum InitializationStatus
  {
    /// <summary>
    /// Successfully initialized.
    /// </summary>
    Success,
    /// <summary>
    /// A version update is required.
    /// </summary>
    VersionUpdateRequired,
    /// <summary>
    /// Some other error has occurred.
    /// </summary>
    InternalError
  }

  #endregion
}
