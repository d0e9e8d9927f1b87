using Mobile.Core.BL.Contracts;

namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Base of every entity the app keeps in SQLite: DatabaseManager makes one table per subclass.
/// </summary>
public class VeltenexBusinessEntityBase : BusinessEntityBase
{
}
