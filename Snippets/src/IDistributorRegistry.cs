/// <summary>
/// The registry of mounted add-ins (<see cref="DistributorCatalog"/>). Nothing reaches the catalog
/// through this interface, so it names no members.
/// </summary>
internal interface IDistributorRegistry
{
}
