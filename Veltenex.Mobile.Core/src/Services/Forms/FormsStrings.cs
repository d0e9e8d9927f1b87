/*
 * Adapts the core's generated resource strings to the forms module's IFormsStrings contract, so
 * the forms UI gets localized text without using the resource class directly. Every member is a
 * read-only getter, and most forward one FormsManagerStrings entry. Each getter is evaluated at
 * every access and nothing is cached here, so whatever culture the resource lookup uses at that
 * moment decides the text. Several interface members share one resource, and two join a resource
 * with a suffix. No state is held and no call order matters.
 */
using Mobile.Core.Forms.Common.Interfaces;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Services.Forms;

/// <summary>
/// Interface member names do not always match the resource key they read. When changing a label,
/// look up the key on the right-hand side, because one key can back several members.
/// </summary>
public class FormsStrings : IFormsStrings
{
    public string Draft => FormsManagerStrings.Draft;

    public string Complete => FormsManagerStrings.Complete;

    public string InProgress => FormsManagerStrings.InProgress;

    public string OutForSignature => FormsManagerStrings.OutForSignature;

    public string Signed => FormsManagerStrings.Signed;

    /// <summary>
    /// Canceled and Cancelled both read the Cancelled resource, so editing that entry changes both
    /// members.
    /// </summary>
    public string Canceled => FormsManagerStrings.Cancelled;

    public string Declined => FormsManagerStrings.Declined;

    public string ReadOnly => FormsManagerStrings.ReadOnly;

    public string AssignedTo => FormsManagerStrings.AssignedTo;

    /// <summary>
    /// SomethingWentWrong and GenericError both return the SomethingWentWrongError resource.
    /// </summary>
    public string SomethingWentWrong => FormsManagerStrings.SomethingWentWrongError;

    public string Email => FormsManagerStrings.Email;

    public string Ok => FormsManagerStrings.Ok;

    public string Cancel => FormsManagerStrings.Cancel;

    public string ShareForm => FormsManagerStrings.ShareForm;

    public string ClearFieldsMessage => FormsManagerStrings.ClearFieldsMessage;

    public string ClearNonAutoFields => FormsManagerStrings.ClearNonAutoFields;

    /// <summary>
    /// ClearAllFields reads the ClearFields key, while ClearForm further down reads a separate
    /// ClearForm key.
    /// </summary>
    public string ClearAllFields => FormsManagerStrings.ClearFields;

    public string NotSavingDraftMessage => FormsManagerStrings.NotSavingDraftMessage;

    public string LeaveWithoutSaving => FormsManagerStrings.LeaveWithoutSaving;

    public string SaveAsDraft => FormsManagerStrings.SaveAsDraft;

    public string DraftNotSaved => FormsManagerStrings.DraftNotSaved;

    public string NewForm => FormsManagerStrings.NewForm;

    public string OpionsNotAvailableFor => FormsManagerStrings.OpionsNotAvailableFor;

    public string Preview => FormsManagerStrings.Preview;

    public string ModeDefault => FormsManagerStrings.ModeDefault;

    public string ModeRequired => FormsManagerStrings.ModeRequired;

    public string ModeSignature => FormsManagerStrings.ModeSignature;

    public string Customer => FormsManagerStrings.Customer;

    public string CustomForms => FormsManagerStrings.CustomForms;

    /// <summary>
    /// The save and clear keys are lowercase in the resource class, unlike their neighbours, so
    /// these property names differ in case from the keys they read.
    /// </summary>
    public string Save => FormsManagerStrings.save;

    public string Saving => FormsManagerStrings.Saving;

    public string Clear => FormsManagerStrings.clear;

    public string FavoriteTemplates => FormsManagerStrings.FavoriteTemplates;

    public string AllForms => FormsManagerStrings.AllForms;

    public string Auto => FormsManagerStrings.Auto;

    public string Required => FormsManagerStrings.Required;

    public string TypeToSearch => FormsManagerStrings.TypeToSearch;

    public string SaveDraft => FormsManagerStrings.SaveDraft;

    public string CompleteForm => FormsManagerStrings.CompleteForm;

    public string CompletingForm => FormsManagerStrings.CompletingForm;

    /// <summary>
    /// ContinueForm reads the plain Continue key, and FormComplete reads the same Complete key as
    /// the Complete member above.
    /// </summary>
    public string ContinueForm => FormsManagerStrings.Continue;

    public string FormComplete => FormsManagerStrings.Complete;

    public string FormDelete => FormsManagerStrings.Delete;

    public string SendForm => FormsManagerStrings.SendForm;

    public string RemoveEmployee => FormsManagerStrings.RemoveEmployee;

    public string TakeAnotherImage => FormsManagerStrings.TakeAnotherImage;

    public string TakeAnotherSignature => FormsManagerStrings.TakeAnotherSignature;

    /// <summary>
    /// TemplateAvailableOffline and AvailableOffline further down share the AvailableOffline
    /// resource.
    /// </summary>
    public string TemplateAvailableOffline => FormsManagerStrings.AvailableOffline;

