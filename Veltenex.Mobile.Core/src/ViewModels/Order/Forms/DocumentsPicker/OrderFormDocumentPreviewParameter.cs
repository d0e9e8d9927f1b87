/*
 * Carries an order document to the image preview page. The JsonConstructor attribute lets Json.NET
 * rebuild it through the constructor, whose filePath argument fills FileLocalPath.
 */
using System;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;

public class OrderFormDocumentPreviewParameter
{
    [JsonConstructor]
    public OrderFormDocumentPreviewParameter(Guid orderId, string fileName, string filePath, string extension)
    {
        OrderId = orderId;
        FileName = fileName;
        FileLocalPath = filePath;
        Extension = extension;
    }
    
    public Guid OrderId { get; set; }
    public string FileName { get; set; }
    public string FileLocalPath { get; set; }
    public string Extension { get; set; }
}
