/*
 * Shows a purchase order photo passed in by the caller and lets the user replace or delete it.
 * InitializeAsync copies the path from the navigation parameter into CurrentPhotoPath, and that
 * path also drives Title. Replacing asks the photo helper for a new photo, shows it and publishes
 * a PurchaseOrderPhotoUpdated message with the new path. Deleting asks for confirmation first,
 * then publishes the same message with a default path and navigates back.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Helpers;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    /// <summary>
    /// View To Preview Selected Image For Purchase Orders
    /// </summary>
    public class PreviewPurchaseOrderPhotoViewModel : SMBasePageViewModel, IPageParameter<PreviewPoPhotoParameter>
    {
        private string PhotoPath;

        [TinyIoC.Inject]
        public required PoPhotoHelper PhotoHelper { get; set; }

        [TinyIoC.Inject]
        public required IDialog Dialog { get; set; }

        public PreviewPurchaseOrderPhotoViewModel()
        {
            ReplaceImageCommand = new AsyncRelayCommand(ReplaceImageAsync);
            DeleteImageCommand = new RelayCommand(DeleteImage);
        }

        public PreviewPoPhotoParameter Param { get; set; }

        public IAsyncRelayCommand ReplaceImageCommand { get; }
        public IRelayCommand DeleteImageCommand { get; }

        public string CurrentPhotoPath
        {
            get => PhotoPath;
            private set
            {
                // Title is computed from CurrentPhotoPath, so its change is raised only when
                // SetProperty reports that the path actually changed.
                if (SetProperty(ref PhotoPath, value))
                    OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Uses the file extension without its dot, upper-cased: "photo.jpg" puts "JPG" into the
        /// title pattern. A null or empty path gives an empty title.
        /// </summary>
        public string Title
            => !string.IsNullOrEmpty(CurrentPhotoPath)
            ? string.Format(Resources.AppStrings.ImagePreviewTitlePattern, Path.GetExtension(CurrentPhotoPath).TrimStart('.').ToUpper())
            : string.Empty;

        public string ReplaceImageButtonTitle => Resources.AppStrings.ReplaceImage;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataAsync(default);
        }

        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);
            // Param has to be assigned before InitializeAsync runs, because it is dereferenced
            // here.
            CurrentPhotoPath = Param.LocalFilePath;
        }

        private void DeleteImage()
        {
            this.Dialog.WithDestructiveAction(Resources.AppStrings.DeletePhoto,
                Resources.AppStrings.DeletePhotoConfirmation,
                () =>
                {
                    // Runs only on the destructive confirmation. The message carries a default
                    // path instead of a file path, and the page closes afterwards.
                    BusManager.Publish(new PurchaseOrderPhotoUpdated(default, this));
                    GoBack();
                    return Task.CompletedTask;
                },
                default
                , Resources.AppStrings.Delete
                , Resources.AppStrings.Cancel);
        }
        
        private async Task ReplaceImageAsync()
        {
            var newPath = await PhotoHelper.GetNewPhotoAsync();
            // Nothing changes when the helper returns no value or a null path.
            if (newPath.TryGetValue(out var path) && path != null)
            {

                CurrentPhotoPath = path;

                // Announce Change to all Managers
                this.BusManager.Publish(new PurchaseOrderPhotoUpdated(path, this));
            }
        }
    }
}
