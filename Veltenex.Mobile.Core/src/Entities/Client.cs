/*
 * Holds a client's identifiers, account number and contract text for a work order.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Client
{
    public Guid Id { get; set; }
    public Guid Rowguid { get; set; }
    public string AcctNo { get; set; }
    public string Sphndl { get; set; }
    public string ContractInfo { get; set; }
}
