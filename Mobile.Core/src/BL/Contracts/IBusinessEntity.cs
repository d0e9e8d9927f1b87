/*
 * Contract requiring each implementing entity to expose a settable Guid Id.
 */
using System;

namespace Mobile.Core.BL.Contracts
{
    public interface IBusinessEntity
    {
        Guid Id { get; set; }
    }
}
