using Snippets.Storage.Entities.Models;
using System;

/// <summary>
/// Provides extra methods to ease protocol development with ChangeSet in cloud services.
/// </summary>
internal static class IdGenerator
{
    /// <summary>
    /// Shared instance, so values made in quick succession are not repeated as they can be with new
    /// Random objects seeded from the clock.
    /// </summary>
    private static readonly Random random = new Random();

    public static string GetTimestamp()
    {
        // Uses local time rather than UTC.
        return UnixTimeConverter.ToUnixTime(DateTime.Now).ToString();
    }

    public static string GetRandomNumber()
    {
        // Upper bound is exclusive, giving values from 123400 to 9999998.
        return random.Next(123400, 9999999).ToString();
    }
}
