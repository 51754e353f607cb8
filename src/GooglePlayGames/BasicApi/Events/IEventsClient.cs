namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Events feature.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>Fetches the event.</summary>
        /// <param name="source">Data source: Cache, network or both.</param>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="callback">Callback to invoke when data is available.</param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>Fetches all existing events.</summary>
        /// <param name="source">Data source.</param>
        /// <param name="callback">Callback.</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Increments the specified event by the provided number of steps.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">Steps to increment.</param>
        /// <remarks>
        /// Only steps for events that exist on the server will be submitted.
        /// </remarks>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
