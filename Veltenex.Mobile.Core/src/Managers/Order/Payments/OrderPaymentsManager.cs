/*
 * Takes payments for a work order by cash, check, scanned check, hosted card page or stored card,
 * removes payments, and works out the order's payment totals. Each payment path builds a
 * PaymentRequest and applies it on the server first. It then records the payment locally through
 * AddTransactionAsync, which adds a Payment to the order's Payments and saves the order in a
 * database transaction. GetOrderPaymentStateAsync later reads those same Payments back as
 * transactions to compute paid-to-date and balance. Cash, check and hosted-card payments also
 * publish a successful-payment message on the bus.
 */
using System.Collections.Specialized;
using System.Web;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Entities.PaymentApi;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;
using Veltenex.Mobile.Core.Managers.CheckScanner;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Mobile.Core.Bus;
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Order.Payments;

public class OrderPaymentsManager : SMBaseManager, IOrderPaymentsManager
{
    [Inject] public PaymentProxy PaymentProxy { get; set; }
    [Inject] public IConnectivityStatus ConnectivityStatus { get; set; }
    [Inject] public PersistentClient PersistentClient { get; set; }
    [Inject] public BusManager BusManager { get; set; }
    [Inject] public ICreditCardsManager CreditCardsManager { get; set; }

    /// <summary>
    /// The connection is checked first, so NoInternetConnection is returned even when messages are
    /// also pending. None means both checks passed.
    /// </summary>
    public OrderPaymentError CheckIfHasCalculationError(Guid orderId)
    {
        if (!ConnectivityStatus.IsConnected())
            return OrderPaymentError.NoInternetConnection;
        
        if (PersistentClient.HasPendingMessages)
            return OrderPaymentError.HasPendingUpdates;

        return OrderPaymentError.None;
    }

    /// <summary>
    /// Maps each stored payment to a transaction with its id, type, date, amount and check or card
    /// number.
    /// </summary>
    private static List<OrderTransactionEntity> GetPaymentTransactions(Entities.WorkOrder order)
    {
        return order.Payments.Select(payment => 
            new OrderTransactionEntity(payment.Id, GetType(payment), payment.DateAdd, payment.Amount, payment.ChkCcNo)).ToList();
    }

    /// <summary>
    /// Classifies a payment, ignoring case and surrounding spaces. A card flag of Y wins over any
    /// PayType, so a payment saved with IsCC Y and PayType Credit is Card. Otherwise a PayType of
    /// cash, check, eft or scannedcheck picks the matching type, and any other or null value gives
    /// None.
    /// </summary>
    private static TransactionType GetType(Payment payment)
    {
        if (payment.IsCC?.ToUpper().Trim() == "Y")
            return TransactionType.Card;

        var type = payment.PayType?.ToUpper().Trim();
        var result = TransactionType.None;
        if (type == "Cash".ToUpper())
            result = TransactionType.Cash;
        else if (type == "Check".ToUpper())
            result = TransactionType.Check;
        else if (type == "EFT".ToUpper())
            result = TransactionType.Eft;
        else if (type == "ScannedCheck".ToUpper())
            result = TransactionType.ScanCheck;

        return result;
    }

    /// <summary>
    /// Computes the figures from the locally stored order. The total is the detail subtotal plus
    /// the passed-in tax plus freight, and paid-to-date is the sum of all recorded payment amounts.
    /// </summary>
    public async Task<OrderPaymentStateEntity> GetOrderPaymentStateAsync(Guid orderId, decimal tax)
    {
        var order = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(orderId);
        var transactions = GetPaymentTransactions(order);
        
        var subTotal = GetSubTotal(order);
        var freight = Convert.ToDecimal(order.Freight);
        var paidToDate = transactions.Sum(el => el.Amount);
        
        var paymentState = new OrderPaymentStateEntity
        {
            ServiceSubTotal = subTotal,
            Tax = tax,
            TotalAmount = subTotal + tax + freight,
            Transactions = transactions.ToArray(),
            PaidToDate = paidToDate
        };
        
        var balanceDue = paymentState.TotalAmount - paidToDate;
        // The balance is floored at zero when the order is overpaid. For example, a total of 100
        // with 120 paid gives a balance of 0, while PaidToDate stays 120.
        paymentState.BalanceDue = balanceDue > 0 ? balanceDue : 0;
        
        return paymentState;
    }

    public async Task RemoveTransactionAsync(Guid orderId, Guid transactionId)
    {
        var order = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(orderId);
        // For a missing order the null-conditional yields a null count, and null > 0 is false. The
        // method then returns without saving or calling the server.
        var anyElementRemoved = order?.Payments.RemoveAll(el => el.Id == transactionId) > 0;
        if (!anyElementRemoved)
            return;
        
        await DbProxy.SaveWithChildrenAsync(order).ConfigureAwait(false);
        await PaymentProxy.DeleteTransactionAsync(transactionId);
    }

