/*
 * Reads, adds, edits and deletes the notes on a work order, and lists the note types a user may
 * pick from. Each write loads the order from the local database, changes its Notes list and saves
 * the order with its children. Only after that local save does it send the same change to the
 * server through the note proxy.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Note;

public class NoteManager : SMBaseManager, INoteManager
{
    [Inject] public NoteProxy NoteProxy { get; set; }
    [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    /// <summary>
    /// Returns quote note types when the order is a quote and order note types otherwise, both cast
    /// to the shared LookUp base. An unknown id gives an empty list, not null.
    /// </summary>
    public async Task<List<Entities.LookUp>> GetOrderNotesTypeAsync(Guid id)
    {
        var result = new List<Entities.LookUp>();
        
        var workOrder = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(id);
        if (workOrder != null)
        {
            if (workOrder.IsQuote)
            {
                var types = await DbProxy.AllWithChildrenAsync<QuoteNoteType>();
                result =  types.Cast<Entities.LookUp>().ToList();
            }
            else
            {
                var types = await DbProxy.AllWithChildrenAsync<OrderNoteType>();
                result = types.Cast<Entities.LookUp>().ToList();
            }
        }

        return result;
    }

    /// <summary>
    /// Loads the order through the work order manager and wraps each note in a view model that
    /// keeps the order id. A missing order gives an empty list.
    /// </summary>
    public async Task<List<OrderNoteItemViewModel>> GetOrderNotesAsync(Guid orderId)
    {
        var result = new List<OrderNoteItemViewModel>();
        
        var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
        if (order != null)
        {
            result = order.Notes.Select(note => new OrderNoteItemViewModel(note, orderId)).ToList();
        }
        
        return result;
    }
    
    public async Task DeleteNoteAsync(Guid orderId, Guid noteId)
    {
        var workOrders = await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == orderId);
        var order = workOrders.FirstOrDefault();
        if (order != null)
        {
            // Removes every note with the given id. The local save and the server removal below
            // run only if at least one note was removed, so an unknown note id makes no calls.
            var anyRemove = order.Notes.RemoveAll(n => n.Id == noteId) > 0;
            if (anyRemove)
            {
                await DbProxy.SaveWithChildrenAsync(order);
                await NoteProxy.RemoveNoteAsync(orderId, noteId);
            }
        }
    }
    
    public async Task CreateOrderNoteAsync(Guid orderId, Entities.LookUp noteType, string text, string printInOrder)
    {
        var workOrders = await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == orderId);
        var order = workOrders.FirstOrDefault();
        if (order != null)
        {
            // The new note is stamped with the logged-in employee's id and name, the order number
            // as its link, and the current UTC time.
            var employee = await LookUpManager.GetLoggedEmployeesAsync();
            Entities.Note noteToSave = new()
            {
                Id = Guid.NewGuid(),
                DocLink = order.OrderNo,
                DateAdded = DateTime.UtcNow,
                User = employee.EmpId,
                UserFirstName = employee.First,
                UserLastName = employee.Last,
                Type = noteType.Code,
                TypeDesc = noteType.Desc,
                Notes = text,
                Printonord = printInOrder
            };
            
            order.Notes.Add(noteToSave);
            await DbProxy.SaveWithChildrenAsync(order);

            // The new note is sent to the server with the same update call that
            // UpdateExistingNoteAsync uses.
            await NoteProxy.UpdateNoteAsync(orderId, noteToSave);
        }
    }
    
    public async Task UpdateExistingNoteAsync(Guid orderId, Guid noteId, Entities.LookUp noteType, string text, string printInOrder)
    {
        var workOrders = await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == orderId);
        var order = workOrders.FirstOrDefault();
        if (order != null)
        {
            var index = order.Notes.FindIndex(n => n.Id == noteId);
            var noteToSave = order.Notes[index];
            
            noteToSave.Type = noteType.Code;
            noteToSave.TypeDesc = noteType.Desc;
            noteToSave.Notes = text;
            noteToSave.Printonord = printInOrder;
            
            // The edited note is written back at its index before the whole order is saved locally
            // and the note is sent to the server.
            order.Notes[index] = noteToSave;
            await DbProxy.SaveWithChildrenAsync(order);

            await NoteProxy.UpdateNoteAsync(orderId, noteToSave);
        }
    }
}