    public string LegacyForms => FormsManagerStrings.LegacyForms;

    /// <summary>
    /// FormCompleted and FormSent return the same texts as WasCompletedSuccessfully and
    /// WasSentSuccessfully below.
    /// </summary>
    public string FormCompleted => FormsManagerStrings.WasCompletedSuccessfully;

    public string FormSent => FormsManagerStrings.WasSentSuccessfully;

    public string SearchRecipients => FormsManagerStrings.SearchRecipients;

    public string SelectRecipient => FormsManagerStrings.SelectRecipient;

    /// <summary>
    /// SearchBarHint uses the general Search key rather than a hint-specific one.
    /// </summary>
    public string SearchBarHint => FormsManagerStrings.Search;

    public string RecommendedForms => FormsManagerStrings.RecommendedForms;

    public string RegulatoryForms => FormsManagerStrings.RegulatoryForms;

    public string AssociatedService => FormsManagerStrings.AssociatedService;

    public string NoTemplates => FormsManagerStrings.NoTemplates;

    public string Warning => FormsManagerStrings.Warning;

    public string FormCalculationWarning => FormsManagerStrings.FormCalculationWarning;

    public string RequiredFieldsCompleted => FormsManagerStrings.RequiredFieldsCompleted;

    public string Start => FormsManagerStrings.Start;

    public string Cancelled => FormsManagerStrings.Cancelled;

    public string Loading => FormsManagerStrings.Loading;

    public string AddAnotherEmail => FormsManagerStrings.AddAnotherEmail;

    public string Done => FormsManagerStrings.Done;

    public string SignAboveTheLine => FormsManagerStrings.SignAboveTheLine;

    public string Error => FormsManagerStrings.Error;

    public string ErrorSavingSignature => FormsManagerStrings.ErrorSavingSignature;

    public string Send => FormsManagerStrings.Send;

    public string EditDraft => FormsManagerStrings.EditDraft;

    public string CreatingForm => FormsManagerStrings.CreatingForm;

    public string CreatingPreview => FormsManagerStrings.CreatingPreview;

    public string PdfPreview => FormsManagerStrings.PdfPreview;

    public string Proceed => FormsManagerStrings.Proceed;

    public string ClearForm => FormsManagerStrings.ClearForm;

    public string PickFromGallery => FormsManagerStrings.PickFromGallery;

    public string TakePhoto => FormsManagerStrings.TakePhoto;

    /// <summary>
    /// LocationImages reads the OrderImages resource, not a key named after locations.
    /// </summary>
    public string LocationImages => FormsManagerStrings.OrderImages;

    public string Sketches => string.Empty;

    public string FormatNotSupported => FormsManagerStrings.FormatNotSupported;

    public string Attention => FormsManagerStrings.Attention;

    public string CantTakePhoto => FormsManagerStrings.CantTakePhoto;

    public string CameraNotAvailable => FormsManagerStrings.CameraNotAvailable;

    public string AvailableOffline => FormsManagerStrings.AvailableOffline;

    public string CompletedForms => FormsManagerStrings.CompletedForms;

    public string WasCompletedSuccessfully => FormsManagerStrings.WasCompletedSuccessfully;

    public string WasSentSuccessfully => FormsManagerStrings.WasSentSuccessfully;

    /// <summary>
    /// Joins the Insert text directly to RequiredSufix with no separator. If Insert were "A" and
    /// the suffix "B", InsertReq would be "AB", so any spacing must come from the resources
    /// themselves.
    /// </summary>
    public string InsertReq => FormsManagerStrings.Insert + FormsManagerStrings.RequiredSufix;

    public string Insert => FormsManagerStrings.Insert;

    /// <summary>
    /// Built like InsertReq: the Sign text followed immediately by RequiredSufix, recomputed on
    /// each access.
    /// </summary>
    public string SignReq => FormsManagerStrings.Sign + FormsManagerStrings.RequiredSufix;

    public string Sign => FormsManagerStrings.Sign;

    public string GenericError => FormsManagerStrings.SomethingWentWrongError;

    public string FormNextMessage => FormsManagerStrings.FormsNextMessage;

    public string FormNextMessageCardCapture { get; }

    public string Role => FormsManagerStrings.Role;

    /// <summary>
    /// SearchIndividualRecipients and OtherEmail reuse the SearchRecipients and AddAnotherEmail
    /// keys already read by members above.
    /// </summary>
    public string SearchIndividualRecipients => FormsManagerStrings.SearchRecipients;

    public string OtherEmail => FormsManagerStrings.AddAnotherEmail;

    public string Next => FormsManagerStrings.Next;

    public string RoleChange => FormsManagerStrings.RoleChange;

    public string SwitchingDifferentRoleLoseCurrentRecipients => FormsManagerStrings.SwitchingDifferentRoleLoseCurrentRecipients;

    public string DoYouWishContinue => FormsManagerStrings.DoYouWishContinue;

    public string FileDoesNotExist => FormsManagerStrings.FileDoesNotExist;

    public string PdfLicenseIsNotValid => FormsManagerStrings.PdfLicenseIsNotValid;
}
