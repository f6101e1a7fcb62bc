/// <summary>
/// Implements ITypeActivator and declares no members of its own.
/// </summary>
internal sealed class TypeActivator : ITypeActivator
{
}
