/*
 * Returns the installed font family having any localized family name exactly equal to the given
 * name, otherwise a family built from the default name.
 */
#region

using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using Snippets;

#endregion

public static class FontFinder
{
	public static FontFamily FindFontFamily(string name)
	{
		var fontFamily = Fonts.SystemFontFamilies.FirstOrDefault(f => f.FamilyNames.Where(fn => fn.Value == name).Count() > 0);

		//If not use the default font family.
		if (fontFamily != null) return (fontFamily);
		return (new FontFamily(DefaultSettings.DefaultFontFamily));
	}
}
