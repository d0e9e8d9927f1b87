/*
 * Lookup of system manufacturers, holding only the inherited code and description.
 */
namespace Veltenex.Mobile.Core.Entities;

public class SystemManufacturer : LookUp
{
}
