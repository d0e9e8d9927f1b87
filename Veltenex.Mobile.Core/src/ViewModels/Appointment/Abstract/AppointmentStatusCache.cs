/*
 * Holds appointments by id in a concurrent dictionary together with the list of known status
 * definitions. Views can read and edit an appointment's status and note in place, and map its
 * status text to a definition. Unknown ids give null, -1 or false, and edits to them are ignored.
 * GetIsAppointmentCompleted and GetStatusIndex match the cached status text against the
 * definitions by exact string equality, so UpdateStatuses has to run before them.
 */
using System;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Veltenex.Mobile.Core.ViewModels.Appointment.Abstract;

public class AppointmentStatusCache
{
    private readonly List<ApptOrdSts> Statuses = [];

    private readonly ConcurrentDictionary<Guid, Core.Entities.Appointment>
        Cache = new();

    /// <summary>
    /// This is rebuilt on every read. Positions count only selectable definitions, so the third
    /// selectable status gives 2 even when non-selectable ones come before it.
    /// </summary>
    private List<ApptOrdSts> SelectableStatuses => Statuses
        .Where(s => s.CanBeSelected())
        .ToList();

    public void Put(Guid appointmentId, Core.Entities.Appointment status)
    {
        // Adds or replaces the entry; SetStatus and SetNote then change the stored object.
        if (!Cache.TryAdd(appointmentId, status))
        {
            Cache[appointmentId] = status;
        }
    }

    public void SetStatus(Guid appointmentId, string status)
    {
        if (Cache.TryGetValue(appointmentId, out Core.Entities.Appointment? statusModel))
        {
            statusModel.Status = status;
        }
    }

    public void SetNote(Guid appointmentId, string note)
    {
        if (Cache.TryGetValue(appointmentId, out Core.Entities.Appointment? statusModel))
        {
            statusModel.Note = note;
        }
    }

    public void UpdateStatuses(List<ApptOrdSts> statuses)
    {
        Statuses.Clear();

        // A null or empty argument leaves the list empty after the Clear.
        if (!statuses.IsEnumerableNullOrEmpty())
        {
            Statuses.AddRange(statuses);
        }
    }

    public string? GetStatus(Guid appointmentId)
    {
        return Cache.TryGetValue(appointmentId, out Core.Entities.Appointment? statusModel)
            ? statusModel.Status
            : null;
    }

    public string? GetNoteDetails(Guid appointmentId)
    {
        return Cache.TryGetValue(appointmentId, out Core.Entities.Appointment? statusModel)
            ? statusModel.Note
            : null;
    }

    public bool GetIsAppointmentCompleted(Guid appointmentId)
    {
        string? s = GetStatus(appointmentId);
        ApptOrdSts? status = Statuses.FirstOrDefault(apptStatus => apptStatus.Status == s);
        // Returns false when the id is unknown or its status text matches no definition.
        return status != null && status.IsOrderQuoteCompletionStatus();
    }

    public int GetStatusIndex(Guid appointmentId)
    {
        var statusTitle = GetStatus(appointmentId);

        // A missing or empty status gives -1 without searching, and a status that is not
        // selectable also gives -1 from FindIndex.
        if (statusTitle.IsEmpty())
        {
            return -1;
        }

        return SelectableStatuses.FindIndex(s => s.Status == statusTitle);
    }

    public void Clear()
    {
        // Clears both the definitions and the cached appointments.
        Statuses.Clear();
        Cache.Clear();
    }
}
