/*
 * Stored warehouse. TextBlob makes SQLite-Net Extensions keep Address as text in the
 * AddressBlobbed column and read it back.
 */
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Entities;

public class WareHouse : VeltenexBusinessEntityBase
{
    public string WhId { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }

    [TextBlob(nameof(AddressBlobbed))]
    public Address Address { get; set; }

    public string AddressBlobbed { get; set; }
}
