/*
 * These tests cover OperationHost. It passes each changed snippet to the given add-ins only when
 * that add-in's filter lets it through, and reports failures as operation messages or as a failed
 * add-in. PreferenceSync picks up what the add-in saves, which is how the tests see what reached
 * it. Handlers are attached before Start, and each test ends with Stop and then UnmountAll.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Snippets.Storage.Entities.Models;
using Xunit;

public class OperationHostTests
{
    [Fact]
    public void AnAddInGetsTheChangedSnippetsItsFilterLetsThroughAndFailuresAreReported()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));
        var host = new OperationHost(catalog, new SettingsFileStore(folder), new StorageFileStore(folder));
        var sync = new PreferenceSync(catalog);
        var saved = new BlockingCollection<Dictionary<string, string>>();
        var messages = new BlockingCollection<Tuple<DistributorModel, string, bool>>();
        var failed = new BlockingCollection<DistributorModel>();
        sync.AddStorageChangedHandler((d, values) => saved.Add(values));
        host.AddOperationMessageHandler((d, text, succeeded) => messages.Add(Tuple.Create(d, text, succeeded)));
        host.AddDistributorFailedHandler(failed.Add);
        // As SnippetManager.OnDistributorFailed switches the add-in off.
        host.AddDistributorFailedHandler(host.Uninstall);
        sync.Start();
        host.Start();

        // The default filter lets through only snippets with a tab trigger.
        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "1", Name = "no trigger"});
        // The first snippet has no trigger and is filtered out. So the first save to arrive comes
        // from "first".
        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "2", Name = "first", ExpanderTrigger = "f"});
        Dictionary<string, string> report;
        Assert.True(saved.TryTake(out report, 10000));
        Assert.Equal("first", report["updated"]);

        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "3", Name = "fail", ExpanderTrigger = "f"});
        Tuple<DistributorModel, string, bool> message;
        Assert.True(messages.TryTake(out message, 10000));
        // "fail" yields a message with succeeded false, and the add-in stays mounted.
        Assert.Equal(Tuple.Create(model, "fail", false), message);

        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "4", Name = "critical", ExpanderTrigger = "f"});
        DistributorModel off;
        // "critical" fires the failed handlers. The Uninstall handler then reaches the add-in,
        // which saves an "uninstalled" key.
        Assert.True(failed.TryTake(out off, 10000));
        Assert.Same(model, off);
        Assert.True(saved.TryTake(out report, 10000));
        Assert.True(report.ContainsKey("uninstalled"));

        host.Stop();
        catalog.UnmountAll();
    }

    [Fact]
    public void TheNextExportSendsOnlyWhatTheEditedFilterLetsThrough()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));
        var settings = new SettingsFileStore(folder);
        var filter = settings.GetFilter(model);
        filter.HighlightsFilterType = Snippets.Distributing.DistributorFilterSelectionTypeEnum.Include;
        filter.FilteredHighlights = new[] {"cs"};
        settings.SetFilter(model, filter);
        var host = new OperationHost(catalog, settings, new StorageFileStore(folder));
        var sync = new PreferenceSync(catalog);
        var saved = new BlockingCollection<Dictionary<string, string>>();
        sync.AddStorageChangedHandler((d, values) => saved.Add(values));
        sync.Start();
        host.Start();

        // The stored filter includes only the "cs" highlight, so the js snippet is dropped. The
        // first save therefore names "cs".
        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "1", Name = "js", ExpanderTrigger = "j", HighlightKey = "js"});
        host.HandleSnippetUpdated(new[] {model}, new Snippet {Key = "2", Name = "cs", ExpanderTrigger = "c", HighlightKey = "cs"});
        Dictionary<string, string> report;
        Assert.True(saved.TryTake(out report, 10000));
        Assert.Equal("cs", report["updated"]);

        host.Stop();
        catalog.UnmountAll();
    }
}
