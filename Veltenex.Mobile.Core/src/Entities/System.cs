/*
 * Describes a system record with location, description, serial and model numbers, Manufact,
 * purchase date and type.
 */
using SQLite;

namespace Veltenex.Mobile.Core.Entities;

public class System
{
    public Guid Id { get; set; }
    public string Location { get; set; }
    public string Desc { get; set; }
    public string SerialNo { get; set; }
    public string ModelNo { get; set; }
    public string Manufact { get; set; }
    public string SystemNo { get; set; }
    public DateTime PurDate { get; set; }
    public string Type { get; set; }

    /// <summary>
    /// [Ignore] keeps TypeDesc out of the SQLite table.
    /// </summary>
    [Ignore]
    public string TypeDesc { get; set; }
}