    public async Task MakeCheckPaymentAsync(Guid orderId, decimal amount, string checkNumber, string memo)
    {
        var paymentRequest = new PaymentRequest
        {
            Id = Guid.NewGuid().ToString(),
            Amount = amount,
            ChkCcNo = checkNumber,
            DateAdd = DateTime.UtcNow,
            AddedBy = null,
            PayType = "Check",
            IsCC = "N",
            ReferenceMemo = memo
        };

        // The server applies the payment before anything is stored locally, so if the server call
        // throws, the local order is left unchanged.
        await PaymentProxy.ApplyPaymentAsync(orderId, paymentRequest);
        await AddTransactionAsync(orderId, paymentRequest);

        BusManager.Publish(new OrderSuccessfulPaymentMessage(this));
    }

    /// <summary>
    /// Records a scanned check. The amount and status come from the submit response, the check
    /// number from the image quality response, and the scanner's customer id and session token fill
    /// the two transaction ids. No payment message is published on this path.
    /// </summary>
    public async Task MakeScannedCheckPaymentAsync(
        Guid orderId,
        CheckProcessResponse checkProcessResponse,
        ICheckScannerContext scannerContext)
    {
        var checkSubmitResponse = checkProcessResponse.CheckSubmitResponse;
        var paymentRequest = new PaymentRequest
        {
            Id = Guid.NewGuid().ToString(),
            Amount = (decimal)checkSubmitResponse.Amount,
            ChkCcNo = checkProcessResponse.IQAResponse.CheckNumber,
            Reference = null,
            DateAdd = DateTime.UtcNow,
            AddedBy = null,
            PayType = "ScannedCheck",
            CardType = null,
            IsCC = "N",
            Name = null,
            Address = null,
            City = null,
            State = null,
            Zip = null,
            Country = null,
            ApprovalNumber = checkSubmitResponse.ItemNumber.ToString(),
            MaskedCardNumber = null,
            CardExpiration = null,
            TransactionStatus = checkSubmitResponse.StatusFlag,
            PaymentAccountToken = null,
            SaveCard = false,
            PreferredCard = false,
            Email = null,
            ReturnMessage = null,
            IQAResponse = checkProcessResponse.IQAResponse,
            CheckSubmitResponse = checkProcessResponse.CheckSubmitResponse,

            TransactionId = scannerContext.Credentials.CustomerId,
            ProcessorTransactionId = scannerContext.SessionToken
        };
        
        await PaymentProxy.ApplyPaymentAsync(orderId, paymentRequest);
        await AddTransactionAsync(orderId, paymentRequest);
    }
    
    public async Task MakeCashPaymentAsync(Guid orderId, decimal amount, string documentNumber, string memo)
    {
        var paymentRequest = new PaymentRequest
        {
            Id = Guid.NewGuid().ToString(),
            Amount = amount,
            ChkCcNo = documentNumber,
            DateAdd = DateTime.UtcNow,
            AddedBy = null,
            PayType = "Cash",
            IsCC = "N",
            ReferenceMemo = memo
        };

        await PaymentProxy.ApplyPaymentAsync(orderId, paymentRequest);
        await AddTransactionAsync(orderId, paymentRequest);

        BusManager.Publish(new OrderSuccessfulPaymentMessage(this));
    }
    
    /// <summary>
    /// Asks the server for the hosted card payment page address. Returns null when the response
    /// carries no data.
    /// </summary>
    public async Task<string?> GetCardPaymentUrlAsync(PaymentCreditCardUserInput urlRequest)
    {
        var result = await PaymentProxy.GetTransactionUrl(urlRequest);
        return result.Data?.PaymentURL;
    }

    /// <summary>
    /// JSON event shape that ParseResponse reads; only the callback address is used.
    /// </summary>
    public class PaymentJsEvent
    {
        public string CallbackUrl { get; set; }
    }
    
