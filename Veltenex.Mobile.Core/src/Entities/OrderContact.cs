/*
 * Holds a contact person for an order with phones, email and notify options, and tells whether it
 * is the order's main contact.
 */
namespace Veltenex.Mobile.Core.Entities;

public class OrderContact
{
    // NOTE This is constant to indicate the contact is main contact
    public const string MainContactFlag = "Y";
    public Guid Id { get; set; }
    public string OrderNo { get; set; }

    public string FstName { get; set; }
    public string LstName { get; set; }
    public string Phone1code { get; set; }

    public string Phone1 { get; set; }
    public string Phone2code { get; set; }
    public string Phone2 { get; set; }

    public string Email { get; set; }
    public string ConIdStr { get; set; }
    public string FullName { get; set; }

    public string Notifyop1 { get; set; }
    public string Notifyop2 { get; set; }
    public string Fromord { get; set; }

    /// <summary>
    /// Exact, case-sensitive match on Fromord; 'y', null or any other value gives false.
    /// </summary>
    public bool IsMainContact()
    {
        return Fromord == MainContactFlag;
    }
}
