/*
 * Declares a callback shape that reports progress for an id and delivers completion as a bool.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
