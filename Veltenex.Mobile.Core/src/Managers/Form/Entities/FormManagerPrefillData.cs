/*
 * Holds prefill values cached on the device for one order, as a list of key/value pairs that
 * SQLite-Net Extensions serializes into the PrefillDataBlobbed text column.
 */
using System;
using System.Collections.Generic;
using Veltenex.Mobile.Core.Entities;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Managers.Form.Entities;

public class FormManagerPrefillData : VeltenexBusinessEntityBase
{
    public Guid OrderId { get; set; }

    /// <summary>
    /// The attribute argument must equal the backing property's name, since that column is where
    /// the list is actually stored.
    /// </summary>
    [TextBlob("PrefillDataBlobbed")]
    public List<PrefillKeyValue> PrefillData { get; set; }

    public string PrefillDataBlobbed { get; set; }

    public DateTime CreationDate { get; set; }
}

public class PrefillKeyValue
{
    public string MappedData { get; set; }
    public string FieldValue { get; set; }
}
