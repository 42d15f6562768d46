// Stand-in for the GoPay SDK and its payment gateway, which no registry serves: a plain in-process
// gateway that records payments for the life of the process. A payment stays unpaid until a test moves
// it with GPConnector.SetState, as the shopper would on the gateway's page.
using System.Collections.Concurrent;
using GoPay.Model.Payment;
using GoPay.Model.Payments;

namespace GoPay.Common
{
    public enum Currency
    {
        CZK
    }
}

namespace GoPay.Model.Payment
{
    public class BasePayment
    {
        /// <summary>Amount in minor units (hundredths).</summary>
        public long Amount { get; set; }

        public Common.Currency Currency { get; set; }

        public string OrderNumber { get; set; }

        public Payer Payer { get; set; }

        public Target Target { get; set; }

        public Callback Callback { get; set; }
    }

    public class Payer
    {
        public PayerContact Contact { get; set; }
    }

    public class PayerContact
    {
        public string Email { get; set; }
    }

    public class Target
    {
        public long GoId { get; set; }

        public TargetType Type { get; set; }

        public enum TargetType
        {
            ACCOUNT
        }
    }

    public class Callback
    {
        public string ReturnUrl { get; set; }

        public string NotificationUrl { get; set; }
    }
}

namespace GoPay.Model.Payments
{
    public class Payment : BasePayment
    {
        public long Id { get; set; }

        public string GwUrl { get; set; }

        public SessionState State { get; set; }

        public enum SessionState
        {
            CREATED,
            PAID,
            CANCELED
        }
    }
}

namespace GoPay
{
    public class GPClientException : Exception
    {
        public GPClientException(string message) : base(message)
        {
        }
    }

    public class GPConnector
    {
        private static readonly ConcurrentDictionary<long, Payment> Payments = new();
        private static long _lastId;

        private readonly string _apiUrl;
        private readonly string _clientId;
        private readonly string _clientSecret;
        private string _token;

        public GPConnector(string apiUrl, string clientId, string clientSecret)
        {
            _apiUrl = apiUrl;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>The fourth argument's meaning is not known from its callers; the stand-in ignores it.</summary>
        public GPConnector(string apiUrl, string clientId, string clientSecret, bool flag) : this(apiUrl, clientId, clientSecret)
        {
        }

        public string GetAppToken()
        {
            if (string.IsNullOrEmpty(_clientId) || string.IsNullOrEmpty(_clientSecret))
                throw new GPClientException("Client id and secret are required");

            // The stub makes a random token locally and checks only that the id and secret are
            // non-empty, whereas the GoPay SDK requests its token from the gateway's OAuth
            // endpoint.
            return _token = Guid.NewGuid().ToString("N");
        }

        public Task<Payment> CreatePaymentAsync(BasePayment basePayment)
        {
            if (_token == null)
                throw new GPClientException("No access token");
            if (basePayment.Amount <= 0)
                throw new GPClientException("Amount must be above 0");

            var id = Interlocked.Increment(ref _lastId);
            var payment = new Payment
            {
                Id = id,
                GwUrl = $"{_apiUrl}/gw/{id}",
                State = Payment.SessionState.CREATED,
                Amount = basePayment.Amount,
                Currency = basePayment.Currency,
                OrderNumber = basePayment.OrderNumber,
                Payer = basePayment.Payer,
                Target = basePayment.Target,
                Callback = basePayment.Callback
            };
            Payments[id] = payment;
            return Task.FromResult(payment);
        }

        /// <summary>
        /// No token is checked here, though a status query to the GoPay API is an authorised call.
        /// </summary>
        public Payment PaymentStatus(long id) =>
            Payments.TryGetValue(id, out var payment) ? payment : throw new GPClientException($"Payment {id} not found");

        /// <summary>What the shopper does on the gateway's page; only tests call it.</summary>
        public static void SetState(long id, Payment.SessionState state) => Payments[id].State = state;
    }
}
