/*
 * Stored entity with no fields beyond those of its base class.
 */
namespace Veltenex.Mobile.Core.Entities;

public class JobGroups : VeltenexBusinessEntityBase
{
}
