/// <summary>
/// Names of the distributor resources the program ships beside its assembly.
/// </summary>
static class IO
{
    public const string DISTRIBUTOR_RESOURCE_FOLDER_NAME = "DistributorResources";

    /// <summary>
    /// Search pattern of the script files copied to the user's JavaScript redist folder.
    /// </summary>
    public const string DISTRIBUTOR_RESOURCE_COLLECTION_FILE_NAME = "*.js";

    /// <summary>
    /// Search pattern of the files copied to the user's C# redist folder.
    /// </summary>
    public const string DISTRIBUTOR_RESOURCE_COLLECTIONREQUIRE_FILE_NAME = "*.cs";
}
