/*
 * Navigation payload for the form templates page, holding the order id and client id. Json.NET
 * uses the private constructor and the JsonProperty members.
 */
using System;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms;

public class OrderFormsOpenTemplatesNavigationParameter
{
    [JsonProperty] public Guid OrderId { get; set; }

    [JsonProperty] public Guid ClientId { get; }

    private OrderFormsOpenTemplatesNavigationParameter()
    {
    }

    public OrderFormsOpenTemplatesNavigationParameter(Guid orderId, Guid clientId)
    {
        OrderId = orderId;
        ClientId = clientId;
    }
}
