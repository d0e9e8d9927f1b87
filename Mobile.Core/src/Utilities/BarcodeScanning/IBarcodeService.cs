/*
 * Defines barcode format flags and barcode content categories; each BarcodeFormats value is a
 * single bit, so several formats combine with bitwise OR.
 */
using System;
using Mobile.Core.Utilities.BarcodeScanning;

namespace Mobile.Core.Utilities.BarcodeScanning;

[Flags]
public enum BarcodeFormats
{
    Code128 = 1 << 0,
    Code39 = 1 << 1,
    Code93 = 1 << 2,
    CodaBar = 1 << 3,
    DataMatrix = 1 << 4,
    Ean13 = 1 << 5,
    Ean8 = 1 << 6,
    Itf = 1 << 7,
    QRCode = 1 << 8,
    Upca = 1 << 9,
    Upce = 1 << 10,
    Pdf417 = 1 << 11,
    Aztec = 1 << 12,
    /// <summary>
    /// All sets the low 16 bits, which covers every format bit above (bits 0 to 12) plus three
    /// unassigned ones.
    /// </summary>
    All = 0xFFFF
}

public enum BarcodeTypes
{
    Unknown,
    ContactInfo,
    Email,
    Isbn,
    Phone,
    Product,
    Sms,
    Text,
    Url,
    WiFi,
    GeographicCoordinates,
    CalendarEvent,
    DriversLicense
}
