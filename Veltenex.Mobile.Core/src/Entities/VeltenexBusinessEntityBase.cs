// Base of every entity the app keeps in SQLite: DatabaseManager makes one table per subclass.
using Mobile.Core.BL.Contracts;

namespace Veltenex.Mobile.Core.Entities;

public class VeltenexBusinessEntityBase : BusinessEntityBase
{
}
