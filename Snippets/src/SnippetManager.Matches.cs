/*
 * Tests candidates for SnippetManager's filter contexts against a held name: an add-in model by
 * its id or display name, a plain string, or an online add-in by its id alone.
 */
using Snippets.Distributing.Updates;

internal sealed partial class SnippetManager
{
    private sealed partial class NameFilterContext
    {
        /// <summary>
        /// The add-in is known by its id and by its display name.
        /// </summary>
        public bool Matches(DistributorModel distributor)
        {
            return MatchesAnyName(searchName, new[] { distributor.DistributorId, distributor.DisplayName });
        }
    }

    private sealed partial class NameListContext
    {
        public bool Matches(string candidate)
        {
            return MatchesName(name, candidate);
        }
    }

    private sealed partial class DistributorNameContext
    {
        public bool Matches(OnlineDistributor distributor)
        {
            // String == is an exact, case-sensitive ordinal comparison, not the MatchesName rule
            // the other contexts use.
            return distributor.DistributorId == name;
        }
    }
}
