// Extension helpers of the app's entities and values. Amounts use Constants.PaymentCulture, as the amount fields parse them.
using System.Globalization;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Extensions;

public static class VeltenexExtensions
{
    private const string AmountWithSignFormat = "$#,##0.00;-$#,##0.00";
    private static readonly string[] SizeSuffixes = { "B", "KB", "MB", "GB" };

    public static string ToEmptyString(this string text) => text ?? string.Empty;

    // For example 1234.5 gives "$1,234.50" and -12 gives "-$12.00".
    public static string GetAmountWithSign(this decimal amount) => amount.ToString(AmountWithSignFormat, Constants.PaymentCulture);

    // The amount as the user types it, for example "1234.50".
    public static string GetAmountInCultureFormat(this decimal amount) => amount.ToString("0.00", Constants.PaymentCulture);

    // Text that is no amount gives 0.
    public static decimal ParseAmount(this string text)
        => decimal.TryParse(text, NumberStyles.Any, Constants.PaymentCulture, out var amount) ? amount : 0m;

    public static string FormatAsPoNumber(this string poNumber) => poNumber.IsEmpty() ? string.Empty : $"#{poNumber.Trim()}";

    public static bool IsValidFileName(this string fileName)
        => !fileName.IsEmpty() && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

    // For example 1536 gives "1.5 KB".
    public static string GetSizeWithSuffix(this long bytes)
    {
        double size = bytes;
        var index = 0;
        while (size >= 1024 && index < SizeSuffixes.Length - 1)
        {
            size /= 1024;
            index++;
        }

        return $"{size.ToString("0.#", CultureInfo.InvariantCulture)} {SizeSuffixes[index]}";
    }

    // For example "09:00 AM - 10:30 AM", or only the start without an end.
    public static string GetDurationAmPmFormat(this DateTime startTime, DateTime? endTime)
    {
        var start = startTime.ToString(Constants.TimeFormatAmPm, CultureInfo.InvariantCulture);
        return endTime == null ? start : $"{start} - {endTime.Value.ToString(Constants.TimeFormatAmPm, CultureInfo.InvariantCulture)}";
    }

    // The system number and its type, for example "SYS-12 - Boiler".
    public static string GetSystemTitle(this Entities.System system)
    {
        var type = system.TypeDesc.IsEmpty() ? system.Type : system.TypeDesc;
        return string.Join(" - ", new[] { system.SystemNo, type }.Where(part => !part.IsEmpty()));
    }

    // The back office's name of an item type (Constants.ItemType); empty for None.
    public static string GetSearchTypeString(this SearchItemType type) => type switch
    {
        SearchItemType.StockItem => Constants.ItemType.StockItem,
        SearchItemType.NonStock => Constants.ItemType.NonStock,
        SearchItemType.Labor => Constants.ItemType.Labor,
        SearchItemType.FlatRate => Constants.ItemType.FlatRate,
        SearchItemType.Template => Constants.ItemType.Template,
        SearchItemType.Service => Constants.ItemType.Service,
        _ => string.Empty
    };

    public static string SearchTypeToString(this SearchItemType type) => type.GetSearchTypeString();

    // An unknown (null) status is no completion status.
    public static bool IsOrderQuoteCompletionStatus(this OrdSts status) => status?.Complete == "Y";

    // An unknown (null) status keeps the order on the device.
    public static bool IsOrderQuoteWithThiStatusAvailableOnMobile(this OrdSts status) => status == null || status.Mobile == "Y";
}
