using System;
using System.Windows.Forms;
using System.Windows.Input;

/// <summary>
/// A global key combination and whether it is switched on. Stored as text by GetString and read
/// back by Parse; two hot keys are equal when all three parts are.
/// </summary>
public sealed class HotKey
{
	private const char Separator = ';';

	public bool IsEnabled { get; set; }

	public Keys Key { get; set; }

	public ModifierKeys Modifiers { get; set; }

	/// <summary>
	/// A new disabled hot key with no key each time, so a caller that edits the one it got changes
	/// no other.
	/// </summary>
	public static HotKey Empty
	{
		get { return new HotKey(); }
	}

	/// <summary>
	/// Text that is not in the form GetString writes reads as Empty.
	/// </summary>
	public static HotKey Parse(string text)
	{
		string[] parts = (text ?? String.Empty).Split(Separator);
		bool isEnabled;
		ModifierKeys modifiers;
		Keys key;
		if (parts.Length != 3
			|| !Boolean.TryParse(parts[0], out isEnabled)
			|| !Enum.TryParse(parts[1], out modifiers)
			|| !Enum.TryParse(parts[2], out key))
			return Empty;

		return new HotKey { IsEnabled = isEnabled, Modifiers = modifiers, Key = key };
	}

	/// <summary>
	/// Null gives an empty string, which the settings store reads back as its default.
	/// </summary>
	public static string GetString(HotKey hotKey)
	{
		if (hotKey == null)
			return String.Empty;

		return String.Join(Separator.ToString(), hotKey.IsEnabled, hotKey.Modifiers, hotKey.Key);
	}

	public override bool Equals(object obj)
	{
		var other = obj as HotKey;
		return other != null && other.IsEnabled == IsEnabled && other.Key == Key && other.Modifiers == Modifiers;
	}

	public override int GetHashCode()
	{
		return ((int)Key * 16) ^ (int)Modifiers ^ (IsEnabled ? 1 : 0);
	}
}
