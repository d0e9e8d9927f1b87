/*
 * Lookup of quote note types, holding only the inherited code and description.
 */
namespace Veltenex.Mobile.Core.Entities;

public class QuoteNoteType : LookUp
{
}
