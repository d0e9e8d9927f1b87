/*
 * Drives the screen shown after a form is completed. It reads the form id and PDF path from the
 * launching Intent, has the subclass load its data and recipient addresses, and lists those
 * addresses in a selectable RecyclerView. Print opens the PDF if the file exists, and Add prompts
 * for an extra address. Skip shows a timed completion dialog over a blurred screen and then
 * finishes with an OK result, while Send is left to the subclass. A callback from the adapter
 * keeps the send button enabled only while at least one address is selected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using JP.Wasabeef.BlurryLib;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Utility.Actions;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;
using _Microsoft.Android.Resource.Designer;

namespace Mobile.Core.Forms.Droid;

/// <summary>
/// Subclasses supply InitData, GetEmails and SendMails; the layout, buttons, dialogs and result
/// handling are shared here.
/// </summary>
public abstract class BaseFormComplete : BaseCoreCompatActivity
{
    protected override int LayoutResource => Resource.Layout.FormComplete;
    protected override int ToolbarResource => Resource.Id.ToolbarForms;

    [Inject]
    public IPathUtility PathUtility { get; set; }

    [Inject]
    public IFormsStrings FormsStrings { get; set; }

    public EmailSelectionAdapter EmailSelectionAdapter { get; set; }
    public RecyclerView CompletedFormsRV { get; set; }
    public Guid FormGuid { get; set; }

    private LinearLayout SendButtonBottomViewRight { get; set; }

    /// <summary>
    /// GetEmails is expected to fill this list, which is handed to the adapter once in OnCreate,
    /// right after GetEmails returns.
    /// </summary>
    public List<ContactEmailViewModel> EmailsVM = new List<ContactEmailViewModel>();

    /// <summary>
    /// Intent extra keys the launcher must set; GUID is required, because Guid.Parse throws when
    /// the extra is missing or malformed.
    /// </summary>
    public static String GUID = "GUID";
    public static String PDFPATH = "PDFPATH";
    public static String FORMNAME = "FORMNAME";
    public static String TEMPLATENAME = "TEMPLATENAME";

    /// <summary>
    ///   Override this method to load the data the screen needs before the recipient list is built.
    /// </summary>
    public abstract void InitData();

    /// <summary>
    ///   Override this method to retrieve a list of email addresses associated with the form.
    ///   Once retrieved, store the email addresses in the EmailsVM list for later use.
    /// </summary>
    public abstract void GetEmails();

    /// <summary>
    ///   Override this method to implement the logic for sending emails to the recipients specified
    ///   during the form completion process. This method should be called when the user
    ///   confirms the email addresses to which the completed form should be sent.
    /// </summary>
    /// <remarks>
    ///   It is expected to be invoked after the GetEmails() method has successfully retrieved and stored
    ///   the list of email addresses in the EmailsVM collection.
    /// </remarks>
    public abstract void SendMails();

    protected override void OnCreate(Bundle savedInstanceState)
    {
        // SetTheme comes before base.OnCreate because Android applies a theme only to views
        // inflated after it is set.
        SetTheme(Resource.Style.FormsTheme);
        base.OnCreate(savedInstanceState);

        FormGuid = Guid.Parse(Intent.GetStringExtra(GUID));
        // The path is captured by the print handler and only checked for existence when the button
        // is clicked.
        var pdfPath = Intent.GetStringExtra(PDFPATH);

        // Should retrieve data first
        InitData();

        // The adapter calls ButtonSendSetStatus back, so changes in selection re-evaluate the send
        // button.
        EmailSelectionAdapter = new EmailSelectionAdapter(this, ButtonSendSetStatus);

        CompletedFormsRV = FindViewById<RecyclerView>(Resource.Id.EmailFormsRV);
        CompletedFormsRV.AddItemDecoration(new RecyclerViewItemDecoration(this, 0));
        CompletedFormsRV.SetLayoutManager(new LinearLayoutManager(this));
        // The adapter is attached before GetEmails runs so that SetItems below fills an already
        // visible list.
        CompletedFormsRV.SetAdapter(EmailSelectionAdapter);

        // Get Recipient emails for the form
        GetEmails();
        EmailSelectionAdapter.SetItems(EmailsVM, true);

        // Sets PrintButton to Print the form
        var printButton = FindViewById<TextView>(Resource.Id.PrintForm);
        printButton.AddClickHandler(() => PrintForm(pdfPath));

        // sets the text for AddEmail button
        var addEmailButton = FindViewById<TextView>(Resource.Id.AddEmail);
        addEmailButton.AddClickHandler(AddNewEmailPrompt);
        addEmailButton.Text = FormsStrings.AddAnotherEmail;

        // Adding functionality to SkipButton
        var skipButton = FindViewById<LinearLayout>(Resource.Id.SkipButtonBottomViewLeft);
        skipButton.AddClickHandler(SkipMailSending);

        // Adding functionality to SendButton
        // This function should happen in the child activity
        SendButtonBottomViewRight = FindViewById<LinearLayout>(Resource.Id.SendButtonBottomViewRight);
        // The base class adds no behaviour to sending; the click goes straight to the subclass.
        SendButtonBottomViewRight.AddClickHandler(SendMails);

        // turn on or off the send button
        ButtonSendSetStatus();

        // The toolbar shows no up arrow, so the user leaves through Skip, Send or the system back
        // action.
        SupportActionBar.SetDisplayHomeAsUpEnabled(false);
    }

    /// <summary>
    ///   This method will be attached to the "PrintForm" Button component.
    ///   It opens the PDF document in a presenter if the file exists on the device.
    /// </summary>
    /// <param name="pdfPath">Contains the filepath to the PDF Document</param>
    private void PrintForm(string pdfPath)
    {
        // If the file is missing, the user sees a generic error toast instead of the presenter.
        if (PathUtility.FileExists(pdfPath))
        {
            IntentActionsUtility.OpenPDFPresenter(pdfPath, this);
        }
        else
        {
            Toast.MakeText(this, FormsStrings.SomethingWentWrong, ToastLength.Short)
                ?.Show();
        }
    }

    private void ButtonSendSetStatus()
    {
        // A null SelectedItems makes the comparison false, so the button is disabled; with 0
        // selected it is false, with 2 it is true.
        var hasSelectedItems = EmailSelectionAdapter.SelectedItems
                                   ?.Count > 0;
        // Both Enabled and Clickable are set so the disabled state blocks clicks as well as
        // changing appearance.
        SendButtonBottomViewRight.Enabled = hasSelectedItems;
        SendButtonBottomViewRight.Clickable = hasSelectedItems;
    }

    /// <summary>
    ///   This method will attach a action to the "AddEmail" Button component.
    ///   Upon being clicked will use an EditText component to prompt the user to add a custom email on the fly.
    /// </summary>
    public virtual void AddNewEmailPrompt()
    {
        var input = new EditText(this);
        // The validator flags text that is empty or not a valid email while the user types.
        input.ValidatorWithCustomPopUpWindow(text => !text.IsEmpty() && text.IsValidEmail());
        input.Hint = FormsStrings.Email;
        var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
        builder.SetTitle(FormsStrings.AddAnotherEmail);
        builder.SetView(input);
        builder.SetCancelable(true);

        // Set up the positive and negative buttons
        builder.SetPositiveButton(
            FormsStrings.Ok,
            (sender, args) =>
            {
                // The input is checked again on OK; if it is invalid, a fresh prompt opens
                // recursively because the dialog has already closed.
                if (!input.Text.IsEmpty() && input.Text.IsValidEmail())
                {
                    // Addresses typed by hand have no contact name.
                    var contactEmailVM = new ContactEmailViewModel {Email = input.Text, Name = string.Empty};
                    EmailSelectionAdapter.AddNewItem(contactEmailVM, true);
                }
                else
                {
                    AddNewEmailPrompt();
                }
            }
        );
        builder.SetNegativeButton(FormsStrings.Cancel, (sender, args) => { });
        var alertDialog = builder.Create();
        // The soft keyboard is requested as soon as the dialog window appears, so the user can
        // type at once.
        alertDialog!.Window!.SetSoftInputMode(SoftInput.StateAlwaysVisible);
        // Each edit enables OK only for a non-empty, valid address.
        input.AfterTextChanged += (sender, args) =>
        {
            var btn = alertDialog.GetButton((int)DialogButtonType.Positive);
            if (!input.Text.IsEmpty() && input.Text.IsValidEmail())
            {
                btn.Enabled = true;
            }
            else
            {
                btn.Enabled = false;
            }
        };
        alertDialog.Show();
        // This has to follow Show, because an AlertDialog's buttons exist only once it is shown;
        // OK starts disabled because the field is empty.
        alertDialog.GetButton((int)DialogButtonType.Positive)
            .Enabled = false;
        input.RequestFocus();
    }

    public virtual void ShowCompletionDialog(bool formSent = false)
    {
        var builder = new Android.App.AlertDialog.Builder(this);
        EnsureRunOnUiThread(
            async () =>
            {
                // The whole root view is blurred so the completion card stands out over the form
                // screen.
                Blurry.With(this)
                    .Radius(50)
                    .Sampling(2)
                    .Onto(ContentView.RootView as ViewGroup);

                if (!LayoutInflater.IsNull())
                {
                    // The layout is inflated with no parent and used as the entire dialog content,
                    // replacing the default title and message.
                    var title = LayoutInflater.Inflate(Resource.Layout.CompletionSuccessful, null);

                    // Retrieve the TextView for displaying the form name and set its text
                    var formNameView = title?.FindViewById<TextView>(Resource.Id.FormName);
                    if (!formNameView.IsNull())
                    {
                        // The shown name is derived from both the FORMNAME and TEMPLATENAME
                        // extras.
                        formNameView.Text =
                            FormUtilities.ExtractFormName(Intent.GetStringExtra(FORMNAME), Intent.GetStringExtra(TEMPLATENAME));
                    }
                    
                    var descriptionView = title?.FindViewById<TextView>(Resource.Id.FormCompletionDescription);
                    if (!descriptionView.IsNull())
                    {
                        // The text says "sent" only when the caller passes true; Skip passes the
                        // default of false.
                        descriptionView.Text = formSent ? FormsStrings.FormSent : FormsStrings.FormCompleted;
                    }
                    
                    builder.SetView(title);
                }

                var alert = builder.Create();
                if (!alert.IsNull())
                {
                    // A transparent background and zero dim leave only the custom view visible
                    // over the blur.
                    alert.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    alert.Window.SetDimAmount(0);
                    alert.Show();
                    // The dialog stays for two seconds without blocking the UI thread, then closes
                    // and the activity exits.
                    await Task.Delay(2000);
                    alert.Dismiss();
                    Exit();
                }
                else
                {
                    // The activity still exits when no dialog could be created, so the flow never
                    // stalls here.
                    Exit();
                }
            }
        );
    }

    public virtual void Exit()
    {
        // The caller receives Result.Ok with an empty Intent, whichever path led here.
        SetResult(Result.Ok, new Intent());
        Finish();
    }

    public virtual void SkipMailSending()
    {
        // Skipping sends nothing and shows the "completed" variant of the dialog.
        ShowCompletionDialog();
    }

    protected override void OnResume()
    {
        base.OnResume();

        EnsureRunOnUiThread(
            () =>
            {
                // The title is set on every resume, so it is reapplied whenever the activity
                // returns to the foreground.
                Toolbar.Title = FormsStrings.ShareForm;
            }
        );
    }
}
