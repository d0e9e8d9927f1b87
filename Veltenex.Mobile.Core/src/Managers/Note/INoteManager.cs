/*
 * Reads and changes the notes of an order. Note types come back as lookup entries, notes are
 * deleted by note id, and creating or updating a note takes a type, its text and a print-in-order
 * string.
 */
using Veltenex.Mobile.Core.ViewModels.Order.Notes;

namespace Veltenex.Mobile.Core.Managers.Note;

public interface INoteManager
{
    Task<List<Entities.LookUp>> GetOrderNotesTypeAsync(Guid id);
    Task<List<OrderNoteItemViewModel>> GetOrderNotesAsync(Guid orderId);
    Task DeleteNoteAsync(Guid orderId, Guid noteId);
    Task CreateOrderNoteAsync(Guid orderId, Entities.LookUp noteType, string text, string printInOrder);
    Task UpdateExistingNoteAsync(Guid orderId, Guid noteId, Entities.LookUp noteType, string text, string printInOrder);
}
