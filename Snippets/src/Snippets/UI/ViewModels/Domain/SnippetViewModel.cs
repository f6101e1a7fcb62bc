/*
 * Wraps one stored snippet record for data binding. Getters read from the wrapped model or look up
 * related view models in the root container. Each stored setter writes its field and DateModified
 * in one storage transaction and raises no change notice itself. The notices come back through the
 * snapshot handler that the constructor registers: it raises them for the changed fields and their
 * computed partners, and refreshes the label and group collections when links to this snippet
 * change. Dispose must be called to unregister that handler and release any collections built so
 * far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Snippets.Base;
using Snippets.Storage.Entities;
using Snippets.Storage.Entities.Models;

namespace Snippets.UI.ViewModels.Domain
{
    public class SnippetViewModel
		: ViewModelBase, IDisposable
    {
        private readonly Snippet _model;
        private readonly StorageUpdater _storageUpdater;
        private readonly LinkRepository _storage;
        private readonly DomainViewModelsContainer _rootContainer;
        /// <summary>
        /// Null until Labels is first read; Dispose and the snapshot handler both check for null
        /// because of this.
        /// </summary>
        private FilteredCollection<LabelViewModel> _labels;
        /// <summary>
        /// Null until Groups is first read, with the same null checks as _labels.
        /// </summary>
        private FilteredCollection<SidebarItemViewModelBase> _groups;
        /// <summary>
        /// Held only in memory and never written to storage.
        /// </summary>
        private int _popupWindowOrder;

        // Bound properties computed from a stored field, by the name of that field.
        private static readonly Dictionary<string, string> DependentProperties = new Dictionary<string, string>
        {
            { "HighlightKey", "Highlight" }, { "LicenseKey", "License" }, { "DateRemoved", "IsInTrash" },
            { "SourceCode", "CodeLength" }, { "Name", "IsUnnamed" }, { "ExportFileName", "ExportFileNameIsAbsent" }
        };

        /// <summary>
        /// Subscribing here means the updater keeps calling this instance until Dispose removes the
        /// handler.
        /// </summary>
        internal SnippetViewModel(
			Snippet model,
			StorageUpdater storageUpdater,
			DomainViewModelsContainer rootContainer
			)
        {
            _model = model;
            _storageUpdater = storageUpdater;
            _rootContainer = rootContainer;
            _storage = ServiceLocator.Resolve<LinkRepository>();

            _storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
        }

        public void Dispose()
        {
            _storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
            if (_labels != null)
                _labels.Dispose();
            if (_groups != null)
                _groups.Dispose();
        }

        /// <summary>
        /// Called with each committed snapshot. Every notice and refresh goes through the UI
        /// dispatcher's Invoke, which waits until the UI thread has run the action.
        /// </summary>
        private void StorageUpdatedHandler(DataSnapshot changes)
        {
            // The query is deferred, so it only runs inside the dispatcher action. It keeps
            // updates named by this snippet's key, and each one's value is then used as a property
            // name. For example, a "SourceCode" update raises SourceCode and also CodeLength
            // through DependentProperties.
            var updatedEntities = changes.UpdateSnippets().Where(o => o.GetName() == Key);
            ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(
                new Action(() => { foreach (var name in updatedEntities.Select(o => o.GetValue())) { RaisePropertyChanged(name); if (DependentProperties.ContainsKey(name)) RaisePropertyChanged(DependentProperties[name]); } }));
            
            // Only links whose Key1 is this snippet matter. If _labels was never built, nothing
            // needs refreshing, because it will be filtered fresh on first read.
            if (changes.AddedLinksBetweenSnippetsAndLabels().Any(l => l.Key1 == Key)
                || changes.RemovedLinksBetweenSnippetsAndLabels().Any(l => l.Key1 == Key))
            {
                if (_labels != null)
                    ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _labels.Refresh()));
            }
            // Same rule as for labels, applied to sidebar-item links and the lazily built groups
            // collection.
            if (changes.AddedLinksBetweenSnippetsAndSidebarItems().Any(l => l.Key1 == Key)
                || changes.RemovedLinksBetweenSnippetsAndSidebarItems().Any(l => l.Key1 == Key))
            {
                if (_groups != null)
                    ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _groups.Refresh()));
            }
        }

        internal Snippet Model
        {
            get { return _model; }
        }

        public string Key
        {
            get { return _model.Key; }
        }

        /// <summary>
        /// Like every stored setter below, this writes the field and DateModified together in one
        /// committed transaction.
        /// </summary>
        public string Name
        {
            get { return _model.Name; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                // The value is trimmed before storing, so "  abc " is saved as "abc" and a blank
                // name becomes "", which IsUnnamed treats as unnamed. Null stays null.
                context.SetProperty<Snippet>(Key, "Name", value == null ? null : value.Trim());
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public bool IsUnnamed
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        public string Author
        {
            get { return _model.Author; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "Author", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public string Comment
        {
            get { return _model.Comment; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "Comment", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public string SourceCode
        {
            get { return _model.SourceCode; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "SourceCode", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        /// <summary>
        /// Notified along with SourceCode through DependentProperties.
        /// </summary>
        public int CodeLength
        {
            get { return SourceCode.Length; }
        }

        public DateTime DateAdded
        {
            get { return _model.DateAdded; }
        }

        public DateTime DateModified
        {
            get { return _model.DateModified; }
        }

        public DateTime? DateLastUsed
        {
            get { return _model.DateLastUsed; }
        }

        public DateTime? DateRemoved
        {
            get { return _model.DateRemoved; }
        }

        /// <summary>
        /// Notified whenever DateRemoved changes, through DependentProperties.
        /// </summary>
        public bool IsInTrash
        {
            get { return _model.IsInTrash; }
        }

        public string ExpanderTrigger
        {
            get { return _model.ExpanderTrigger; }
            set
            {
                // This runs before the transaction begins, so a duplicate trigger throws
                // ArgumentException and nothing is written.
                CheckTriggerOnAnotherSnippets(value);

                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "ExpanderTrigger", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        /// <summary>
        /// Empty or null triggers are never checked, so any number of snippets may lack one. This
        /// snippet is left out of the scan, so setting its own current trigger again is allowed.
        /// </summary>
        private void CheckTriggerOnAnotherSnippets(string trigger)
        {
            if (string.IsNullOrEmpty(trigger))
                return;
            // Scans every stored snippet with ordinal, case-sensitive string equality. If another
            // snippet uses "for", setting "for" throws, while "For" passes.
            var snippet =
                ServiceLocator.Resolve<LinkRepository>().GetAll<Snippet>()
                    .FirstOrDefault(s => s.ExpanderTrigger == trigger && s.Key != Key);
            if (snippet == null)
                return;
            throw new ArgumentException(
                "Tab trigger for such snippet already exists. It can not be added twice.");
        }

        public string ExportFileName
        {
            // A stored empty string or null is never returned. Instead a name is suggested from
            // Name and the current highlight's model.
            get
            {
                var name = _model.ExportFileName;
                if (!string.IsNullOrEmpty(name))
                    return name;
                return FileNameBuilder.GetSuggestedExportFileNameFromSnippetName(Name, Highlight.Model);
            }
            set
            {
                // Null or whitespace-only input becomes null. Other input is passed on untrimmed,
                // so " a.cs " reaches ProcessExportFileName as " a.cs ".
                var name = string.IsNullOrEmpty((value ?? string.Empty).Trim()) ? null : value;
                name = FileNameBuilder.ProcessExportFileName(name);
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "ExportFileName", name);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        /// <summary>
        /// Checks only for a stored null, so this is true exactly when the getter above is showing
        /// a suggested name.
        /// </summary>
        public bool ExportFileNameIsAbsent
        {
            get { return _model.ExportFileName == null; }
        }

        public bool IsLocked
        {
            get { return _model.IsLocked; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "IsLocked", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public bool IsStarred
        {
            get { return _model.IsStarred; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "IsStarred", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public string RelatedUrl
        {
            get { return _model.RelatedUrl; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "RelatedUrl", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public bool CopyWithLicense
        {
            get { return _model.CopyWithLicense; }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "CopyWithLicense", value);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public LicenseViewModel License
        {
            // A null LicenseKey maps to the NoLicense sentinel. Otherwise Single throws unless
            // exactly one read-only license has that key.
            get
            {
                var key = _model.LicenseKey;
                return key == null
                    ? LicenseViewModel.NoLicense
                    : _rootContainer.LicenseContainer().ReadOnlyLicenses().Single(h => h.Key == key);
            }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                // Choosing the NoLicense sentinel stores a null key, which the getter maps back to
                // NoLicense.
                context.SetProperty<Snippet>(Key, "LicenseKey", value == LicenseViewModel.NoLicense ? null : value.Model.Key);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public HighlightViewModel Highlight
        {
            // Single throws unless exactly one highlight in the variants container matches the
            // stored HighlightKey.
            get { return _rootContainer.VariantsContainer().Highlights.Single(h => h.Key == _model.HighlightKey); }
            set
            {
                var context = _storageUpdater.BeginTransaction();
                context.SetProperty<Snippet>(Key, "HighlightKey", value.Model.Key);
                context.SetProperty<Snippet>(Key, "DateModified", DateTime.Now);
                context.Commit();
            }
        }

        public IList<LabelViewModel> Labels
        {
            get
            {
                // Built on first read over the container's full label list. Its predicate asks the
                // repository whether a link from this snippet to each label exists, and the
                // snapshot handler calls Refresh when such links change.
                return _labels
                       ?? (_labels = new FilteredCollection<LabelViewModel>(
                               _rootContainer.LabelsContainer().Labels,
                               lvm => _storage.LinkExists<Snippet, Label>(Key, lvm.Key)));
            }
        }

        public IList<SidebarItemViewModelBase> Groups
        {
            get
            {
                // Built on first read in the same way as Labels, filtering the container's groups
                // by snippet-to-sidebar-item links in the repository.
                return _groups
                       ?? (_groups = new FilteredCollection<SidebarItemViewModelBase>(
                               _rootContainer.GroupingContainer().Groups(),
                               gvm => _storage.LinkExists<Snippet, SidebarItem>(Key, gvm.Key)));
            }
        }

        public int PopupWindowOrder
        {
            get { return _popupWindowOrder; }
            set
            {
                // Not stored, so the notice is raised here directly rather than coming back from
                // the snapshot handler.
                _popupWindowOrder = value;
                RaisePropertyChanged("PopupWindowOrder");
            }
        }

        public override string ToString()
        {
            // A null or empty name is shown as the nameless-snippet placeholder.
            return string.IsNullOrEmpty(Name) ? StringConsts.NAMELESS_SNIPPET : Name;
        }
    }
}
