/*
 * Lets the user pick a recipient role and then recipients, and returns the choice to the launching
 * activity as its result. OnCreate reads roles, customer contacts and flags from the launching
 * intent, reads the employee list from a stored JSON file, and then wires up the role spinner, the
 * employee search overlay and popup, the selected-employee list and the customer email list.
 * Choosing the customer role swaps employee search for the customer email list, while any other
 * role limits search to employees with that role name. ButtonSendSetStatus enables sending once
 * the active list has a selection, and SendNotification writes the role name and the recipients as
 * JSON into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Exception = Java.Lang.Exception;

namespace Mobile.Core.Forms.Droid
{
    public class BaseFormNext : BaseCoreCompatActivity
    {
        public const int EMPLOYEES_REQ = 135;

        /// <summary>
        /// Intent extra keys: ROLES, CAN_SEND_TO_CUSTOMER, CARD_CAPTURE and CUSTOMERS_TO_NOTIFY are
        /// read in OnCreate, while SELECTED_ROLE, EMPLOYEES_TO_NOTIFY and CUSTOMERS_TO_NOTIFY are
        /// written to the result by SendNotification.
        /// </summary>
        public static readonly string ROLES = "ROLES";
        public static readonly string EMPLOYEES_TO_NOTIFY = "EMPLOYEES_TO_NOTIFY";
        public static readonly string CUSTOMERS_TO_NOTIFY = "CUSTOMERS_TO_NOTIFY";
        public static readonly string SELECTED_ROLE = "SELECTED_ROLE";
        public static readonly string CAN_SEND_TO_CUSTOMER = "CAN_SEND_TO_CUSTOMER";
        public static readonly string CARD_CAPTURE = "CARD_CAPTURE";

        /// <summary>
        /// PathUtility reads the stored employee file, FormsStrings supplies every visible label,
        /// and Dialog shows the role-change confirmation.
        /// </summary>
        [Inject]
        public IPathUtility PathUtility { get; set; }

        [Inject]
        public IFormsStrings FormsStrings { get; set; }

        [Inject]
        public IDialog Dialog { get; set; }

        protected override int LayoutResource => Resource.Layout.FormNext;

        protected override int ToolbarResource => Resource.Id.ToolbarForms;

        /// <summary>
        /// Every employee from the stored file, or an empty list when the file does not exist.
        /// </summary>
        public List<CommonFormEmployee> Employees { get; set; }

        /// <summary>
        /// Kept in spinner order, so a spinner position indexes this list directly; the customer
        /// role is appended last when sending to customers is allowed.
        /// </summary>
        public List<CommonFormRole> CommonFormRole { get; set; }

        public Spinner SpinnerRole { get; set; }

        /// <summary>
        /// Starts as the first role, or null if there are none; IsCustomer returns false for null.
        /// </summary>
        public CommonFormRole SelectedRole { get; set; }

        public NestedScrollView NestedScrollView { get; set; }

        private RecylerViewPopUp<CommonFormEmployee> PopUp { get; set; }

        public EmployeeSelectionAdapter EmployeeSelectionAdapter { get; set; }

        public EmployeeSelectedAdapter EmployeeSelectedAdapter { get; set; }

        public EmailSelectionAdapter EmailSelectionAdapter { get; set; }

        public RecyclerView EmployeeRV { get; set; }

        public RecyclerView CustomerContactsRV { get; set; }

        public TextView OtherEmailTV { get; set; }

        public TextView MessageText { get; set; }

        public TextView LabelSpinnerText { get; set; }

        /// <summary>
        /// Employees whose Role exactly equals SelectedRole.Name; rebuilt by
        /// RefreshListDataSearchBar, and search text is only matched within this subset.
        /// </summary>
        public List<CommonFormEmployee> FilteredEmployeesByRole { get; set; }

        protected SearchSlideBarOverlay SearchEmployeeSlideBarOverlay { get; private set; }

        public LinearLayout SendButtonBottomView { get; set; }

        public TextView SearchRecipientsText { get; set; }

        public TextView SendButtonText { get; set; }

        /// <summary>
        /// Defaults to an empty list so SetItems gets a non-null list when customer sending is off.
        /// </summary>
        public List<ContactEmailViewModel> Customers { get; set; } = new List<ContactEmailViewModel>();

        public bool CanSendToCustomer { get; set; }

        public bool IsCardCaptureEnabled { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is set before base.OnCreate so it applies to the views created there.
            SetTheme(Resource.Style.FormsTheme);
            base.OnCreate(savedInstanceState);

            this.CanSendToCustomer = Intent.GetBooleanExtra(CAN_SEND_TO_CUSTOMER, false);
            this.IsCardCaptureEnabled = Intent.GetBooleanExtra(CARD_CAPTURE, false);

            if(Intent.Extras.ContainsKey(ROLES))
            {
                // Roles arrive as a JSON string rather than as parcelled objects.
                CommonFormRole = JsonConvert.DeserializeObject<List<CommonFormRole>>(Intent.GetStringExtra(ROLES));
            }

            if(this.CanSendToCustomer)
            {
                // The customer pseudo-role is identified only by its name, which IsCustomer
                // compares against CUSTOMER_LABEL.
                CommonFormRole.Add(new CommonFormRole() { Name = BaseFormEditor.CUSTOMER_LABEL });
                Customers = JsonConvert.DeserializeObject<List<ContactEmailViewModel>>(Intent.GetStringExtra(CUSTOMERS_TO_NOTIFY));
            }

            SearchRecipientsText = FindViewById<TextView>(Resource.Id.SearchRecipientsText);
            Employees = new List<CommonFormEmployee>();

            if(PathUtility.FileExists(BaseFormEditor.EMPLOYEES_LIST_FILENAME))
            {
                // The file bytes are decoded as UTF-8 and then deserialized, replacing the empty
                // list.
                Employees = JsonConvert.DeserializeObject<List<CommonFormEmployee>>(Encoding.UTF8.GetString(PathUtility.ReadFile(BaseFormEditor.EMPLOYEES_LIST_FILENAME)));
            }

            // Only the display text is reformatted, so spinner position i still maps to
            // CommonFormRole[i].
            var roles = CommonFormRole.Select(x => x.Name.ToLower().CapitalizeAfter(" ")).ToList();
            SpinnerRole = FindViewById<Spinner>(Resource.Id.SpinnerRole);
            var adapter = new ArrayAdapter(SpinnerRole.Context, global::Android.Resource.Layout.SimpleSpinnerItem, roles);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            SpinnerRole.Adapter = adapter;
            SpinnerRole.ItemSelected += OnRoleSelected;
            // This matches the spinner's default position 0, so an initial ItemSelected for
            // position 0 finds no role change and does nothing.
            SelectedRole = CommonFormRole.FirstOrDefault();
            // Must run before PopUp is created below, because it creates the
            // EmployeeSelectionAdapter and the overlay that PopUp needs.
            InitSearchEmployeeSlideBarOverlay();

            // OnCollectionChanged refreshes the send button whenever the selected-employee list
            // changes.
            this.EmployeeSelectedAdapter = new EmployeeSelectedAdapter(this, OnCollectionChanged);
            EmployeeRV = FindViewById<RecyclerView>(Resource.Id.EmployeeRV);
            EmployeeRV.AddItemDecoration(new RecyclerViewItemDecoration(this, 0));
            EmployeeRV.SetLayoutManager(new LinearLayoutManager(this));
            EmployeeRV.SetAdapter(this.EmployeeSelectedAdapter);

            // Passing ButtonSendSetStatus lets each email check or uncheck update the send button.
            this.EmailSelectionAdapter = new EmailSelectionAdapter(this, ButtonSendSetStatus);
            CustomerContactsRV = FindViewById<RecyclerView>(Resource.Id.CustomerContactsRV);
            CustomerContactsRV.AddItemDecoration(new RecyclerViewItemDecoration(this, 0));
            CustomerContactsRV.SetLayoutManager(new LinearLayoutManager(this));
            CustomerContactsRV.SetAdapter(this.EmailSelectionAdapter);

            this.EmailSelectionAdapter.SetItems(Customers);

            OtherEmailTV = FindViewById<TextView>(Resource.Id.OtherEmailTV);
            OtherEmailTV.AddClickHandler(PromptForOtherEmail);

            MessageText = FindViewById<TextView>(Resource.Id.MessageText);
            LabelSpinnerText = FindViewById<TextView>(Resource.Id.LabelSpinnerText);
            MessageText.Text = IsCardCaptureEnabled ? FormsStrings.FormNextMessageCardCapture : FormsStrings.FormNextMessage;
            LabelSpinnerText.Text = FormsStrings.Role;
            SearchRecipientsText.Text = FormsStrings.SearchIndividualRecipients;
            OtherEmailTV.Text = FormsStrings.OtherEmail;

            // Hides the employee list when the first role is already the customer role, for
            // example when the intent supplied no roles.
            if(SelectedRole.IsCustomer())
            {
                EmployeeRV.Hide();
            }

            PopUp = new RecylerViewPopUp<CommonFormEmployee>(this, SearchEmployeeSlideBarOverlay, this.EmployeeSelectionAdapter);

            NestedScrollView = FindViewById<NestedScrollView>(Resource.Id.scroll_view);
            SendButtonBottomView = FindViewById<LinearLayout>(Resource.Id.SendButtonBottomView);
            SendButtonText = SendButtonBottomView.FindViewById<TextView>(Resource.Id.SendButtonText);
            SendButtonText.Text = FormsStrings.Send;
            SendButtonBottomView.AddClickHandler(SendNotification);

            // The order matters: filter employees for the initial role, set the button state, then
            // let RoleSelected re-read the spinner and toggle which list is visible.
            RefreshListDataSearchBar();
            ButtonSendSetStatus();
            RoleSelected();
        }

        /// <summary>
        /// Subclasses can override this to restyle the overlay; it runs once the overlay has been
        /// found.
        /// </summary>
        protected virtual void InitSearchEmployeeSlideBarOverlayStyle()
        {
            SearchEmployeeSlideBarOverlay.SearchContainer.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.RoundedEditText);
            SearchEmployeeSlideBarOverlay.MicrophoneButton.ImageTintList = AndroidX.Core.Content.ContextCompat.GetColorStateList(this, Resource.Color.silver);
            SearchEmployeeSlideBarOverlay.SearchButton.ImageTintList = AndroidX.Core.Content.ContextCompat.GetColorStateList(this, Resource.Color.silver);
        }

        private void InitSearchEmployeeSlideBarOverlay()
        {
            // An employee picked from the search results is passed to EmployeeSelected.
            EmployeeSelectionAdapter = new EmployeeSelectionAdapter(this, this.EmployeeSelected);
            SearchEmployeeSlideBarOverlay = FindViewById<SearchSlideBarOverlay>(Resource.Id.EmployeeSearch);
            InitSearchEmployeeSlideBarOverlayStyle();
            SearchEmployeeSlideBarOverlay.ShowSearchBar();
            SearchEmployeeSlideBarOverlay.InitSearchBarInExternalList(FormsStrings.SearchBarHint, FormsStrings.SearchBarHint, this.EmployeeSearch_TextChanged);

            // Post waits for the pending layout before scrolling to the bottom, and the 200 ms
            // delay lets the scroll settle before the overlay takes focus.
            SearchEmployeeSlideBarOverlay.AddClickHandler(() =>
           {
               NestedScrollView.Post(() =>
               {
                   NestedScrollView.FullScroll((int)FocusSearchDirection.Down);

                   if(Looper.MainLooper != null)
                   {
                       new Handler(Looper.MainLooper).PostDelayed(() => { SearchEmployeeSlideBarOverlay.RequestFocus(); }, 200);
                   }
               });
           });
        }

        private void OnRoleSelected(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            // Roles are compared by reference, so reselecting the current role does nothing.
            if(this.CommonFormRole[args.Position] != SelectedRole)
            {
                // Confirmation is only asked when switching would discard recipients: selected
                // employees, or checked customer emails while the customer role is active; Cancel
                // restores the spinner.
                if(this.EmployeeSelectedAdapter.ItemCount > 0 || (this.EmailSelectionAdapter.SelectedItems.Count > 0 && SelectedRole.IsCustomer()))
                {
                    Dialog.WithOkCancelButtons(FormsStrings.RoleChange, FormsStrings.SwitchingDifferentRoleLoseCurrentRecipients + "\n\n" + FormsStrings.DoYouWishContinue, () =>
                    {
                        RoleSelected();
                        return Task.CompletedTask;
                    }, () =>
                    {
                        CancelRoleSelected();
                        return Task.CompletedTask;
                    }, FormsStrings.ContinueForm, FormsStrings.Cancel);
                }
                else
                {
                    RoleSelected();
                }
            }
        }

        private void RoleSelected()
        {
            // This check runs before SelectedRole is updated, so checked customer emails are reset
            // when leaving the customer role.
            if(SelectedRole.IsCustomer())
            {
                EmailSelectionAdapter.ResetEmailList();
            }

            // The new role is read from the spinner position, so this must run after the spinner
            // has moved.
            SelectedRole = this.CommonFormRole[SpinnerRole.SelectedItemPosition];

            if(SelectedRole.IsCustomer())
            {
                SearchEmployeeSlideBarOverlay.Hide();
                CustomerContactsRV.Show();
                OtherEmailTV.Show();
                SearchRecipientsText.Text = FormsStrings.SelectRecipient;
            }
            else
            {
                SearchEmployeeSlideBarOverlay.Show();
                CustomerContactsRV.Hide();
                OtherEmailTV.Hide();
                SearchRecipientsText.Text = FormsStrings.SearchRecipients;
            }

            // Every role switch clears the search text, refilters employees, drops selected
            // employees and then recomputes the button state.
            RefreshListDataSearchBar();
            EmployeeSelectedAdapter.ClearItems();
            ButtonSendSetStatus();
        }

        private void CancelRoleSelected()
        {
            // Moving the spinner back fires ItemSelected again, but that position then equals
            // SelectedRole, so OnRoleSelected ignores it.
            int selindex = CommonFormRole.IndexOf(SelectedRole);
            SpinnerRole.SetSelection(selindex);
        }

        private void PromptForOtherEmail()
        {
            var input = new EditText(this);
            // The validator popup rejects text that is empty or not a valid email.
            input.ValidatorWithCustomPopUpWindow((text) => !text.IsEmpty() && text.IsValidEmail());
            input.Hint = FormsStrings.Email;

            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetTitle(FormsStrings.AddAnotherEmail);
            alert.SetView(input);
            alert.SetCancelable(true);

            alert.SetPositiveButton(FormsStrings.Ok, (object sender, DialogClickEventArgs args) =>
            {
                // The typed text is added as an email with an empty name.
                var email = new ContactEmailViewModel() { Email = input.Text, Name = string.Empty };
                this.EmailSelectionAdapter.AddNewItem(email);
            });

            alert.SetNegativeButton(FormsStrings.Cancel, delegate
            {
            });

            AndroidX.AppCompat.App.AlertDialog dialog = alert.Create();
            dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            dialog.Show();
            // The dialog button can only be fetched after Show, because AlertDialog creates its
            // buttons then.
            Android.Widget.Button positiveButton = dialog.GetButton((int)DialogButtonType.Positive);

            // Each edit re-checks the address, so OK is enabled only while the text is a valid
            // email.
            input.AfterTextChanged += (object sender, global::Android.Text.AfterTextChangedEventArgs args) =>
            {
                if(input.Text.IsValidEmail(true))
                {
                    positiveButton.Enabled = true;
                }
                else
                {
                    positiveButton.Enabled = false;
                }
            };

            // OK starts disabled because the field is empty.
            positiveButton.Enabled = false;
            input.RequestFocus();
        }

        private void ButtonSendSetStatus()
        {
            // If SelectedItems is null, null > 0 is false, so the button is disabled; for example,
            // two checked emails under the customer role enable it.
            var enabled = (SelectedRole.IsCustomer() ? EmailSelectionAdapter.SelectedItems?.Count > 0 : this.EmployeeSelectedAdapter.SelectedItems?.Count > 0);
            SendButtonBottomView.Enable(enabled, 0.75f);
            var orangeButtonBackgroundColorList = AndroidX.Core.Content.ContextCompat.GetColorStateList(this, Resource.Color.orangeButton);
            // When disabled, the same orange is shown at alpha 128 of 255 so it looks faded.
            SendButtonBottomView.BackgroundTintList = enabled ? orangeButtonBackgroundColorList : orangeButtonBackgroundColorList.WithAlpha(128);

            // Clickable is cleared as well, so a tap on the disabled view cannot reach
            // SendNotification.
            SendButtonBottomView.Clickable = enabled;
        }

        private void SendNotification()
        {
            Intent returnIntent = new Intent();

            if(SelectedRole.IsCustomer())
            {
                returnIntent.PutExtra(SELECTED_ROLE, SelectedRole?.Name);
                // Customer emails are converted to CommonFormEmployee with role CUSTOMER_LABEL, so
                // both kinds of result share one JSON shape.
                returnIntent.PutExtra(CUSTOMERS_TO_NOTIFY, JsonConvert.SerializeObject(this.EmailSelectionAdapter.SelectedItems.Select(a => new CommonFormEmployee() { Email = a.Email, Name = a.Name, Role = BaseFormEditor.CUSTOMER_LABEL })));
            }
            else
            {
                returnIntent.PutExtra(SELECTED_ROLE, SelectedRole?.Name);
                // A null selection is serialized as an empty JSON array instead of null.
                returnIntent.PutExtra(EMPLOYEES_TO_NOTIFY, JsonConvert.SerializeObject(this.EmployeeSelectedAdapter.SelectedItems ?? new List<CommonFormEmployee>()));
            }

            // The result must be set before Finish so the launching activity receives it.
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        private void OnCollectionChanged()
        {
            ButtonSendSetStatus();
        }

        private void EmployeeSelected(CommonFormEmployee commonFormEmployee)
        {
            this.EmployeeSelectedAdapter.AddNewItem(commonFormEmployee);
            HiddenKeyboard(SearchEmployeeSlideBarOverlay);
            // Clearing the search text and refocusing prepares the overlay for picking another
            // employee.
            SearchEmployeeSlideBarOverlay.SearchText.Text = string.Empty;
            SearchEmployeeSlideBarOverlay.RequestFocus();
            ButtonSendSetStatus();
        }

        protected void EmployeeSearch_TextChanged(string param)
        {
            // When the search is empty, the results are cleared and the popup is dismissed on the
            // UI thread.
            if(SearchEmployeeSlideBarOverlay.SearchText.Text.IsEmpty())
            {
                EnsureRunOnUiThread(() =>
                {
                    EmployeeSelectionAdapter.SetItems(new List<CommonFormEmployee>());
                    EmployeeSelectionAdapter.NotifyDataSetChanged();
                    PopUp.DismissPopupWindow();
                });
            }
            else
            {
                EmployeeSelectionAdapter.QueryTextSearched(SearchEmployeeSlideBarOverlay.SearchText.Text);
                // Matching is a case-insensitive substring test within the role's employees; for
                // example, "ann" matches "Joanna".
                EmployeeSelectionAdapter.SetItems(FilteredEmployeesByRole.Where(x => x.Name.Contains(SearchEmployeeSlideBarOverlay.SearchText.Text, StringComparison.InvariantCultureIgnoreCase)));
                EmployeeSelectionAdapter.NotifyDataSetChanged();
                PopUp.DisplayPopupWindow();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The popup is resized after a configuration change such as rotation.
            PopUp.UpdatePopupWindowDimension(false);
        }

        private void RefreshListDataSearchBar()
        {
            this.SearchEmployeeSlideBarOverlay.SearchText.Text = string.Empty;
            // This is an exact, case-sensitive comparison against the role name before display
            // formatting.
            FilteredEmployeesByRole = Employees.Where(e => e.Role == SelectedRole.Name).ToList();
        }

        protected override void OnResume()
        {
            base.OnResume();

            EnsureRunOnUiThread(() =>
            {
                // The title is set again on every resume.
                Toolbar.Title = FormsStrings.SendForm;
            });
        }
    }
}
