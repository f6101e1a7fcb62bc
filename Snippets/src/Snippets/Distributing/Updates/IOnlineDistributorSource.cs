namespace Snippets.Distributing.Updates
{
    /// <summary>
    /// Where the online gallery's list of add-ins comes from.
    /// </summary>
    public interface IOnlineDistributorSource
    {
        /// <summary>
        /// The gallery list; empty (or null for an empty reply) when it cannot be had.
        /// </summary>
        OnlineDistributor[] GetOnlineDistributors();
    }
}
