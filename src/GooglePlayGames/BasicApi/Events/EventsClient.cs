using System.Collections.Generic;
using System;

namespace GooglePlayGames.BasicApi.Events
{
  #region Events types

  /// <summary>
  /// The visibility of an event (visible or hidden).
  /// </summary>
  public enum EventVisibility
  {
    /// <summary>
    /// Event should not be shown by default in the UI.
    /// </summary>
    Hidden = 1,

    /// <summary>
    /// Event should be shown by default in the UI.
    /// </summary>
    Revealed = 2
  };

  #endregion

  /// <summary>
  /// An interface of a client that provides access to the events a user
  /// has unlocked in a game.
  /// </summary>
  public interface IEventsClient
  {
    /// <summary>
    /// Get a list of all the events that have been defined for the current application.
    /// This is an asynchronous operation which will be completed on the callback
    /// supplied.
    /// </summary>
    /// <param name="source">The data source (cache + network
    /// or just network).</param>
    /// <param name="callback">The callback on which the result is returned.</param>
    void FetchAllEvents(DataSource source, Action<ResponseStatus,
      List<IEvent>> callback);

    /// <summary>
    /// Gets the data associated with a specific event.
    /// This is an asynchronous operation which will be completed on the callback
    /// supplied.
    /// </summary>
    /// <param name="source">The data source (cache + network
    /// or just network).</param>
    /// <param name="eventId">The identifier of the event for
    /// which the data is requested.</param>
    /// <param name="callback">The callback on which the result is returned.</param>
    void FetchEvent(DataSource source, string eventId,
      Action<ResponseStatus, IEvent> callback);

    /// <summary>
    /// Increments the named event by the specified amount.
    /// This is an asynchronous operation but the server tally will be
    /// updated on a background thread after cached local state has been
    /// updated.
    /// </summary>
    /// <param name="eventId">The event ID to increment the count for.</param>
    /// <param name="stepsToIncrement">The amount to increment the event count by.</param>
    void IncrementEvent(string eventId, uint stepsToIncrement);
  }
}
