// Tiles of an order's action bar, and icons the Android layer shows for other actions. The Android child pages find their own tile under a second name; those are aliases.
namespace Veltenex.Mobile.Core.ViewModels.Order;

public enum OrderActionType
{
    None,
    Items,
    Notes,
    Systems,
    Documents,
    Forms,
    Signatures,
    Payments,
    Email,
    Phone,
    SignInit,
    Directions,
    Invoice,
    Status,
    DigitalSign,
    Delete = Items,
    ListNote = Notes,
    AddSystem = Systems,
    CreateForm = Forms,
    Payment = Payments
}
