/*
 * Passes note changes for orders to the base class's queue helpers, with both removal and update
 * targeting mobile/notes/order/ followed by an id.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class NoteProxy : SMBaseProxy
    {
        private const string NoteEndPoint = "mobile/notes";

        public async Task RemoveNoteAsync(Guid orderId, Guid noteId)
        {
            await QueueDeleteRequest($"{NoteEndPoint}/order/{noteId}");
        }

        public async Task UpdateNoteAsync(Guid orderId, Note note)
        {
            await QueuePutRequest($"{NoteEndPoint}/order/{orderId}", note);
        }
    }
}
