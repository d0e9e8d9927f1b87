/*
 * Hosts an editable PDF form inside an abstract Android activity. It loads the PDF named in the
 * intent, hands rendering, field selection, zoom and value filling to a PdfWrapperService, and
 * reacts to that service's events (filling progress, view-mode changes, selection changes) by
 * updating the toolbar, the bottom navigation bar and the searchable side list of fields. The form
 * data is read once from a JSON file in RefreshData and then shared by the service, the side-menu
 * adapter and the navigation manager. Navigation controls appear only after the Start button
 * switches editing on. Saving, completing, sending, image capture and the next-step screen are
 * left to subclasses through abstract members, and results from the signature, recipient, exit and
 * lookup screens return through OnActivityResult.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Com.Wasabeef.Blurry;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Common.Droid.Utility.Actions;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Common.Droid.Views;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using PSPDFKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Android.Widget.AdapterView;
using static AndroidX.AppCompat.Widget.PopupMenu;
using CardView= AndroidX.CardView.Widget.CardView;


namespace Mobile.Core.Forms.Droid
{
    public abstract class BaseFormEditor : BaseCoreCompatActivity, IDatePicker
    {
        /// <summary>
        /// Resolved once from the static TinyIoC container when the class is first used; every
        /// localized text below, including CUSTOMER_LABEL, reads from it.
        /// </summary>
        private static readonly IFormsStrings FormsStrings = TinyIoC.TinyIoCContainer.Current.Resolve<IFormsStrings>();
        /// <summary>
        /// Request codes passed to StartActivityForResult and matched in OnActivityResult. Only
        /// SIGNATURE_PAD is started by this class; a Result.Ok with EXIT_FORM simply closes the
        /// editor.
        /// </summary>
        public const int EXIT_FORM = 130;
        public const int SIGNATURE_PAD = 137;
        public const int LOOKUP_DATA_SELECTION = 138;
        /// <summary>
        /// Filled by TinyIoC property injection. OnCreate reads Configuration for the PDF library
        /// key, and PathUtility is used to read the form data, flatten PDFs and resolve signature
        /// paths.
        /// </summary>
        [TinyIoC.Inject]
        public IPathUtility PathUtility { get; set; }
        [TinyIoC.Inject]
        public IConfiguration Configuration { get; set; }
        protected override int LayoutResource => Resource.Layout.FormEditor;
        protected override int ToolbarResource => Resource.Id.ToolbarForms;
        private CardView ClearFieldsContainer;
        /// <summary>
        /// Signed horizontal offset of the clear-fields card, whose sign records its state.
        /// InitClearFieldsButtonsBar sets it to width * -0.8, for example -400 for a 500 px card,
        /// which is collapsed. Each toggle flips the sign: 400 means expanded at translation 0, and
        /// -400 means collapsed again.
        /// </summary>
        public float TraslateFactorBottomMenu;
        /// <summary>
        /// Recomputed on every read, as a file under DocumentPaths.Root.
        /// </summary>
        public static string EMPLOYEES_LIST_FILENAME => TinyIoC.TinyIoCContainer.Current.Resolve<IPathUtility>().GetAbsolutePath(DocumentPaths.Root, "employeesList.txt");
        /// <summary>
        /// Intent extra keys this activity reads: the PDF path, the JSON list of tech roles, the
        /// new-form flag, the roles and the customer contacts.
        /// </summary>
        public static string PDF_PATH = "PDF_PATH";
        public static string TECH_ROLE = "TECH_ROLE";
        public static string IS_NEW_FORM = "IS_NEW_FORM";
        /// <summary>
        /// JSON file that RefreshData deserializes into FormData when FormData has not been set
        /// yet.
        /// </summary>
        public static string PDF_FORM_DATA_FILENAME => TinyIoC.TinyIoCContainer.Current.Resolve<IPathUtility>().GetAbsolutePath(DocumentPaths.Root, "pdfFormData.txt");
        public static string ROLES = "ROLES";
        public static string CUSTOMER_CONTACTS = "CUSTOMER_CONTACTS";
        /// <summary>
        /// Lower-cased and then capitalized after spaces. OnActivityResult compares the role chosen
        /// on the next screen against this label to decide between customers and employees.
        /// </summary>
        public static string CUSTOMER_LABEL => FormsStrings.Customer.ToLower().CapitalizeAfter(" ");

        private RelativeLayout BottomBarContainer;
        private LinearLayout NavigationBar;
        private FormNavigationToolbarManager FormNavigationToolbarManager;

        private AppCompatImageView MenuButton { get; set; }
        public LinearLayout SidePanelContent { get; set; }

        private ProgressBar ProgressDownloadFields { get; set; }
        private ConstraintLayout FieldsSection { get; set; }
        public SideMenuFormListAdapter SideMenuForm { get; set; }
        public RecyclerView FieldsSelectorRV { get; set; }

        public AndroidX.AppCompat.Widget.SearchView FieldLabelSearch { get; set; }
        public MaterialButton ButtonMode { get; set; }
        public MaterialButton ButtonFilterModeMenu { get; set; }

        public MaterialButton ButtonPreview { get; set; }


        private string SearchQueryMenu { get; set; }

        public CommonFormManagerFormData FormData { get; set; }

        private ImageView ToggleClearFieldsBar { get; set; }

        public MaterialButton StartEditMode { get; set; }
        public PdfWrapperService PdfWrapperService { get; set; }
        private ImageView NextFieldButton { get; set; }
        private ImageView PrevFieldButton { get; set; }
        private TextView CurrentFieldTV { get; set; }
        private ImageView ZoomButton { get; set; }
        private View PopupContentLayout { get; set; }
        private TextView FieldInfoText { get; set; }
        private TextView FieldInfoSubText { get; set; }
        private MaterialButton ButtonComplete { get; set; }
        private MaterialButton ButtonSend { get; set; }
        private ImageView ViewEyeOption { get; set; }
        private IMenuItem OptionMenuItem { get; set; }
        private View ToolbarMenuItemView { get; set; }

        public string DocumentsDirectory => System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// Set once the clear-fields card has a real width, so the collapse offset is computed only
        /// once.
        /// </summary>
        private bool IsClearFieldsButtonsBarInitialized;
        /// <summary>
        /// Becomes true only when Start is tapped. OnConfigurationChanged reads it to request
        /// re-zooming after a configuration change.
        /// </summary>
        private bool IsEditing;
        /// <summary>
        /// The tooltip above the navigation bar. A new PopupWindow is created each time one is
        /// shown, and it is reused for the later dismiss checks.
        /// </summary>
        private PopupWindow PopUp;
        /// <summary>
        /// Controls both the leave-without-saving prompt in GoBack and the visibility of the Save
        /// Draft menu item.
        /// </summary>
        private bool NeedAskForSavingDraft { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is applied before base.OnCreate so that the views created afterwards use
            // the forms styling.
            SetTheme(Resource.Style.FormsTheme);

            // AdjustNothing lets the soft keyboard cover the window without resizing it, so the
            // PDF view and bottom bar keep their layout while a field is typed into.
            Window.SetSoftInputMode(SoftInput.AdjustNothing);
            base.OnCreate(savedInstanceState);

            try
            {
                PSPDFKitGlobal.Initialize(this, Configuration.PSPDFKITKeyAndroid);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Android.Widget.Toast.MakeText(this, FormsStrings.PdfLicenseIsNotValid, Android.Widget.ToastLength.Long).Show();
                Finish();
            }
            // Stays null when the intent carries no PDF_PATH extra, and InitPdf then receives
            // null.
            Android.Net.Uri PDFDocumentUri = null;
            if (Intent.Extras.ContainsKey(PDF_PATH))
            {
                PDFDocumentUri = Android.Net.Uri.FromFile(new Java.IO.File(Intent.GetStringExtra(PDF_PATH)));
            }

            // The same role list goes to both the service and the side-menu adapter, so the fields
            // shown on the page and in the list are restricted by the same roles.
            List<string> techRoleToConstrainFieldsVisibility = JsonConvert.DeserializeObject<List<string>>(
                     Intent.GetStringExtra(TECH_ROLE));

            // The callbacks route zoom changes, image and signature field taps, and image loading
            // back into this activity. Image loading is implemented by subclasses through
            // GetOrDownloadImage.
            PdfWrapperService = new PdfWrapperService(this, OnZoomChanged, OnImageSelected, OnSignatureSelected, GetOrDownloadImage);
            PdfWrapperService.SetTechRoles(techRoleToConstrainFieldsVisibility);
            PdfWrapperService.InitPdf(PDFDocumentUri);
            PdfWrapperService.IsNewForm = Intent.GetBooleanExtra(IS_NEW_FORM, false);
            PdfWrapperService.OnFormFillingOut += PDFBase_OnFormFillingOut;

            // Both mode buttons share ChangeViewMode, and PDF_ViewModeChanged keeps their text and
            // colour identical.
            ButtonMode = FindViewById<MaterialButton>(Resource.Id.ButtonMode);
            ButtonMode.Text = FormsStrings.ModeDefault;
            ButtonMode.Click += (sender, args) => ChangeViewMode();

            ButtonFilterModeMenu = FindViewById<MaterialButton>(Resource.Id.ButtonFilterModeMenu);
            ButtonFilterModeMenu.Text = FormsStrings.ModeDefault;
            ButtonFilterModeMenu.Click += (sender, args) => ChangeViewMode();

            ButtonPreview = FindViewById<MaterialButton>(Resource.Id.ButtonPreview);
            ButtonPreview.Text = FormsStrings.Preview;
            // Kept hidden until PDFBase_OnFormFillingOut first reports progress.
            ButtonPreview.AddClickHandler(PreviewMode);
            ButtonPreview.Visible(false);

            MenuButton = FindViewById<AppCompatImageView>(Resource.Id.MenuButton);
            MenuButton.Click += (sender, args) => MenuClick();

            SidePanelContent = FindViewById<LinearLayout>(Resource.Id.SidePanelContent);

            // The progress bar shows and the field section stays hidden until MenuClick first
            // opens the side panel and swaps them.
            ProgressDownloadFields = FindViewById<ProgressBar>(Resource.Id.ProgressDownloadFields);
            ProgressDownloadFields.Visible(true);

            FieldsSection = FindViewById<ConstraintLayout>(Resource.Id.FieldsSection);
            FieldsSection.Visible(false);

            SideMenuForm = new SideMenuFormListAdapter(this, techRoleToConstrainFieldsVisibility, OnSideMenuItemClick);

            FieldsSelectorRV = FindViewById<RecyclerView>(Resource.Id.FieldsSelectorRV);
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            FieldsSelectorRV.SetLayoutManager(layoutManager);
            FieldsSelectorRV.SetAdapter(SideMenuForm);

            FieldLabelSearch = FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.FieldSearch);
            FieldLabelSearch.QueryHint = FormsStrings.TypeToSearch;
            // Every keystroke stores the query and rebuilds the filtered side list immediately.
            FieldLabelSearch.QueryTextChange += (s, e) =>
            {
                SearchQueryMenu = e.NewText;
                RefreshSidePanel();
                e.Handled = true;
            };
            // On submit the list is rebuilt the same way and focus is taken off the search field.
            FieldLabelSearch.QueryTextSubmit += (s, e) =>
            {
                SearchQueryMenu = e.Query;
                RefreshSidePanel();
                ((AndroidX.AppCompat.Widget.SearchView)s).ClearFocus();
            };

            BottomBarContainer = FindViewById<RelativeLayout>(Resource.Id.BottomBar);
            NavigationBar = FindViewById<LinearLayout>(Resource.Id.NavigationBar);
            ClearFieldsContainer = FindViewById<CardView>(Resource.Id.ClearFieldsContainer);
            TextView ButtonClearForm = FindViewById<TextView>(Resource.Id.TapClearFieldsButton);
            ButtonClearForm.Text = FormsStrings.ClearAllFields;
            ButtonClearForm.AddClickHandler(TapClearFields, 1000);

            ToggleClearFieldsBar = FindViewById<ImageView>(Resource.Id.ToggleClearFieldsBar);
            ToggleClearFieldsBar.AddClickHandler(ToggleClearFieldsButtonsBarClick);

            // Subscribed only after the mode buttons and the current-field label exist, because
            // both handlers write to them.
            PdfWrapperService.ViewModeChanged += PDF_ViewModeChanged;
            PdfWrapperService.PDFObjectSelectionChanged += PDFObjectSelectionChanged;

            // Shares the same service instance; it receives the form data in RefreshData and is
            // then used for first, next and previous field moves.
            FormNavigationToolbarManager = new FormNavigationToolbarManager(PdfWrapperService);

            StartEditMode = FindViewById<MaterialButton>(Resource.Id.StartEditMode);
            StartEditMode.Text = FormsStrings.Start;
            // A new form needs the draft prompt as soon as editing starts. An existing form gets
            // the flag later, from the first fill event in PDFBase_OnFormFillingOut.
            StartEditMode.AddClickHandler(() => { NeedAskForSavingDraft = PdfWrapperService.IsNewForm; IsEditing = true; SetEditing(IsEditing); }, 1000);

            NextFieldButton = FindViewById<ImageView>(Resource.Id.NextFieldButton);
            NextFieldButton.AddClickHandler(NextField, 100);
            PrevFieldButton = FindViewById<ImageView>(Resource.Id.PrevFieldButton);
            PrevFieldButton.AddClickHandler(PrevField, 100);
            ZoomButton = FindViewById<ImageView>(Resource.Id.ZoomButton);
            ZoomButton.AddClickHandler(ZoomButtonNavigationBar, 100);
            FieldInfoText = FindViewById<TextView>(Resource.Id.FieldInfoText);
            FieldInfoText.Text = FormsStrings.RequiredFieldsCompleted;
            FieldInfoSubText = FindViewById<TextView>(Resource.Id.FieldInfoSubText);
            ButtonComplete = FindViewById<MaterialButton>(Resource.Id.ButtonComplete);
            ButtonComplete.Text = FormsStrings.FormComplete;
            ButtonComplete.AddClickHandler(HandleCompleteButton, 1000);
            ButtonSend = FindViewById<MaterialButton>(Resource.Id.ButtonSend);
            ButtonSend.Text = FormsStrings.Send;
            ButtonSend.AddClickHandler(FormStatusSendActivity, 1000);
            ViewEyeOption = FindViewById<ImageView>(Resource.Id.ViewOption);
            ViewEyeOption.Click += (s, e) =>
            {
                // Flips the border display flag, swaps the eye icon to match, and redraws the
                // custom annotations so the change is visible at once.
                PdfWrapperService.ShowBordersAndOutLines = !PdfWrapperService.ShowBordersAndOutLines;
                ViewEyeOption.SetImageResource(PdfWrapperService.ShowBordersAndOutLines ?
                Resource.Drawable.ic_eye_view_svg :
                Resource.Drawable.ic_eye_hide_svg);
                PdfWrapperService.ShowCustomAnnotions(false);
            };

            CurrentFieldTV = FindViewById<TextView>(Resource.Id.CurrentFieldTV);
            HandleCurrentFieldTouch();

            // With IsEditing still false, the && in SetEditing skips the calculation check, so
            // FormData, which is null at this point, is not read. The navigation controls start
            // hidden and Start starts shown.
            SetEditing(IsEditing);

            // Inflated once and reused as the content of every tooltip; only its text changes.
            PopupContentLayout = LayoutInflater.Inflate(Resource.Layout.PopupContent, null);

            // Runs last because it raises the filling-out event and refreshes the side panel, and
            // both write to the views wired above.
            RefreshData();
        }

        private void HandleCurrentFieldTouch()
        {
            // Both locals are captured by the touch lambda, so _lastClickTime persists between
            // touches for the life of the subscription.
            long _lastClickTime = 0;
            long _timeOutFieldClick = 300;

            CurrentFieldTV.Touch += (s, e) =>
            {
                var handled = false;

                // On press, the tooltip is requested with a 300 ms reveal delay and the press time
                // is recorded.
                if (e.Event.Action == MotionEventActions.Down)
                {
                    handled = true;
                    DisplayPopupWindow(NavigationBar, _timeOutFieldClick);
                    _lastClickTime = SystemClock.ElapsedRealtime();
                }
                else if (e.Event.Action == MotionEventActions.Up)
                {
                    handled = true;
                    // A release within 300 ms counts as a tap: a press at 1000 ms and a release at
                    // 1200 ms (200 < 300) zooms to the field and runs its action. A release at
                    // 1500 ms only closes the tooltip, because the press was held.
                    if (SystemClock.ElapsedRealtime() - _lastClickTime < _timeOutFieldClick)
                    {
                        PdfWrapperService.ZoomCurrentPDFObject();
                        PdfWrapperService.HandleSelectedOrClickedAction(PdfWrapperService.CurrentSelectedPDFObject);
                    }
                    // Every release closes the tooltip. After a quick tap it never became visible,
                    // because its reveal was still waiting out the delay.
                    DismissToolTip();
                }

                e.Handled = handled;
            };
        }

        /// <summary>
        /// Writes a flattened copy named "preview.pdf" while a progress dialog is shown, then opens
        /// it in the PDF presenter. Nothing opens when the path comes back empty.
        /// </summary>
        private async void PreviewMode()
        {
            string pdfFlattenedPath = null;
            await RunWithProgressDialog(FormsStrings.Saving,
                async () =>
                {
                    // Gives the UI thread a turn to show the progress dialog before the
                    // synchronous flatten call runs.
                    await Task.Yield();
                    pdfFlattenedPath = PdfWrapperService.SaveFlattenPdf(PathUtility, PDFBase.FlattenType.Preview, "preview.pdf");
                });

            if (!pdfFlattenedPath.IsEmpty())
            {
                IntentActionsUtility.OpenPDFPresenter(pdfFlattenedPath, this);
            }
        }

        private void HandleCompleteButton()
        {
            // Confirmation dialog. Only the positive button goes on to CompleteForm; any other
            // button leaves the form unchanged.
            var simpleAlertDialog = new SimpleAlertDialog(this, FormsStrings.CompleteForm, FormsStrings.CompletingForm,
                FormsStrings.ContinueForm, FormsStrings.Cancel, null, global::Android.Resource.Drawable.IcDialogAlert);

            simpleAlertDialog.EventDialog += (sender, e) =>
            {
                if (e.Which == (int)DialogButtonType.Positive)
                {
                    CompleteForm();
                }
            };
            simpleAlertDialog.Show(true);
        }

        #region Send, Save Local and Notifications

        /// <summary>
        /// The form is saved as Complete first, and the Guid it returns names the flattened file,
        /// for example "&lt;guid&gt;.pdf". Flattening therefore has to follow the save.
        /// </summary>
        private async void CompleteForm()
        {
            Guid? guid = null;
            string pdfFlattenedPath = null;
            await RunWithProgressDialog(FormsStrings.Saving, async () =>
            {
                guid = await Save(FormStatus.Complete);

                pdfFlattenedPath = PdfWrapperService.SaveFlattenPdf(PathUtility, PDFBase.FlattenType.Complete, $"{guid}.pdf");
            });

            // The completion screen needs both the saved id and the flattened file; if either is
            // missing, a generic error toast is shown instead.
            if (guid != null && !pdfFlattenedPath.IsEmpty())
            {
                FormStatusCompleteActivity(guid.Value, pdfFlattenedPath);
            }
            else
            {
                Android.Widget.Toast.MakeText(this, FormsStrings.SomethingWentWrong, Android.Widget.ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Saves under the form's current stored status, converted from its int form, and clears
        /// the flag so GoBack no longer prompts.
        /// </summary>
        private async Task SaveDraft()
        {
            await Save(FormUtilities.ConvertIntToEnumStatus(FormData.Status));
            NeedAskForSavingDraft = false;
        }
        /// <summary>
        /// A form that is already Signed keeps that status; otherwise these save as InProgress or
        /// OutForSignature respectively.
        /// </summary>
        protected async Task<Guid> SaveInProgressOrSigned() => await Save(PdfWrapperService.FormDetail.Status == (int)FormStatus.Signed ? FormStatus.Signed : FormStatus.InProgress);
        protected async Task<Guid> SaveOutForSignatureOrSigned() => await Save(PdfWrapperService.FormDetail.Status == (int)FormStatus.Signed ? FormStatus.Signed : FormStatus.OutForSignature);
        #endregion Send, Save Local and Notifications

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.FormEditorToolbar, menu);
            OptionMenuItem = menu.FindItem(Resource.Id.FormOption);
            // The overflow item is hidden when interaction with a signed form is disabled, which
            // removes Save Draft and Send from the toolbar.
            OptionMenuItem.SetVisible(!FormUtilities.IsSignedFormInteractionDisabled(PdfWrapperService.FormDetail));
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.FormOption)
            {
                // Looks up the toolbar's view for this action item so it can anchor the popup and
                // show a highlight; the popup's dismiss handler clears the highlight.
                ToolbarMenuItemView = FindViewById(item.ItemId);
                ToolbarMenuItemView.Background = GetDrawable(Resource.Color.threeDotsSelected);
                ShowPopupOption(ToolbarMenuItemView);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void ShowPopupOption(View v)
        {
            var popupMenu = new AndroidX.AppCompat.Widget.PopupMenu(this, v, 0, 0, Resource.Style.ToolbarPopupMenu);
            popupMenu.MenuInflater.Inflate(Resource.Menu.OptionMenu, popupMenu.Menu);

            IMenuItem saveDraftItem = popupMenu.Menu.FindItem(Resource.Id.FormSave);
            saveDraftItem.SetTitle(FormsStrings.SaveDraft);
            // Save Draft is offered only while there are changes that would otherwise trigger the
            // leave prompt.
            saveDraftItem.SetVisible(NeedAskForSavingDraft);

            IMenuItem sendFormItem = popupMenu.Menu.FindItem(Resource.Id.FormSend);
            sendFormItem.SetTitle(FormsStrings.SendForm);

            popupMenu.MenuItemClick += (s1, arg1) =>
            {
                if (arg1.Item.ItemId == Resource.Id.FormSave)
                {
                    arg1.Item.SetEnabled(false);
                    // The draft save is started on the thread pool and not awaited, so the handler
                    // returns straight away.
                    _ = Task.Run(async () => { await SaveDraft(); });
                    arg1.Item.SetEnabled(true);
                }

                if (arg1.Item.ItemId == Resource.Id.FormSend)
                {
                    arg1.Item.SetEnabled(false);
                    FormStatusSendActivity();
                    arg1.Item.SetEnabled(true);
                }
            };

            popupMenu.DismissEvent += (s2, arg2) =>
            {
                // Clears the highlight set in OnOptionsItemSelected whenever the popup closes,
                // whichever way it closes.
                ToolbarMenuItemView.Background = GetDrawable(Android.Resource.Color.Transparent);
            };
            popupMenu.Show();
        }

        /// <summary>
        /// Raised by the service while fields are filled, and once from RefreshData. Every view
        /// update is wrapped in EnsureRunOnUiThread so the handler works whichever thread raises
        /// the event.
        /// </summary>
        private async void PDFBase_OnFormFillingOut(FillingOutFormArgs myArgs)
        {
            // Shows progress on required fields assigned to the current user, for example "3/5".
            EnsureRunOnUiThread(() => FieldInfoSubText.Text = $"{myArgs.RequiredFieldsAssignedToMeCompletedCount}/{myArgs.RequiredFieldsAssignedToMeCount}");
            bool formInteractionDisabled = FormUtilities.IsSignedFormInteractionDisabled(PdfWrapperService.FormDetail);

            // Counts that are equal, such as 5/5 or 0/0, on a form that is not locked count as
            // complete. The counter turns green and, after a 500 ms pause that keeps the green
            // count visible, is replaced by the action buttons.
            if ((myArgs.RequiredFieldsAssignedToMeCompletedCount == myArgs.RequiredFieldsAssignedToMeCount) &&
                !formInteractionDisabled)
            {
                EnsureRunOnUiThread(() => FieldInfoSubText.SetTextColor(GetColor(Resource.Color.greenBorderAnnot)));
                await Task.Delay(500);
                EnsureRunOnUiThread(() =>
                {
                    // When Complete is offered, Send is the grey secondary button. When it is not,
                    // Send becomes the orange primary button labelled Next.
                    bool isNeededOut = myArgs.ShowCompleteOption(PdfWrapperService.FormDetail);
                    FieldInfoSubText.Visible(false);
                    FieldInfoText.Visible(false);
                    ButtonPreview.Visible(true);
                    ButtonSend.Visible(true);
                    ButtonComplete.Visible(isNeededOut);
                    ButtonSend.BackgroundTintList = !isNeededOut ? ContextCompat.GetColorStateList(this, Resource.Color.orangeButton) : ContextCompat.GetColorStateList(this, Resource.Color.silverSolitude);
                    ButtonSend.SetTextColor(!isNeededOut ? GetColor(Resource.Color.standardWhite) : GetColor(Resource.Color.shuttleGrey));

                    if (!isNeededOut)
                    {
                        ButtonSend.Text = FormsStrings.Next;
                    }
                });
            }
            else
            {
                // Incomplete or locked: the counter returns to white, Complete and Send are
                // hidden, and Preview stays available.
                EnsureRunOnUiThread(() =>
                {
                    FieldInfoSubText.SetTextColor(GetColor(Resource.Color.standardWhite));
                    FieldInfoSubText.Visible(true);
                    FieldInfoText.Visible(true);
                    ButtonComplete.Visible(false);
                    ButtonSend.Visible(false);
                    ButtonPreview.Visible(true);
                });
            }

            // After any fill event a prompt is needed if editing is allowed or the form is new.
            NeedAskForSavingDraft = PdfWrapperService.IsEditingAllowed || PdfWrapperService.IsNewForm;
        }
        private void ConfigureNavigationBar(bool isEditing)
        { 
            // The service's editing flag is set first; OnZoomChanged and the fill handler read it.
            PdfWrapperService.IsEditingAllowed = isEditing;
            StartEditMode.Visible(!isEditing);
            // Invisible rather than Gone, so the hidden controls keep their space and the bar does
            // not reflow when editing starts.
            NextFieldButton.Visibility = isEditing ? ViewStates.Visible : ViewStates.Invisible;
            PrevFieldButton.Visibility = isEditing ? ViewStates.Visible : ViewStates.Invisible;
            ZoomButton.Visibility = isEditing ? ViewStates.Visible : ViewStates.Invisible;
            CurrentFieldTV.Visibility = isEditing ? ViewStates.Visible : ViewStates.Invisible;
            ClearFieldsContainer.Visible(isEditing);
            // The old highlight is cleared before the first empty field becomes the current
            // selection.
            PdfWrapperService.ClearSelectedPdfField();
            PdfWrapperService.CurrentSelectedPDFObject = FormNavigationToolbarManager.MoveToFirstEmptyField();
        }

        private void SetEditing(bool isEditing)
        {
            // Only entering edit mode on a form with calculate actions shows the warning. In that
            // case the navigation bar is configured only when OK is pressed.
            if (isEditing && PdfWrapperService.ContainsFormCalculateAnnotationActions(FormData.GetAllPdfObject()))
            {
                var simpleAlertDialog = new SimpleAlertDialog(this, FormsStrings.Warning, FormsStrings.FormCalculationWarning,
                FormsStrings.Ok, null, null, global::Android.Resource.Drawable.IcDialogAlert);
                simpleAlertDialog.EventDialog += (sender, e) =>
                {
                    if (e.Which == (int)DialogButtonType.Positive)
                    {
                        ConfigureNavigationBar(isEditing);
                    }
                };
                simpleAlertDialog.Show(false);
            }
            else
            {
                ConfigureNavigationBar(isEditing);
            }
        }

        /// <summary>
        /// Control the button in navigation bar that zoom the PDF elements and remove the zoom on it.
        /// </summary>
        private void ZoomButtonNavigationBar()
        {
            // Any zoom above 1.01 counts as zoomed in, so a value such as 1.005 is treated as the
            // normal view.
            if (PdfWrapperService.GetZoom() > 1.01f)
            {
                PdfWrapperService.ResetZoom();

                PdfWrapperService.ClearSelectedPdfField();

                // After zooming out and clearing the selection, the keyboard is hidden from the
                // PDF fragment's view.
                HiddenKeyboard(PdfWrapperService.GetPdfFragmentView);
            }
            else
            {
                PdfWrapperService.ZoomCurrentPDFObject();
            }
        }

        /// <summary>
        /// The icon follows the same 1.01 threshold and is updated only while editing is allowed.
        /// </summary>
        private void OnZoomChanged(float currentZoom)
        {
            if (PdfWrapperService.IsEditingAllowed)
            {
                if (currentZoom > 1.01f)
                {
                    ZoomButton.SetImageResource(Resource.Drawable.ic_unfocus_svg);
                }
                else
                {
                    ZoomButton.SetImageResource(Resource.Drawable.ic_focus_svg);
                }
            }
        }

        /// <summary>
        /// Returns true only when it actually closed a showing tooltip, which lets
        /// DisplayPopupWindow behave as a toggle.
        /// </summary>
        private bool DismissToolTip()
        {
            if (PopUp != null && PopUp.IsShowing)
            {
                PopUp.Dismiss();
                return true;
            }

            return false;
        }

        private void DisplayPopupWindow(View anchorView, long showTimeout)
        {
            // A press while a tooltip is showing only closes it, and without a selected field
            // nothing is shown.
            if (!DismissToolTip())
            {
                if (PdfWrapperService.CurrentSelectedPDFObject != null)
                {
                    // Highlights the label while the tooltip is up; the DismissEvent handler below
                    // restores the normal colour.
                    CurrentFieldTV.SetBackgroundColor(GetColor(Resource.Color.primaryPdfColorSelected));

                    PopUp = new PopupWindow(this);
                    PopupContentLayout.FindViewById<TextView>(Resource.Id.PopupText).Text = PdfWrapperService.CurrentSelectedPDFObject.GetDisplayName();
                    PopUp.ContentView = PopupContentLayout;
                    PopUp.Height = WindowManagerLayoutParams.WrapContent;
                    PopUp.Width = WindowManagerLayoutParams.WrapContent;
                    PopUp.OutsideTouchable = false;
                    PopUp.Focusable = false;
                    PopUp.SetBackgroundDrawable(null);
                    // Measuring with Unspecified specs gives the content's natural size before its
                    // first layout, which the initial placement needs.
                    PopUp.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    // Centres the tooltip above the anchor. For an anchor 1000 x 120 and content
                    // 300 x 80, x = 500 - 150 = 350 and y = -120 - 80 = -200. The -anchor height
                    // moves it from below the anchor to its top, and the -content height lifts it
                    // clear of the bar.
                    PopUp.ShowAsDropDown(anchorView, anchorView.Width / 2 - PopUp.ContentView.MeasuredWidth / 2, -anchorView.Height - PopUp.ContentView.MeasuredHeight);
                    // Kept invisible until it has been repositioned with its laid-out size, then
                    // revealed after showTimeout.
                    PopUp.ContentView.Visibility = ViewStates.Invisible;
                    PopUp.ContentView.Post(() =>
                    {
                        // Re-centres using the real laid-out width and height, which can differ
                        // from the measured ones.
                        PopUp.Update(anchorView, anchorView.Width / 2 - PopUp.ContentView.Width / 2, -anchorView.Height - PopUp.ContentView.Height, PopUp.Width, PopUp.Height);
                        PopUp.ContentView.PostDelayed(() => PopUp.ContentView.Visibility = ViewStates.Visible, showTimeout);
                    });
                    // Tapping the tooltip itself also closes it.
                    PopUp.ContentView.AddClickHandler(() => PopUp?.Dismiss(), 1000);
                    PopUp.DismissEvent += (sender, e) =>
                    {
                        CurrentFieldTV.SetBackgroundColor(GetColor(Resource.Color.primaryPdfColor));
                    };
                }
            }
        }


        private void PrevField()
        {
            // The current highlight is cleared before the manager picks the previous field, which
            // becomes the new selection.
            PdfWrapperService.ClearSelectedPdfField();
            PdfWrapperService.CurrentSelectedPDFObject = FormNavigationToolbarManager.MoveToPreviousField();
        }

        private void NextField()
        {
            // Same order as PrevField, but moving to the next field.
            PdfWrapperService.ClearSelectedPdfField();
            PdfWrapperService.CurrentSelectedPDFObject = FormNavigationToolbarManager.MoveToNextField();
        }

        private void PDFObjectSelectionChanged(object sender, SelectedPdfObjEventArgs selectedPdfObjEventArgs)
        {
            // Any change of selection closes the tooltip first.
            DismissToolTip();
            // A null selection only clears the label and returns, skipping the side list, zoom and
            // annotation updates below.
            if (selectedPdfObjEventArgs.CurrentPdfObj == null)
            {
                CurrentFieldTV.Text = string.Empty;
                return;
            }
            else if (selectedPdfObjEventArgs.PreviousPdfObj != null)
            {
                // When the new selection shares the previous one's field name, only the previous
                // object is updated, with the first flag false. When the names differ, every
                // widget of the previous name gets false and the other widgets of the new name get
                // true.
                if (selectedPdfObjEventArgs.PreviousPdfObj.GetPdfFieldName() == selectedPdfObjEventArgs.CurrentPdfObj?.GetPdfFieldName())
                {
                    PdfWrapperService.UpdateAnnotation(selectedPdfObjEventArgs.PreviousPdfObj, false, false);
                }
                else
                {
                    //update existing control with format action changes
                    FormData.GetAllPdfObject(false)
                        .Where(x => x.GetPdfFieldName() == selectedPdfObjEventArgs.PreviousPdfObj?.GetPdfFieldName()).ToList().ForEach(x => { PdfWrapperService.UpdateAnnotation(x, false, false); });

                    //update newly selected control with format action changes
                    FormData.GetAllPdfObject(false)
                        .Where(x => x.GetPdfFieldName() == selectedPdfObjEventArgs.CurrentPdfObj?.GetPdfFieldName() && x.FieldId != selectedPdfObjEventArgs.CurrentPdfObj?.FieldId).ToList().ForEach(x => { PdfWrapperService.UpdateAnnotation(x, true, false); });
                }
            }
            else
            {
                //update newly selected control with format action changes
                FormData.GetAllPdfObject(false)
                    .Where(x => x.GetPdfFieldName() == selectedPdfObjEventArgs.CurrentPdfObj?.GetPdfFieldName() && x.FieldId != selectedPdfObjEventArgs.CurrentPdfObj?.FieldId).ToList().ForEach(x => { PdfWrapperService.UpdateAnnotation(x, true, false); });
            }

            // The side list, the navigation manager's position, the label and the zoom are brought
            // in line with the new field, and the current object is updated last with both flags
            // true.
            SideMenuForm.SetSelected(selectedPdfObjEventArgs.CurrentPdfObj);
            // Takes the service's current object rather than the event argument.
            FormNavigationToolbarManager.CurrentPDFObject = PdfWrapperService.CurrentSelectedPDFObject;
            CurrentFieldTV.Text = selectedPdfObjEventArgs.CurrentPdfObj?.GetDisplayName();
            PdfWrapperService.ZoomCurrentPDFObject();

            PdfWrapperService.UpdateAnnotation(selectedPdfObjEventArgs.CurrentPdfObj, true, true);
        }

        private void PDF_ViewModeChanged()
        {
            // Both mode buttons show the same text and colour: required fields, signatures only,
            // or the default for any other mode.
            if (PdfWrapperService.ViewMode == Common.Constants.ViewMode.FieldsRequired)
            {
                ButtonMode.Text = FormsStrings.ModeRequired;
                ButtonMode.SetBackgroundColor(GetColor(Resource.Color.primaryPdfColorF2));
                ButtonFilterModeMenu.Text = FormsStrings.ModeRequired;
                ButtonFilterModeMenu.SetBackgroundColor(GetColor(Resource.Color.primaryPdfColorF2));
            }
            else if (PdfWrapperService.ViewMode == Common.Constants.ViewMode.SignaturesOnly)
            {
                ButtonMode.Text = FormsStrings.ModeSignature;
                ButtonMode.SetBackgroundColor(GetColor(Resource.Color.desertF2));
                ButtonFilterModeMenu.Text = FormsStrings.ModeSignature;
                ButtonFilterModeMenu.SetBackgroundColor(GetColor(Resource.Color.desertF2));
            }
            else
            {
                ButtonMode.Text = FormsStrings.ModeDefault;
                ButtonMode.SetBackgroundColor(GetColor(Resource.Color.shuttleGreyF2));
                ButtonFilterModeMenu.Text = FormsStrings.ModeDefault;
                ButtonFilterModeMenu.SetBackgroundColor(GetColor(Resource.Color.shuttleGreyF2));
            }
        }

        private void InitClearFieldsButtonsBar()
        {
            // Called on every global layout. It waits for a positive width, because before layout
            // the width is 0 and the offset would be 0, and it runs only once.
            if (IsClearFieldsButtonsBarInitialized || ClearFieldsContainer.Width <= 0)
            {
                return;
            }

            IsClearFieldsButtonsBarInitialized = true;
            // Slides 80% of the card off to the left; for a 500 px card that is -400 px, leaving
            // the toggle edge visible.
            TraslateFactorBottomMenu = ClearFieldsContainer.Width * -.8F;
            ClearFieldsContainer.Animate().TranslationX(TraslateFactorBottomMenu);
            ClearFieldsContainer.Visible(PdfWrapperService.IsEditingAllowed);
        }

        public void ToggleClearFieldsButtonsBarClick()
        {
            // Flipping the sign switches state. A negative value translates to that offset, which
            // is collapsed, and a positive value translates to 0, which is fully shown. The arrow
            // icon follows the state.
            TraslateFactorBottomMenu *= -1;
            ClearFieldsContainer.Animate().TranslationX(TraslateFactorBottomMenu < 0 ? TraslateFactorBottomMenu : 0);
            if (TraslateFactorBottomMenu > 0)
            {
                ToggleClearFieldsBar.SetImageResource(Resource.Drawable.ic_arrow_back_slide_svg);
            }
            else
            {
                ToggleClearFieldsBar.SetImageResource(Resource.Drawable.ic_arrow_forward_slide_svg);
            }
        }

        private void TapClearFields()
        {
            // The list position maps to the action taken in the click handler: 0 clears non-auto
            // fields and 1 clears all fields.
            var optionClearAll = new List<string>
            {
                FormsStrings.ClearNonAutoFields,
                FormsStrings.ClearAllFields
            };

            var adapter = new ArrayAdapter<string>(this, Resource.Layout.DialogItem, Resource.Id.MessageItem, optionClearAll);

            View ClearFormView = LayoutInflater.Inflate(Resource.Layout.ListMessageDialog, null);
            var dialogMsg = ClearFormView.FindViewById<TextView>(Resource.Id.tv_msg);
            // The format argument inserts a blank line into the localized message.
            dialogMsg.Text = string.Format(FormsStrings.ClearFieldsMessage, System.Environment.NewLine + System.Environment.NewLine);

            var dialogList = ClearFormView.FindViewById<ListView>(Resource.Id.lv_items);
            dialogList.Adapter = adapter;

            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            builder.SetView(ClearFormView)
                   .SetTitle(FormsStrings.ClearForm)
                   .SetCancelable(true)
                   .SetNegativeButton(FormsStrings.Cancel, (sender, e) => { });
            var dialog = builder.Create();
            dialog.Show();

            dialogList.ItemClick += (sender, e) =>
            {
                if (e.Position == 0)
                {
                    // Both clears are limited to the fields the tech roles allow.
                    FormData.ClearAllNotAutoFields(PdfWrapperService.TechRoles);
                }
                else if (e.Position == 1)
                {
                    FormData.ClearAllFields(PdfWrapperService.TechRoles);
                }

                // After clearing, the card toggles, the service reloads the form data, the custom
                // annotations are redrawn and the dialog closes. Cancel only closes the dialog.
                ToggleClearFieldsButtonsBarClick();
                PdfWrapperService.ReloadData(FormData);
                PdfWrapperService.ShowCustomAnnotions(false);
                dialog?.Dismiss();
            };
        }

        private void ChangeViewMode()
        {
            // The service advances the mode, then the side list is re-filtered for the new mode
            // and the annotations are redrawn.
            PdfWrapperService.ChangeViewMode();
            RefreshSidePanel();
            PdfWrapperService.ShowCustomAnnotions(false);
        }

        private bool OnSideMenuItemClick(PDFObject arg)
        {
            // Closes the panel and resets the search. SetQuery with false changes the text without
            // submitting.
            HandleSlideMenu(SidePanelContent);
            SearchQueryMenu = null;
            FieldLabelSearch.SetQuery(string.Empty, false);
            FieldLabelSearch.ClearFocus();

            // The chosen field becomes current and its selected-or-clicked action runs
            // immediately. Returning true reports the click as handled.
            PdfWrapperService.CurrentSelectedPDFObject = arg;
            PdfWrapperService.HandleSelectedOrClickedAction(arg);
            return true;
        }

        #region IDatePicker

        public void ShowDatePicker(string dateText, string dateFormat)
        {
            // An empty or unparseable text, for example "31/31/2020", falls back to the current
            // time. TryParse follows the current culture.
            if (dateText.IsEmpty() || !DateTime.TryParse(dateText, out DateTime date))
            {
                date = DateTime.Now;
            }

            // The fragment's Cancel and OK labels are the literals "CANCEL" and "OK".
            DatePickerFragment datePickerFragment = DatePickerFragment.NewInstance(date, dateFormat, true, "CANCEL", "OK");
            datePickerFragment.Show(SupportFragmentManager, null);
        }

        /// <summary>
        /// Date Selection, update selected data in the field
        /// </summary>
        /// <param name="date"></param>
        public void UpdateDateDisplay(DateTime date, string dateFormat)
        {
            // The picked date is written into the current field, using ToDateString when no format
            // is given and otherwise the field's format.
            PdfWrapperService.FillFieldValue(PdfWrapperService.CurrentSelectedPDFObject, new ActualFieldValue { Text = dateFormat == null ? date.ToDateString() : date.ToString(dateFormat) });
        }

        public void DeleteOnDatePicker()
        {
            // Clearing from the picker writes empty text into the current field.
            PdfWrapperService.FillFieldValue(PdfWrapperService.CurrentSelectedPDFObject, new ActualFieldValue { Text = string.Empty });
        }

        #endregion IDatePicker

        private void MenuClick()
        {
            // The list is rebuilt before it slides, so it reflects the current search and mode.
            // The progress bar then gives way to the field section.
            RefreshSidePanel();
            HandleSlideMenu(SidePanelContent);
            ProgressDownloadFields.Visible(false);
            FieldsSection.Visible();
        }

        public void RefreshSidePanel()
        {
            // Sorting before grouping keeps, for each FieldName, the widget with the lowest
            // TabOrder, and GroupBy keeps first-seen order. Widgets A(3), B(1), A(2) become B(1),
            // A(2).
            var items = FormData.GetAllPdfObject()
             .OrderBy(o => o.TabOrder)
             .GroupBy(i => i.FieldName)
             .Select(g => g.First())
             .ToList();

            if (!SearchQueryMenu.IsEmpty())
            {
                // Case-insensitive substring match on FieldName; an empty query keeps every item.
                items = items.Where(x => x.FieldName.IndexOf(SearchQueryMenu, StringComparison.InvariantCultureIgnoreCase) >= 0).ToList();
            }

            if (PdfWrapperService.ViewMode == Common.Constants.ViewMode.FieldsRequired)
            {
                // The mode filter runs after the search: required fields only, or items whose
                // FieldType is "Signature".
                items = items.FindAll(item => item.Required);
            }
            else if (PdfWrapperService.ViewMode == Common.Constants.ViewMode.SignaturesOnly)
            {
                items = items.FindAll(item => item.FieldType == "Signature");
            }
            SideMenuForm.CommonFormManagerFormData = FormData;
            // Items arrive already ordered, so the adapter keeps that order instead of sorting
            // again.
            SideMenuForm.SetItemsWithoutSorting(items);
            SideMenuForm.NotifyDataSetChanged();
        }

        public void RefreshData()
        {
            if (FormData == null)
            {
                // Read from disk only when FormData is unset; later calls reuse the in-memory
                // data, including any changes made to it.
                FormData = JsonConvert.DeserializeObject<CommonFormManagerFormData>(Encoding.UTF8.GetString(PathUtility.ReadFile(PDF_FORM_DATA_FILENAME)));
            }
            PdfWrapperService.FormDetail = FormData;
            // Raising the fill event here sets the counter and buttons for the loaded data before
            // the user edits anything.
            PdfWrapperService.TriggerOnFormFillingOut(FormData);
            FormNavigationToolbarManager.SetFormData(FormData);
            RefreshSidePanel();
            // Start for a new form, Edit Draft otherwise. The button is hidden for signed forms
            // whose interaction is disabled.
            StartEditMode.Text = PdfWrapperService.IsNewForm ? FormsStrings.Start : FormsStrings.EditDraft;
            bool formNotEditable = FormUtilities.IsSignedFormInteractionDisabled(PdfWrapperService.FormDetail);
            StartEditMode.Visible(!formNotEditable);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // While editing, asks the service to zoom back to the current element once the new
            // configuration is in place.
            if (IsEditing)
            {
                PdfWrapperService.ShouldZoomToCurrentElement = true;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The toolbar title comes from the loaded form data.
            EnsureRunOnUiThread(() => Toolbar.Title = FormData.FormName);
            // Subscribed in OnResume and removed in OnPause, so at most one layout handler is
            // attached at a time.
            ClearFieldsContainer.ViewTreeObserver.GlobalLayout += OnClearFieldsContainerGlobalLayout;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ClearFieldsContainer.ViewTreeObserver.GlobalLayout -= OnClearFieldsContainerGlobalLayout;
        }

        private void OnClearFieldsContainerGlobalLayout(object sender, EventArgs e)
        {
            InitClearFieldsButtonsBar();
        }
        public void HandleSlideMenu(View view)
        {
            // Toggles the panel. Opening clears the PDF selection and slides in from the right;
            // closing slides out to the left. The menu button colour marks the open state.
            bool visible = (view.Visibility == ViewStates.Visible);

            if (!visible)
            {
                PdfWrapperService.ClearSelectedPdfField();
                Animation slide = AnimationUtils.LoadAnimation(view.Context, Resource.Animation.base_slide_in_right);
                view.StartAnimation(slide);
                MenuButton.SetBackgroundColor(GetColor(Resource.Color.menucolorSelected));
            }
            else
            {
                Animation slide = AnimationUtils.LoadAnimation(view.Context, Resource.Animation.base_slide_out_left);
                view.StartAnimation(slide);
                MenuButton.SetBackgroundColor(GetColor(Resource.Color.primaryPdfColor));
            }
            view.Visible(!visible);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                // Each case also needs Result.Ok. A known code with any other result fails its
                // when clause and reaches default, which passes it to the base class.
                case SIGNATURE_PAD when resultCode == Result.Ok:
                    // The image path returned by the signature pad is added to the current field
                    // by the service.
                    string absolutePicturePath = data.GetStringExtra(SignatureFormActivity.SIGNATURE_PATH);
                    PdfWrapperService.AddSignature(absolutePicturePath);
                    break;

                // EMPLOYEES_REQ is the request code used by FormStatusSendActivity.
                case BaseFormNext.EMPLOYEES_REQ when resultCode == Result.Ok:
                    // Choosing the customer role takes the customer list from the result; any
                    // other role takes the employee list.
                    bool toCustomer = data.GetStringExtra(BaseFormNext.SELECTED_ROLE) == CUSTOMER_LABEL;
                    var employees = JsonConvert.DeserializeObject<List<CommonFormEmployee>>(toCustomer ?
                        data.GetStringExtra(BaseFormNext.CUSTOMERS_TO_NOTIFY) :
                        data.GetStringExtra(BaseFormNext.EMPLOYEES_TO_NOTIFY));

                    // After saving and notifying, the editor closes with Result.Ok on the UI
                    // thread.
                    SaveAndSendNotifications(employees, toCustomer).RunAsync(() =>
                    {
                        EnsureRunOnUiThread(() =>
                        {
                            Intent intent = new Intent();
                            SetResult(Result.Ok, intent);
                            Finish();
                        });

                    });
                    break;

                case EXIT_FORM when resultCode == Result.Ok:
                    {
                        Intent intent = new Intent();
                        SetResult(Result.Ok, intent);
                        Finish();
                    }
                    break;

                // The lookup screen returns a JSON (Text, Value) pair and the index of the choice,
                // which is -1 when the index extra is absent. The text derived from the pair fills
                // the current drop-down, and the view zooms back to it.
                case LOOKUP_DATA_SELECTION when resultCode == Result.Ok:
                    (string Text, string Value) returnedStringTuple = JsonConvert.DeserializeObject<(string, string)>(
                        data.GetStringExtra(ListSelectorWithSearch.LOOKUP_DATA_SELECTED));
                    int indexItemSelected = data.GetIntExtra(ListSelectorWithSearch.LOOKUP_DATA_INDEX_SELECTED, -1);
                    PdfWrapperService.FillDropDown(PdfWrapperService.CurrentSelectedPDFObject, PdfWrapperService.GetTextFromLookupTableItem(returnedStringTuple), indexItemSelected);
                    PdfWrapperService.ZoomCurrentPDFObject();
                    break;
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        public void FormStatusSendActivity()
        {
            // The next-step activity type comes from the subclass. The roles and customer contacts
            // are forwarded from this activity's own intent, along with the send-to-customer and
            // card-capture flags from the form.
            Intent _intent = new Intent(this, GetFormNextActivity());
            _intent.PutExtra(BaseFormNext.ROLES, Intent.GetStringExtra(ROLES));//Roles need to notify.
            _intent.PutExtra(BaseFormNext.CAN_SEND_TO_CUSTOMER, PdfWrapperService.CanSendToCustomer);
            _intent.PutExtra(BaseFormNext.CUSTOMERS_TO_NOTIFY, Intent.GetStringExtra(CUSTOMER_CONTACTS));
            _intent.PutExtra(BaseFormNext.CARD_CAPTURE, PdfWrapperService.FormDetail.IsCardCaptureEnabled);
            // Started through EnsureRunOnUiThread with EMPLOYEES_REQ, so the chosen recipients
            // come back through OnActivityResult.
            EnsureRunOnUiThread(() => StartActivityForResult(_intent, BaseFormNext.EMPLOYEES_REQ));
        }

        public void OnSignatureSelected(PDFObject pDFObject, int minWidth, int minHeight)
        {
            // A filled signature offers retake or clear in a sheet that cannot be cancelled; an
            // empty one goes straight to the pad. The choice is found by comparing the picked
            // string.
            if (pDFObject.IsFilled())
            {
                List<string> ChoiceBackground = new List<string>
                {
                    FormsStrings.TakeAnotherSignature,
                    FormsStrings.Clear,
                };
                BottomSheetDialog dialog = new BottomSheetDialog(this);
                dialog.SetCancelable(false);
                dialog.ShowListAndItems(ChoiceBackground.ToArray(), (sender, e) =>
                {
                    if (ChoiceBackground[e.Which] == FormsStrings.TakeAnotherSignature)
                    {
                        TakeSignature(pDFObject, minWidth, minHeight);
                    }
                    else
                    {
                        // Clearing deletes the stored image file and then passes null as the
                        // signature.
                        PdfWrapperService.DeleteImageFile(pDFObject);
                        PdfWrapperService.AddSignature(null);

                    }
                });
            }
            else
            {
                TakeSignature(pDFObject, minWidth, minHeight);
            }
        }

        public void TakeSignature(PDFObject pDFObject, int minWidth, int minHeight)
        {
            Intent intent = new Intent(this, typeof(SignatureFormActivity));
            // The field is passed as JSON with its minimum size. An existing signature is passed
            // as an absolute path under DocumentPaths.Sign, and the result returns with
            // SIGNATURE_PAD.
            intent.PutExtra(SignatureFormActivity.PDFOBJ, JsonConvert.SerializeObject(pDFObject));
            intent.PutExtra(SignatureFormActivity.MINWIDTH, minWidth);
            intent.PutExtra(SignatureFormActivity.MINHEIGHT, minHeight);
            if (!pDFObject.FieldValue.IsEmpty())
            {
                intent.PutExtra(SignatureFormActivity.SIGNATURE_PATH, PathUtility.GetAbsolutePath(DocumentPaths.Sign, pDFObject.FieldValue));
            }
            StartActivityForResult(intent, SIGNATURE_PAD);
        }

        public void OnImageSelected(PDFObject pDFObject)
        {
            // Same pattern as signatures: a filled image offers replace or clear, and capturing a
            // new image is left to the subclass through DialogImageChoice.
            if (pDFObject.IsFilled())
            {
                List<string> ChoiceBackground = new List<string>
                {
                    FormsStrings.TakeAnotherImage,
                    FormsStrings.Clear
                };
                BottomSheetDialog dialog = new BottomSheetDialog(this);
                dialog.SetCancelable(false);
                dialog.ShowListAndItems(ChoiceBackground.ToArray(), (sender, e) =>
                {
                    if (ChoiceBackground[e.Which] == FormsStrings.TakeAnotherImage)
                    {
                        DialogImageChoice();
                    }
                    else
                    {
                        PdfWrapperService.DeleteImageFile(pDFObject);
                        PdfWrapperService.AddImage(null);
                    }
                });
            }
            else
            {
                DialogImageChoice();
            }
        }

        /// <summary>
        /// Passed to the service as its image loader in OnCreate; the flag marks location pictures.
        /// </summary>
        public abstract Task<string> GetOrDownloadImage(string fileName, bool isLocationPicture = false);
        /// <summary>
        /// Returns the id of the saved form, which CompleteForm uses as the flattened file name.
        /// </summary>
        public abstract Task<Guid> Save(FormStatus formStatus);
        public abstract void FormStatusCompleteActivity(Guid guid, string pdfFlattened);
        /// <summary>
        /// Supplies the activity class that FormStatusSendActivity starts for choosing recipients.
        /// </summary>
        public abstract Type GetFormNextActivity();
        public abstract Task SaveAndSendNotifications(List<CommonFormEmployee> employees, bool toCustomer = false);

        /// <summary>
        /// Called whenever a new image is wanted for an image field.
        /// </summary>
        public abstract void DialogImageChoice();

        public override void GoBack()
        {
            // Only with unsaved changes is the user asked to leave or save; otherwise the base
            // navigation runs directly.
            if (NeedAskForSavingDraft)
            {
                var msg = string.Format(FormsStrings.NotSavingDraftMessage, System.Environment.NewLine + System.Environment.NewLine);
                var optionSave = new List<string>
                {
                FormsStrings.LeaveWithoutSaving,
                FormsStrings.SaveAsDraft
                };

                var adapter = new ArrayAdapter<string>(this, Resource.Layout.DialogItem, Resource.Id.MessageItem, optionSave);

                View Dialog = LayoutInflater.Inflate(Resource.Layout.ListMessageDialog, null);
                var dialogMsg = Dialog.FindViewById<TextView>(Resource.Id.tv_msg);
                dialogMsg.Text = msg;

                var dialogList = Dialog.FindViewById<ListView>(Resource.Id.lv_items);
                dialogList.Adapter = adapter;

                AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                builder.SetView(Dialog)
                       .SetTitle(FormsStrings.DraftNotSaved)
                       .SetCancelable(true)
                       .SetNegativeButton(FormsStrings.Cancel, (sender, e) => { });
                var dialog = builder.Create();
                dialog.Show();

                dialogList.ItemClick += async (sender, e) =>
                {
                    // Leaving without saving first deletes images that no longer need uploading,
                    // then restores the image files, and only then navigates back.
                    if (e.Position == 0)
                    {
                        PdfWrapperService.SavingPictureManager.DeleteImageFilesNoMoreUploaded(PdfWrapperService.ImageNeedToBeUploaded);

                        PdfWrapperService.SavingPictureManager.RestoreImageFiles();
                        base.GoBack();
                    }
                    else if (e.Position == 1)
                    {
                        // Navigation waits for the draft save to finish. Cancel on the dialog
                        // stays on the form.
                        await SaveDraft();
                        base.GoBack();

                    }

                    dialog?.Dismiss();
                };
            }
            else
            {
                base.GoBack(); //tell the activity to do what it does to go back.
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The PDF service is destroyed after the base teardown, when the activity no longer
            // uses it.
            PdfWrapperService.Destroy();
        }
    }
}
