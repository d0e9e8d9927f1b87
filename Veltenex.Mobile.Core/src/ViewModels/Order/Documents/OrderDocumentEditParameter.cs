/*
 * Carries what the document edit page needs to open: the order id, whether the file is new, the
 * file name and a local path. Instances come from the two factory methods, and the private
 * constructor marked for JSON lets the serializer rebuild one.
 */
using Mobile.Core.Bus;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using System;

namespace Veltenex.Mobile.Core.ViewModels.Order.Documents;

public class OrderDocumentEditParameter
{
    [JsonConstructor]
    private OrderDocumentEditParameter()
    {
    }
    public bool IsNewFile { get; set; }
    public Guid OrderId { get; set; }
    public string? FileName { get; set; }
    public string? NewFileLocalPath { get; set; }

    /// <summary>
    /// For an existing document, NewFileLocalPath holds the document's current local path, despite
    /// the property name.
    /// </summary>
    public static OrderDocumentEditParameter ForExistingDocument(Guid orderId, string fileName, string filePath)
    {
        return new()
        {
            IsNewFile = false,
            OrderId = orderId,
            FileName = fileName,
            NewFileLocalPath = filePath
        };
    }

    /// <summary>
    /// FileName stays null here, so only IsNewFile marks the case.
    /// </summary>
    public static OrderDocumentEditParameter ForNewDocument(Guid orderId, string filePath)
    {
        return new()
        {
            IsNewFile = true,
            OrderId = orderId,
            NewFileLocalPath = filePath
        };
    }
}
