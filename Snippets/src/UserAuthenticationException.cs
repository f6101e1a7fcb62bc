using System;

/// <summary>
/// Sign-in failed; the errors of the sync client derive from it, so the token provider sees them
/// all as sign-in failures.
/// </summary>
[Serializable]
internal class UserAuthenticationException : ApplicationException
{
    public UserAuthenticationException(string message) : base(message)
    {
    }

    public UserAuthenticationException(string message, Exception inner) : base(message, inner)
    {
    }
}
