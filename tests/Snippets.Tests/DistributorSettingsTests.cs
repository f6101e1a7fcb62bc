using System.IO;
using System.Threading;
using Snippets.Distributing;
using Snippets.Distributing.SettingsFiles;
using Xunit;

public class DistributorSettingsTests
{
    [Fact]
    public void AFilterEditIsStoredInTheAddInsSettingsFile()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));

        // As DistributorViewModel's filter setters do: read the filter, change a field, store it.
        var settings = new SettingsFileStore(folder);
        StandardFilter filter = settings.GetFilter(model);
        filter.HighlightsFilterType = DistributorFilterSelectionTypeEnum.Include;
        filter.FilteredHighlights = new[] {"cs"};
        settings.SetFilter(model, filter);

        StandardFilter read = null;
        SettingsFileStore reloaded = null;
        for (int i = 0; i < 100 && (read == null || read.FilteredHighlights.Length == 0); i++)
        {
            Thread.Sleep(50);
            reloaded = new SettingsFileStore(folder);
            reloaded.LoadAll();
            read = reloaded.GetFilter(model);
        }
        Assert.Equal(DistributorFilterSelectionTypeEnum.Include, read.HighlightsFilterType);
        Assert.Equal(new[] {"cs"}, read.FilteredHighlights);
        Assert.Contains("<HighlightsFilterType>Include</HighlightsFilterType>", File.ReadAllText(Path.Combine(folder, "TestDistributor.xml")));
        catalog.UnmountAll();

        // The file holds no preferences; the next filter change of a switched-on add-in sends them
        // (SnippetManager.SetFilter). The add-in is unloaded first, so no queued call is under way in it then.
        Assert.Empty(reloaded.GetCustomPreferences(model).Pairs);
        new OperationHost(catalog, reloaded, new StorageFileStore(folder)).ApplyPreferences(model);
    }
}
