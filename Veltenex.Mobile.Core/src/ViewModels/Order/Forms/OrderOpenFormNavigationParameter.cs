/*
 * Navigation payload that opens one form of an order. Json.NET uses the private constructor and
 * the JsonProperty members.
 */
using System;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms;

public class OrderOpenFormNavigationParameter
{
    [JsonProperty] public Guid OrderId { get; set; }

    [JsonProperty] public FormManagerForm Form { get; }

    private OrderOpenFormNavigationParameter()
    {
    }

    public OrderOpenFormNavigationParameter(Guid orderId, FormManagerForm form)
    {
        OrderId = orderId;
        Form = form;
    }
}
