/*
 * Carries the order id and chosen signature type into the signature-creation page. Its JSON
 * constructor lets both values be rebuilt from serialized navigation data.
 */
using System;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;


public class CreateSignatureParameter
{
    [JsonConstructor]
    public CreateSignatureParameter(Guid orderId, SignatureType selectedType)
    {
        OrderId = orderId;
        SelectedType = selectedType;
    }
    
    public Guid OrderId { get; set; }
    public SignatureType SelectedType { get; set; }
}
