using DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Service.CreditHandler
{
    using Device;

    public class TransactionData : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private CreditHandlerTransactionStatus _status;
        public int Id;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public object Clone()
        {
            // Shallow copy. CardSwipes, Sale, StoredValueInfo, ReloadTransaction and
            // PropertyChanged subscribers are shared with the original.
            return this.MemberwiseClone();
        }

        public CreditHandlerTransactionStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Raises PropertyChanged only on a real change. Status is the only property that
                // notifies.
                if (value != _status)
                {
                    _status = value;
                    if (SuppressEvents)
                    {
                        pendingStatusEvent = true;
                    }
                    else
                    {
                        OnPropertyChanged();
                    }
                }

            }
        }

        public bool Offline { get; set; }
        public bool InsufficientFunds { get; set; }
        public bool IsNotRegistered { get; set; }
        public bool IsToSRequired { get; set; }

        public TransactionData()
        {
            // CardSwipes starts non-null and TransactionDate starts at local creation time.
            CardSwipes = new List<CardData>();
            TransactionDate = DateTime.Now;
            Offline = false;
        }
        public string TransactionId { get; set; }
        public string AuthorizationCode { get; set; }
        public string TransactionId2 { get; set; }
        public DateTime TransactionDate { get; set; }
        public TransactionType TransactionType { get; set; }
        public TransactionMethod TransactionMethod { get; set; }
        public List<CardData> CardSwipes { get; set; }
        public string Barcode { get; set; }
        public string BadgeNum { get; set; }
        public string Token { get; set; }
        public string TokenIdentity { get; set; }
        public string Message { get; set; }
        public decimal ReloadAmount { get; set; }
        public int ReloadTransactionId { get; set; }
        public TransactionData ReloadTransaction { get; set; }
        public Sale Sale { get; set; }
        public string TransactionRequest { get; set; }
        public string TransactionResult { get; set; }
        public AccountInfo StoredValueInfo { get; set; }
        public String PromoCode { get; set; }
        public int NumberOfAttempts { get; set; } 
        public DateTime LastAttempt { get; set; }
        public CardRegistration CardRegistration { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// True when the card pays only part of the sale; AuthAmount is then the amount asked of
        /// the card.
        /// </summary>
        public bool IsSplitPayment { get; set; }
        public decimal AuthAmount { get; set; }
        /// <summary>
        /// The amount a stored-value sale was charged when the processor applied a loyalty
        /// discount; 0 without one.
        /// </summary>
        public decimal LoyaltyDiscount { get; set; }
        /// <summary>
        /// While true, a Status change raises no PropertyChanged; RaisePendingEvents raises it
        /// afterwards, so listeners see the status once it is saved.
        /// </summary>
        public bool SuppressEvents { get; set; }
        private bool pendingStatusEvent;
        /// <summary>
        /// Raises the Status change held back while SuppressEvents was true.
        /// </summary>
        public void RaisePendingEvents()
        {
            if (pendingStatusEvent)
            {
                pendingStatusEvent = false;
                OnPropertyChanged(nameof(Status));
            }
        }
    }
}
