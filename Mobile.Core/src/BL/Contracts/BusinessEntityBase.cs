/*
 * Base entity whose Guid Id is marked as the SQLite primary key.
 */
using System;
using SQLite;

namespace Mobile.Core.BL.Contracts
{
    public class BusinessEntityBase : IBusinessEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }


    }
}
