/*
 * Runs in the background and, when a SettingsStore check passes, starts a task that fetches user
 * info through UserInfoProvider. The task stores the user id and email back into SettingsStore,
 * with the lock keeping overlapping runs apart and any failure logged.
 */
using System;
using System.Threading.Tasks;

internal sealed class UserInfoSyncWorker : BackgroundWorkerBase
{
    /// <summary>
    /// Each instance has its own lock, so tasks started by repeated triggers run the fetch and
    /// store one at a time.
    /// </summary>
    private readonly object syncLock;

    public UserInfoSyncWorker()
    {
        syncLock = new object();
    }

    public override void __nedd96152afc5514f8c2cca53()
    {
        if (ServiceLocator.Resolve<SettingsStore>().__nf620bd0cfe774ae6ce3e4e31())
        {
            // The task is fire-and-forget; the method returns without waiting for it.
            Task.Factory.StartNew(SyncUserInfo);
        }
    }

    private void SyncUserInfo()
    {
        try
        {
            lock (syncLock)
            {
                var userInfo =
                    ServiceLocator.Resolve<UserInfoProvider>()
                        .__n41365dfbf7cb443bd91c1e7d()
                        .__n2a9b20f8c4ca7624a82108ef();

                // A null result leaves the stored id and email unchanged.
                if (userInfo != null)
                {
                    ServiceLocator.Resolve<SettingsStore>().__nd49261705e0292830edab85c(userInfo.UserId);
                    ServiceLocator.Resolve<SettingsStore>().__nc454d59deb52bc7ac17d2df2(userInfo.Email);
                }
            }
        }
        catch (Exception exception)
        {
            // Any exception is caught and logged inside the task, so it is not rethrown to the
            // caller.
            Logger.bau(StringTable.wd(-644032636), exception);
        }
    }
}
