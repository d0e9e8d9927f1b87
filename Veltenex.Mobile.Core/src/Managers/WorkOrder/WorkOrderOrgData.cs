/*
 * Immutable holder of three optional ids for client, department and branch, each set once by the
 * constructor and possibly null.
 */
using System;

namespace Veltenex.Mobile.Core.Managers.WorkOrder
{
    public class WorkOrderOrgData
    {
        public Guid? ClientId { get; }

        public Guid? DepartmentId { get; }

        public Guid? BranchId { get; }

        public WorkOrderOrgData(Guid? clientId, Guid? departmentId, Guid? branchId)
        {
            ClientId = clientId;
            DepartmentId = departmentId;
            BranchId = branchId;
        }
    }
}
