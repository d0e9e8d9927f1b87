/*
 * Primary item category lookup: a code and description, with nothing added.
 */
namespace Veltenex.Mobile.Core.Entities;

public class ItPriCat : LookUp
{
}