    /// <summary>
    /// Records a payment finished on the hosted card page, built from the parsed response and the
    /// user's input. The payment is applied and stored against the input's Id. orderId is used only
    /// to clear stored cards when the user chose to save the card.
    /// </summary>
    public async Task MakeCreditCardPaymentAsync(PaymentResponse paymentResponse, PaymentCreditCardUserInput paymentCreditCardUserInput, Guid orderId)
    {
        var paymentRequest = new PaymentRequest
        {
            CardType = paymentResponse.CardType,
            Id = Guid.NewGuid().ToString(),
            Amount = Convert.ToDecimal(paymentResponse.Amount, Constants.PaymentCulture),
            ChkCcNo = null,
            Name = paymentCreditCardUserInput.Name,
            Address = paymentCreditCardUserInput.Address,
            City = paymentCreditCardUserInput.City,
            State = paymentCreditCardUserInput.State,
            Zip = paymentCreditCardUserInput.PostalCode,
            Country = null,
            ApprovalNumber = paymentResponse.ApprovalNumber,
            MaskedCardNumber = paymentResponse.MaskedCardNumber,
            CardExpiration = paymentResponse.CardExpiration,
            TransactionStatus = paymentResponse.TransactionStatus,
            PaymentAccountToken = paymentResponse.PaymentAccountToken,
            SaveCard = paymentCreditCardUserInput.SaveCard,
            PreferredCard = paymentCreditCardUserInput.PreferredCard,
            Reference = paymentResponse.HostedTransactionId,
            DateAdd = DateTime.UtcNow,
            AddedBy = null,
            
            Email = null,
            
            ReturnMessage = paymentResponse.Message,
            TransactionId = paymentResponse.VelteNexTransactionId,
            ProcessorTransactionId = paymentResponse.ProcessorTransactionId,
            
            IsCC = "Y",
            PayType = "Credit",
            
            CCPaymentResponse = paymentResponse
        };

        await PaymentProxy.ApplyPaymentAsync(paymentCreditCardUserInput.Id, paymentRequest);
        await AddTransactionAsync(paymentCreditCardUserInput.Id, paymentRequest);

        if (paymentCreditCardUserInput.SaveCard)
            CreditCardsManager.ClearStoredCards(orderId);

        BusManager.Publish(new OrderSuccessfulPaymentMessage(this));
    }

    /// <summary>
    /// Charges a saved card on the server and stores the request the server returns as the local
    /// transaction. No payment message is published here.
    /// </summary>
    public async Task MakeStoredCreditCardPaymentAsync(Guid orderId, Guid storedCardId, decimal amount)
    {
        var serverResponse = await PaymentProxy.ApplyStoredCardPaymentAsync(orderId, storedCardId, amount);
        await AddTransactionAsync(orderId, serverResponse);
    }
    
    /// <summary>
    /// Copies the request's fields onto a new Payment whose Id is parsed from the request's string
    /// Id; the payment methods above create that Id from a new Guid. The order is reloaded just
    /// before the add, and the save runs inside a database transaction.
    /// </summary>
    private async Task AddTransactionAsync(Guid orderId, PaymentRequest paymentRequest)
    {
        var modelPayment = new Payment
        {
            AddedBy = paymentRequest.AddedBy,
            Amount = paymentRequest.Amount,
            DateAdd = paymentRequest.DateAdd,
            ChkCcNo = paymentRequest.ChkCcNo,
            IsCC = paymentRequest.IsCC,
            PayType = paymentRequest.PayType,
            Id = new Guid(paymentRequest.Id),
            Reference = paymentRequest.Reference
        };

        var order = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(orderId);
        order.Payments.Add(modelPayment);

        await DbProxy.RunInTransactionAsync(() => 
            DbProxy.SaveWithChildren(order));
    }
    
    /// <summary>
    /// Turns the callback address's query string into a PaymentResponse by way of a dictionary and
    /// JSON, so query keys are matched to property names. For example,
    /// ?Amount=10.00&amp;ApprovalNumber=A1 becomes {"Amount":"10.00","ApprovalNumber":"A1"} before
    /// it is deserialized.
    /// </summary>
    public PaymentResponse ParseResponse(string eventdata)
    {
        var scriptEvent = JsonConvert.DeserializeObject<PaymentJsEvent>(eventdata);
        
        // Start by using the Uri class to parse the URI.
        var uri = new Uri(scriptEvent.CallbackUrl);

        // Subsequently, reach for the handy ParseQueryString utility method which will provide us a dictionary-like object.
        NameValueCollection querystring = HttpUtility.ParseQueryString(uri.Query);

        // Convert our dictionary into a proper dictionary.
        var dictionary = querystring.AllKeys.ToDictionary(y => y, y => querystring[y]);
        
        // Serialize the dictionary into a JSON string.
        var json = JsonConvert.SerializeObject(dictionary);
                
        // Deserialize the JSON back into an object.
        var paymentResponse = JsonConvert.DeserializeObject<PaymentResponse>(json);
                
        return paymentResponse;
    }
    
    /// <summary>
    /// Returns the server's tax figure for the order, or null when there is no response.
    /// </summary>
    public async Task<decimal?> GetTaxAsync(Guid orderId)
    {
        var result = await PaymentProxy.GetTaxAsync(orderId);
        return result?.Data;
    }
    
    /// <summary>
    /// Sums the Extended amount of every order detail. An order with no details gives 0, and
    /// freight is not included here.
    /// </summary>
    public decimal GetSubTotal(Entities.WorkOrder order)
    {
        decimal subTotal = 0;
        foreach (var detail in order.Details)
            subTotal += detail.Extended;
        
        return subTotal;
    }
}
