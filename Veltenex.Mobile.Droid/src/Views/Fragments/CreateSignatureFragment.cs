/*
 * Runs a signature-capture screen. A drawing pad is built in code inside a container frame. Each
 * finished stroke is rendered to PNG and sent to the view model along with the stroke points, and
 * clearing the pad wipes that image data. Titles, hints, author name and the save command are
 * bound to the view model, and the pad events set ClearButtonVisible, which drives both the clear
 * button and the draw hint. While layout events are subscribed, the activity is held in landscape.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Common.Droid.Services.SignaturePad.SignatureViews;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Utilities.SignaturePad.Utils;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Veltenex.Mobile.Droid.Views.Abstract;
using Stream = System.IO.Stream;

namespace Veltenex.Mobile.Droid.Views.Fragments;

public class CreateSignatureFragment : SMBaseClosableFragment<CreateSignatureViewModel>
{
    private string? disclaimer;
    private bool clearButtonVisible;
    /// <summary>
    /// Orientation the activity requested before this fragment forced landscape. It is captured on
    /// each subscribe and written back on unsubscribe, so the two calls are expected to alternate.
    /// </summary>
    private ScreenOrientation originalScreenOrientation;

    private TextView toolbarTitleTextView;
    private MaterialButton saveButton;

    private TextInputLayout authorNameInputLayout;
    private TextView selectedTypeTextView;
    private TextView drawHintTextView;
    private MaterialButton clearButton;
    private TextView disclaimerTextView;
    private FrameLayout signatureContainerView;
    private SignaturePadView signaturePadView;

    protected override int ResourceLayoutId => Resource.Layout.fragment_create_signature;

    /// <summary>
    /// Set by the pad event handlers. The two-way binding at the end of DoBind carries the value to
    /// the view model, which in turn drives the clear button and the hint.
    /// </summary>
    public bool ClearButtonVisible
    {
        get => this.clearButtonVisible;
        set => this.SetField(ref this.clearButtonVisible, value);
    }

    public string Disclaimer
    {
        get => this.disclaimer;
        set
        {
            this.disclaimer = value;
            // From API 24 (N) the disclaimer HTML is parsed with the compact-mode overload; older
            // devices use the single-argument overload. The setter writes to disclaimerTextView,
            // so InitView must have run before the binding pushes a value.
            var result = Build.VERSION.SdkInt >= BuildVersionCodes.N
                ? Html.FromHtml(this.disclaimer, FromHtmlOptions.ModeCompact)
                : Html.FromHtml(this.disclaimer);

            this.disclaimerTextView.SetText(result, TextView.BufferType.Normal);
        }
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<CreateSignatureViewModel>, CreateSignatureViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(this.toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        bindingSet.Bind(this.saveButton)
            .For(v => v.BindClick())
            .To(vm => vm.SaveButtonCommand);

        bindingSet.Bind(this.saveButton)
            .For(v => v.Text)
            .To(vm => vm.SaveButtonTitle);

        bindingSet.Bind(this.authorNameInputLayout)
            .For(v => v.PlaceholderText)
            .To(vm => vm.TextFieldPlaceholder);

        bindingSet.Bind(this.authorNameInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.TextFieldTitle);

        bindingSet.Bind(this.authorNameInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.AuthorName)
            .TwoWay();

        bindingSet.Bind(this.selectedTypeTextView)
            .For(v => v.Text)
            .To(vm => vm.SelectedType);

        bindingSet.Bind(this.drawHintTextView)
            .For(v => v.Text)
            .To(vm => vm.DrawHint);

        // The hint is hidden whenever the clear button is shown, so it appears only while nothing
        // has been drawn.
        bindingSet.Bind(this.drawHintTextView)
            .For(v => v.BindHidden())
            .To(vm => vm.ClearButtonVisible);

        bindingSet.Bind(this.clearButton)
            .For(v => v.BindVisible())
            .To(vm => vm.ClearButtonVisible);

        bindingSet.Bind(this.clearButton)
            .For(v => v.Text)
            .To(vm => vm.ClearTitle);

        bindingSet.Bind(this)
            .For(v => v.Disclaimer)
            .To(vm => vm.Disclaimer);

        bindingSet.Bind(this)
            .For(v => v.ClearButtonVisible)
            .To(vm => vm.ClearButtonVisible)
            .TwoWay();
    }

    protected override void SubscribeForLayoutEvents()
    {
        base.SubscribeForLayoutEvents();

        this.originalScreenOrientation = Activity.RequestedOrientation;
        // Forced landscape gives the pad a wider drawing area; the previous request is restored in
        // UnsubscribeForLayoutEvents.
        Activity.RequestedOrientation = ScreenOrientation.Landscape;

        this.signaturePadView.StrokeCompleted += this.OnSignaturePadViewStrokeCompleted;
        this.signaturePadView.Cleared += this.OnSignaturePadViewCleared;
        this.clearButton.Click += this.OnClearButtonClick;
    }

    protected override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();

        Activity.RequestedOrientation = this.originalScreenOrientation;

        this.signaturePadView.StrokeCompleted -= this.OnSignaturePadViewStrokeCompleted;
        this.signaturePadView.Cleared -= this.OnSignaturePadViewCleared;
        this.clearButton.Click -= this.OnClearButtonClick;
    }


    protected override void InitView()
    {
        base.InitView();

        this.InitToolbarContent();
        this.InitViewContent();
        this.InitSignaturePadView();
    }

    private void InitToolbarContent()
    {
        this.toolbarTitleTextView = this.View!.FindViewById<TextView>(Resource.Id.toolbar_title_textView)!;
        this.saveButton = this.Toolbar?.FindViewById<MaterialButton>(Resource.Id.toolbar_menu_save_button)!;
    }

    private void InitViewContent()
    {
        this.authorNameInputLayout = this.View!.FindViewById<TextInputLayout>(Resource.Id.createSignature_authorName_inputLayout)!;
        this.selectedTypeTextView = this.View!.FindViewById<TextView>(Resource.Id.createSignature_signature_type_textView)!;
        this.drawHintTextView = this.View!.FindViewById<TextView>(Resource.Id.createSignature_signature_drawHint_textView)!;
        this.clearButton = this.View!.FindViewById<MaterialButton>(Resource.Id.createSignature_clear_materialButton)!;
        this.disclaimerTextView = this.View!.FindViewById<TextView>(Resource.Id.createSignature_disclaimer_textView)!;
    }

    private void InitSignaturePadView()
    {
        this.signatureContainerView = this.View!.FindViewById<FrameLayout>(Resource.Id.createSignature_signatureContainer_frameLayout)!;
        // The pad is created in code rather than inflated from the layout, then stretched to fill
        // its container.
        this.signaturePadView = new SignaturePadView(signatureContainerView.Context);
        this.signatureContainerView.AddView(this.signaturePadView);

        this.signaturePadView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        // The pad's own line, caption, prompt and clear label are hidden. This leaves a bare
        // drawing surface, and the fragment's clear button takes over clearing.
        this.signaturePadView.SignatureLine.Visibility = ViewStates.Gone;
        this.signaturePadView.Caption.Visibility = ViewStates.Gone;
        this.signaturePadView.Caption.Text = string.Empty;
        this.signaturePadView.SignaturePrompt.Visibility = ViewStates.Gone;
        this.signaturePadView.ClearLabelText = string.Empty;
        this.signaturePadView.StrokeWidth = 2;
    }

    private void OnClearButtonClick(object? sender, EventArgs e)
    {
        // This only clears the pad. Hiding the button and resetting the view model's image data
        // happen in OnSignaturePadViewCleared.
        this.signaturePadView.Clear();
    }

    private void OnSignaturePadViewCleared(object? sender, EventArgs e)
    {
        this.ClearButtonVisible = false;
        this.ViewModel.ClearImageData();
    }

    /// <summary>
    /// The handler is async void because it is an event handler. The button is shown before the
    /// image is rendered, so it appears even while the PNG is still being produced.
    /// </summary>
    private async void OnSignaturePadViewStrokeCompleted(object? sender, EventArgs e)
    {
        this.ClearButtonVisible = true;
        await this.UpdateSignatureBytesAsync();
    }

    private async Task UpdateSignatureBytesAsync()
    {
        // The whole pad is re-rendered after every stroke, so the view model always holds the full
        // signature, not just the last stroke. A null stream resets the image data instead.
        var image = await this.signaturePadView!.GetImageStreamAsync(SignatureImageFormat.Png);
        if (image == null)
        {
            this.ViewModel.ClearImageData();
            return;
        }

        var imageBytes = StreamToByteArray(image);
        // The casts truncate toward zero, so a pad point at (12.7, 3.2) becomes Point (12, 3).
        var points = this.signaturePadView.Points.Select(el => new Point((int)el.X, (int)el.Y)).ToArray();

        this.ViewModel.UpdateImageData(imageBytes, points);
    }

    /// <summary>
    /// A MemoryStream is returned through ToArray, which copies its entire contents regardless of
    /// position. Any other stream is copied from its current position in 16 KB chunks until Read
    /// returns 0. For example, 40,000 bytes are read as 16384, 16384, then 7232. The source stream
    /// is not disposed here.
    /// </summary>
    private static byte[] StreamToByteArray(Stream stream)
    {
        if (stream is MemoryStream ms)
        {
            return ms.ToArray();
        }

        const int bufferSize = 16384;
        var buffer = new byte[bufferSize];

        using MemoryStream memoryStream = new MemoryStream();
        int bytesRead;
        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            memoryStream.Write(buffer, 0, bytesRead);
        }

        return memoryStream.ToArray();
    }
}
