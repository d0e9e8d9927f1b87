/*
 * Lookup of phone types, holding only the inherited code and description.
 */
namespace Veltenex.Mobile.Core.Entities;

public class PhoneType : LookUp
{
}
