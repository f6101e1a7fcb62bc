using System;

/// <summary>
/// The program's entry point.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        new Snippets.App().Run();
    }
}
