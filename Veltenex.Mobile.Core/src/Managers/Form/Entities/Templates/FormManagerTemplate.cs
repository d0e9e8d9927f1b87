/*
 * Stores a form template's listing data on the device, including the branch GUIDs it applies to,
 * which SQLite-Net Extensions serializes into BranchesBlobbed.
 */
using System;
using System.Collections.Generic;
using Veltenex.Mobile.Core.Entities;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Templates;

public class FormManagerTemplate : VeltenexBusinessEntityBase
{
    public int TemplateId { get; set; }

    public string TemplateFormName { get; set; }

    public DateTime CreatedDate { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public string Category { get; set; }

    /// <summary>
    /// The attribute string must stay equal to the backing property's name, or the branch list is
    /// not persisted.
    /// </summary>
    [TextBlob("BranchesBlobbed")]
    public List<Guid> Branches { get; set; }

    public string BranchesBlobbed { get; set; }

    public string CreatedBy { get; set; }

    public string TemplateStatus { get; set; }

    public string ImageUrl { get; set; }

    // Details
    public bool IsAvailableOffline { get; set; }

    /// <summary>
    /// Local flags for the template that are stored alongside the listing data.
    /// </summary>
    public bool IsBookmarked { get; set; }

    public bool IsRegulatory { get; set; }
}
