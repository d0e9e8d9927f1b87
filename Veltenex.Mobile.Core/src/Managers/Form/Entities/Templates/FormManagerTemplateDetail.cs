/*
 * Stores a template's full definition locally. PDF data and items are each kept as serialized text
 * in their own blob column, alongside status, category and mandatory flags.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.Forms.Common;
using Veltenex.Mobile.Core.Entities;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Templates;

public class FormManagerTemplateDetail : VeltenexBusinessEntityBase
{
    public int TemplateId { get; set; }

    public string TemplateName { get; set; }

    public int CategoryId { get; set; }

    public int TemplateStatus { get; set; }

    public bool SendToCustomer { get; set; }

    public bool IsMandatory { get; set; }

    /// <summary>
    /// Data and Items each depend on their matching string property, which holds the stored text.
    /// </summary>
    [TextBlob("DataBlobbed")]
    public List<PDF> Data { get; set; }

    public string DataBlobbed { get; set; }

    [TextBlob("ItemsBlobbed")]
    public List<Item> Items { get; set; }

    public string ItemsBlobbed { get; set; }

    public DateTime ModifiedDate { get; set; }
}
