// Stand-in for the program's table of hidden strings. The strings are not decoded: every id
// stands for its own decimal text, so a job whose result rests on a hidden string stops there.
using System.Globalization;

static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string wd(int id)
    {
        return Get(id);
    }
}
