/*
 * Shows one order document row: a name, a description, a thumbnail or file-type icon, a download
 * button, a progress bar and a play overlay. DoBind sends the view model's State to the holder's
 * State property. That setter chooses which of the two image views gets the bitmap and whether the
 * overlay shows. The download button's visibility and the progress bar's hidden flag follow the
 * same State through converters. Both thumbnail helpers read ViewModel.DocumentType and
 * LocalFilePath, so they need a bound view model. IsAvailable disables and dims the whole row.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Droid.Converters;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class OrderDocumentItemViewHolder : BaseItemViewHolder<OrderDocumentItemViewModel>
    {
        private readonly DocumentTypeToThumbnailConverter converter = new DocumentTypeToThumbnailConverter();
        private DocumentLoadingState state;
        private TextView fileNameTextView;
        private TextView descriptionTextView;
        private ImageView fileTypeImageView;
        private ImageView fileThumbnailImageView;
        private ImageButton downloadImageButton;
        private ProgressBar progressView;
        private View playLayoutView;

        public OrderDocumentItemViewHolder(View itemView) : base(itemView)
        {
            fileNameTextView = itemView.FindViewById<TextView>(Resource.Id.fileNameTextView);
            descriptionTextView = itemView.FindViewById<TextView>(Resource.Id.descriptionTextView);
            fileTypeImageView = itemView.FindViewById<ImageView>(Resource.Id.fileTypeImageView);
            fileThumbnailImageView = itemView.FindViewById<ImageView>(Resource.Id.fileThumbnailImageView);
            downloadImageButton = itemView.FindViewById<ImageButton>(Resource.Id.downloadImageButton);
            progressView = itemView.FindViewById<ProgressBar>(Resource.Id.progressView);
            playLayoutView = itemView.FindViewById<View>(Resource.Id.playLayoutView);
        }

        public DocumentLoadingState State
        {
            get => state;
            set
            {
                state = value;
                // State is stored before the switch runs. Loading and NotSelected leave both image
                // views and the overlay as they were. Any value outside the four named cases
                // throws ArgumentOutOfRangeException.
                switch (state)
                {
                    case DocumentLoadingState.Success:
                        // Only images, video and audio take a thumbnail from the local file. For
                        // example, an audio document in Success shows the thumbnail and hides the
                        // play overlay, because only video keeps the overlay visible.
                        if (ViewModel.DocumentType == global::Mobile.Core.Utilities.CoreMediaDocumentType.Image
                            ||
                            ViewModel.DocumentType == global::Mobile.Core.Utilities.CoreMediaDocumentType.Video
                            ||
                            ViewModel.DocumentType == global::Mobile.Core.Utilities.CoreMediaDocumentType.Audio)
                        {
                            LoadFileThumbnail();
                            playLayoutView.Visibility = ViewModel.DocumentType != global::Mobile.Core.Utilities.CoreMediaDocumentType.Video ? ViewStates.Gone : ViewStates.Visible;
                        }
                        else
                        {
                            LoadDefaultThumbnail();
                            playLayoutView.Visibility = ViewStates.Gone;
                        }
                        break;
                    case DocumentLoadingState.Pending:
                        LoadDefaultThumbnail();
                        playLayoutView.Visibility = ViewStates.Gone;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(state));
                    case DocumentLoadingState.Loading:
                    case DocumentLoadingState.NotSelected:
                        break;
                }
            }
        }

        public bool IsAvailable
        {
            get => ItemView.Enabled;
            set
            {
                ItemView.Enabled = value;
                // Enabled is read back after it is set: true gives full opacity, and false gives
                // 0.5 so the unavailable row looks dimmed.
                ItemView.Alpha = ItemView.Enabled ? 1f : 0.5f;
            }
        }

        /// <summary>
        /// Puts the converter's bitmap in the thumbnail view and hides the type icon.
        /// LoadDefaultThumbnail does the reverse, so after either call exactly one of the two image
        /// views is visible.
        /// </summary>
        private void LoadFileThumbnail()
        {
            Bitmap bitmap = converter.Convert(ViewModel.DocumentType, ViewModel.LocalFilePath);
            fileThumbnailImageView.SetImageBitmap(bitmap);
            fileThumbnailImageView.Visibility = ViewStates.Visible;
            fileTypeImageView.Visibility = ViewStates.Gone;
        }

        private void LoadDefaultThumbnail()
        {
            Bitmap defaultBitmap = converter.Convert(ViewModel.DocumentType, ViewModel.LocalFilePath);
            fileTypeImageView.SetImageBitmap(defaultBitmap);
            fileTypeImageView.Visibility = ViewStates.Visible;
            fileThumbnailImageView.Visibility = ViewStates.Gone;
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<OrderDocumentItemViewModel>, OrderDocumentItemViewModel> bindingSet)
        {
            bindingSet.Bind(fileNameTextView).For(v => v.Text).To(vm => vm.Name);
            bindingSet.Bind(descriptionTextView).For(v => v.Text).To(vm => vm.Description);
            // Bound to the holder property rather than to a view, so the State setter's switch
            // runs on every state change.
            bindingSet.Bind(this).For(v => v.State).To(vm => vm.State);
            bindingSet.Bind(downloadImageButton).For(v => v.BindClick()).To(vm => vm.DownloadDocumentCommand);
            // The download button and the progress bar both follow State, each through its own
            // converter.
            bindingSet.Bind(downloadImageButton).For(v => v.Visibility).To(vm => vm.State).WithConversion<DocumentLoadingStateToVisibilityConverter>();
            bindingSet.Bind(progressView).For(v => v.BindHidden()).To(vm => vm.State).WithConversion<DocumentLoadingStateToHiddenConverter>();
            bindingSet.Bind(this).For(v => v.IsAvailable).To(vm => vm.IsAvailable);
        }
    }
}
