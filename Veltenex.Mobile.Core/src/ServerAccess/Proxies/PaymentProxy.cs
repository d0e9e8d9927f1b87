/*
 * Handles payments on an order: getting a card-entry transaction URL, charging a stored card,
 * computing tax, and applying or removing payments. URL, tax and stored-card calls are POSTed
 * straight through RestClient so their results return immediately, while applying and deleting a
 * payment go through the base class's queue helpers.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.Entities.Response.Payment;
using Veltenex.Mobile.Core.Entities.Inputs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Mobile.Core;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies;

public class PaymentProxy : SMBaseProxy
{
    private const string TransactionUrlEndPoint = "payments/workwavepayments/geturl";
    /// <summary>
    /// ApplyPayment and DeleteTransaction hold the same path; the PUT or DELETE verb tells them
    /// apart, with an order id or transaction id appended.
    /// </summary>
    private const string ApplyPayment = "mobile/orders/payment/";
    private const string GetTax = "orders/get-tax";
    private const string DeleteTransaction = "mobile/orders/payment/";
    private const string ProcessStoredCard = "Payments/WorkWavePayments/ProcessPayment";

    /// <summary>
    /// Returns the server's Response wrapper itself rather than its inner Data, unlike
    /// ApplyStoredCardPaymentAsync.
    /// </summary>
    public async Task<Response<PaymentUrlResponse>> GetTransactionUrl(PaymentCreditCardUserInput paymentUrlRequest)
    {
        var uri = BuildRequestUri(TransactionUrlEndPoint);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
        httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(paymentUrlRequest));

        var response = await RestClient.RequestAsync<Response<PaymentUrlResponse>>(httpRequest);
        return response.Data;
    }

    public async Task ApplyPaymentAsync(Guid orderId, PaymentRequest paymentRequest)
    {
        await QueuePutRequest($"{ApplyPayment}{orderId}", paymentRequest);
    }

    public async Task<Response<decimal?>> GetTaxAsync(Guid orderId)
    {
        var uri = BuildRequestUri(GetTax);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
        // The body is the Guid alone, serialized as a JSON string, not an object with a named
        // property.
        httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(orderId));
        var response = await RestClient.RequestAsync<Response<decimal?>>(httpRequest);

        return response.Data;
    }

    public async Task DeleteTransactionAsync(Guid transactionId)
    {
        await QueueDeleteRequest($"{DeleteTransaction}{transactionId}");
    }

    public async Task<PaymentRequest> ApplyStoredCardPaymentAsync(Guid orderId, Guid storedCardId, decimal amount)
    {
        var uri = BuildRequestUri(ProcessStoredCard);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
        // cardId is converted to a string, while orderId is left as a Guid for the serializer and
        // amount goes out as a JSON number.
        httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(new
        {
            cardId = storedCardId.ToString(),
            orderId,
            amount
        }));

        var response = await RestClient.RequestAsync<Response<PaymentRequest>>(httpRequest);
        return response.Data.Data;
    }
}
