using System;

namespace Snippets.Distributing.Updates
{
    /// <summary>
    /// Asks the online gallery now and then and hands the list to its handlers.
    /// </summary>
    public interface IUpdateChecker
    {
        void Start();

        void Stop();

        void CheckInBackground();

        void AddUpdatedHandler(Action<OnlineDistributor[]> handler);

        void RemoveUpdatedHandler(Action<OnlineDistributor[]> handler);
    }
}
