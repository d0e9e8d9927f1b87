/*
 * Android activity that, after a form is completed, lists contacts passed by the launching intent
 * as email recipients and sends the form to the ones selected. InitData reads a form id and a JSON
 * contact list from intent extras. GetEmails turns the contacts into recipient view models.
 * SendMails identifies the form by numeric id or else by FormGuid, then shows a success or failure
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Java.Lang;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Droid;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Form;
using TinyIoC;

namespace Veltenex.Mobile.Droid.Utilities.Form;

[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.FullSensor)]
public class FormComplete : BaseFormComplete
{
    public const string FORM_ID = "FORM_ID";
    public const string CONTACTS = "CONTACTS";
    private string FormId;

    [Inject]
    public IFormsManager FormsManager { get; set; }

    private List<OrderContact> Contacts;

    public override void GetEmails()
    {
        if (Contacts == null || !Contacts.Any())
        {
            return;
        }
        // Only contacts whose Email is exactly empty are skipped; a null Email still passes this
        // filter.
        EmailsVM.AddRange(Contacts.Where(x => x.Email != string.Empty).Select(MapToContactEmailViewModel));
    }

    private static ContactEmailViewModel MapToContactEmailViewModel(OrderContact contact)
    {
        return new ContactEmailViewModel()
        {
            Email = contact.Email,
            Name = $"{contact.FstName} {contact.LstName}"
        };
    }

    public override void InitData()
    {
        // This is null when the extra is absent, and SendMails then falls back to FormGuid.
        FormId = Intent.GetStringExtra(FORM_ID);

        if (Intent.HasExtra(CONTACTS))
        {
            var contactsRaw = Intent.GetStringExtra(CONTACTS);
            // Contacts stays null without this extra, so GetEmails adds no recipients.
            Contacts = JsonConvert.DeserializeObject<List<OrderContact>>(contactsRaw);
        }
    }

    public override async void SendMails()
    {
        // A failed parse leaves 0, so exactly one identifier is sent: "42" gives id 42 and no
        // guid, while "abc", "0" or null give no id and FormGuid.
        int.TryParse(FormId, out var formIdInt);
        int? nullableFormIdInt = formIdInt > 0 ? formIdInt : null;
        Guid? formGuid = formIdInt > 0 ? null : FormGuid;
        try
        {
            await FormsManager.SendEmails(nullableFormIdInt, formGuid, EmailSelectionAdapter.SelectedItems
                .Select(x => x.Email).ToArray());
        }
        catch (System.Exception)
        {
            // Any exception from sending shows the failure dialog and skips the success dialog.
            ShowCompletionDialog(false);
            return;
        }

        ShowCompletionDialog(true);
    }
}
