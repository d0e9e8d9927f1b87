/*
 * Lookup of work types, holding only the inherited code and description.
 */
namespace Veltenex.Mobile.Core.Entities;

public class WorkType : LookUp
{
}
