/*
 * Supplies the localized title and the fill and outline hex colors for each form status from a
 * static table that is filled once. The constructor is private, so the table entries and the
 * fallback are the only instances. GetStatusInfo is the single lookup.
 */
using Mobile.Core.Forms.Common;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Managers.Form;

public class FormStatusInfo
{
    /// <summary>
    /// Fallback for statuses missing from the table, such as an undefined cast value: it uses the
    /// Canceled title with a white fill and outline.
    /// </summary>
    private static readonly FormStatusInfo Unknown = new(
        AppStrings.FormStatusCanceled,
        "#FFFFFF",
        "#FFFFFF"
    );

    private static readonly Dictionary<FormStatus, FormStatusInfo> Statuses = new Dictionary<FormStatus, FormStatusInfo>
    {
        [FormStatus.Draft] = new(
            AppStrings.FormStatusDraft,
            "#FFFFFF",
            "#929292"
        ),
        [FormStatus.InProgress] = new(
            AppStrings.FormStatusInProgress,
            "#FEF2D4",
            "#F9BA1B"
        ),
        [FormStatus.OutForSignature] = new(
            AppStrings.FormStatusOutForSignature,
            "#EDE7F6",
            "#5E35B1"
        ),
        [FormStatus.Signed] = new(
            AppStrings.FormStatusSigned,
            "#D4E3F3",
            "#1565C0"
        ),
        [FormStatus.Complete] = new(
            AppStrings.FormStatusComplete,
            "#DCF2E7",
            "#47B882"
        ),
        [FormStatus.Canceled] = new(
            AppStrings.FormStatusCanceled,
            "#F7DAD5",
            "#F1674F"
        ),
        [FormStatus.Declined] = new(
            AppStrings.FormStatusDeclined,
            "#EBEBEB",
            "#929292"
        )
    };
        
    public string Title { get; }
    public string FillHexColor { get; }
    public string OutlineHexColor { get; }
    private FormStatusInfo(string title, string fill, string outline)
    {
        Title = title;
        FillHexColor = fill;
        OutlineHexColor = outline;
    }

    public static FormStatusInfo GetStatusInfo(FormStatus status)
    {
        // GetValueOrDefault returns Unknown for any key absent from Statuses rather than throwing.
        return Statuses.GetValueOrDefault(status, Unknown);
    }
}
