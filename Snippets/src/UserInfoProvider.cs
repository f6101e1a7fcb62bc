/// <summary>
/// The sync service as the program holds it: started and stopped with the program, with the API
/// client it signs in and fetches the user's details with.
/// </summary>
internal interface UserInfoProvider
{
    void Start();

    void Stop();

    ISyncApi Api { get; }

    /// <summary>
    /// The same client as Api.
    /// </summary>
    ISyncApi __n41365dfbf7cb443bd91c1e7d();
}
