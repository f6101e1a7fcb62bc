/// <summary>
/// Registered at start as <see cref="TypeActivator"/>; nothing resolves it, so it names no members.
/// </summary>
internal interface ITypeActivator
{
}
