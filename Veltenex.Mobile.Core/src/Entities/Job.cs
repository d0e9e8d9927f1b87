/*
 * A business entity that adds only a job identifier string.
 */
namespace Veltenex.Mobile.Core.Entities
{
    public class Job: VeltenexBusinessEntityBase
    {
        public string  JobId { get; set; }
    }
}
