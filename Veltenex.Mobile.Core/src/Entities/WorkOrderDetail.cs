/*
 * Gathers everything for one work order: header, lines, contacts, systems, payments, signatures,
 * notes, client, documents, forms and schedules.
 */
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Entities;

public class WorkOrderDetail    
{
    /// <summary>
    /// Lists start null until assigned.
    /// </summary>
    public WorkOrderDetail()
    {
    }

    public OrderHeader Header { get; set; }

    public List<Detail> Details { get; set; }

    public List<OrderContact> OrderContacts { get; set; }

    /// <summary>
    /// System here is the Entities.System class, not the System namespace.
    /// </summary>
    public List<System> Systems { get; set; }

    public List<Payment> Payments { get; set; }

    public List<Signature> Signatures { get; set; }

    public List<Note> Notes { get; set; }

    public List<Client> Client { get; set; }

    public List<Document> Documents { get; set; }
    public List<FormManagerForm> OrderForms { get; set; }

    public List<Schedule> Schedules { get; set; }
}
