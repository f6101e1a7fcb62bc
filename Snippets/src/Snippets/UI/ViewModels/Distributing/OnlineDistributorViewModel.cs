using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Snippets.Distributing.Updates;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// View model for an add-in offered online. It has no filter and never a warning; its one command
    /// installs it from the gallery.
    /// </summary>
    public class OnlineDistributorViewModel : DistributorBaseViewModel
    {
        public OnlineDistributorViewModel(OnlineDistributor model) : base(model.DistributorId, model.DisplayName, model.Version)
        {
            Model = model;
            _distributorInstallCommand = new CheckUpdatesCommand(this);
        }

        /// <summary>
        /// Installs the add-in through the command an installed add-in's update uses.
        /// </summary>
        public ICommand DistributorInstallCommand
        {
            get
            {
                return _distributorInstallCommand;
            }
        }

        private readonly ICommand _distributorInstallCommand;

        #region Model Properties

        private OnlineDistributor Model { get; set; }

        public override BitmapSource Icon
        {
            get
            {
                // The icon loads from the URL each time it is read; a non-empty but malformed URL
                // makes the Uri constructor throw.
                if (string.IsNullOrEmpty(Model.IconImageURL))
                {
                    return null;
                }

                return new BitmapImage(new Uri(Model.IconImageURL));
            }
        }

        #endregion

        #region Warning Notification

        public override bool IsWarningActive
        {
            get 
            {
                return false;
            }
        }

        #endregion

        #region Settings and Options

        public override string Category
        {
            get
            {
                return "My Online Add-ins";
            }
        }
        #endregion
    }
}
