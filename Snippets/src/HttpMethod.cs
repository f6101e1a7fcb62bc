/// <summary>
/// The HTTP verbs the sync client uses; ToString() gives the verb as sent.
/// </summary>
internal enum HttpMethod
{
    GET,
    POST,
    DELETE
}
