/*
 * Tracks the distributing feature's operations, attaching a progress listener to each installation
 * so any progress report raises a change notification for OverallProgress. Collection changes
 * attach or detach listeners for added or removed LocalInstallation items and refresh both
 * LabelContent and OverallProgress. Both properties recompute from the current LocalInstallation
 * operations on every read, so no progress state is kept here.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Distributing {
  public class DistributorLocalInstallationViewModel : ViewModelBase {
    public DistributorLocalInstallationViewModel() {
      // The cast below requires this collection to raise change notifications; otherwise it throws
      // InvalidCastException.
      var installations = ServiceLocator.Resolve<DistributingFeature>().Operations;

      foreach (var installation in installations) {
        SubscribeOnInstallation(installation);
      }

      ((INotifyCollectionChanged)installations).CollectionChanged += CurrentInstallations_CollectionChanged;
    }

    void SubscribeOnInstallation(InstallStepBase installation) {
      installation.AddProgressListener(Installation_ProgressChanged);
    }

    void UnsubscribeFromInstallation(InstallStepBase installation) {
      installation.RemoveProgressListener(Installation_ProgressChanged);
    }

    /// <summary>
    /// Only OverallProgress is notified here, since the label text changes only when the set of
    /// installations changes.
    /// </summary>
    void Installation_ProgressChanged() {
      RaisePropertyChanged("OverallProgress");
    }

    void CurrentInstallations_CollectionChanged(object sender,
                                                NotifyCollectionChangedEventArgs e) {
      if (e.NewItems != null) {
        // Only LocalInstallation items are subscribed here, although the constructor subscribes to
        // every installation.
        foreach (var installation in e.NewItems.OfType<LocalInstallation>()) {
          SubscribeOnInstallation(installation);
        }
      }

      if (e.OldItems != null) {
        foreach (var installation in e.OldItems.OfType<LocalInstallation>()) {
          UnsubscribeFromInstallation(installation);
        }
      }

      // Both notifications are raised on every collection change, including a reset where NewItems
      // and OldItems are both null.
      RaisePropertyChanged("LabelContent");
      RaisePropertyChanged("OverallProgress");
    }

    public string LabelContent {
      get {
        var strings = GetLocalInstallations().Select(l => l.TitleString()).ToArray();
        var multiLine = string.Join(Environment.NewLine, strings);
        // With two installations the text reads "Downloading updates: " followed by each title on
        // its own line; with none, the title part is empty.
        return string.Format("Downloading update{0}: {1}",
                             strings.Length > 1 ? "s" : string.Empty,
                             multiLine);
      }
    }

    public double OverallProgress {
      get {
        var installations = GetLocalInstallations();
        if (installations.Length == 0) {
          // With no local installations the progress reads as complete rather than dividing by
          // zero.
          return 100;
        }

        // A plain average that does not weight by size; for example, progress values of 40 and 80
        // give 60.
        return installations.Sum(l => l.OverallProgress) / installations.Length;
      }
    }

    LocalInstallation[] GetLocalInstallations() {
      // An array snapshot lets OverallProgress take Length and Sum from the same set of items.
      return ServiceLocator.Resolve<DistributingFeature>().Operations.OfType<LocalInstallation>().ToArray();
    }
  }
}
