/*
 * Connects a serial payment terminal and a stored-value card helper to the credit handler
 * interfaces. At construction it submits a one-time serial-number query, whose completion checks
 * two timeout settings. It also registers a session-begin command with the terminal runner; that
 * command's completion turns swipes into CardSwiped events and heartbeats into offline-state and
 * cart-limit updates. ProcessTransaction routes sales, balance inquiries and reloads: stored-value
 * work goes to the VeCashCard object, credit sales go to the terminal, and results are saved
 * through the credit handler service. Public flags such as isBAC, isNewCardAddedToAccount and
 * isAddingNewCard are copied to or from VeCashCard around the calls that use them.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Web;
using Service.CreditHandler.Commands;
using Service.CreditHandler.Commands.Swipe;
using Service.CreditHandler.Helpers;
using Service.CreditHandler.VeCash;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using Service.Device.Helpers;
using Service.Session;
using DataModel;

namespace Service.CreditHandler
{
    public class SwipeVeCash : ICreditHandlerClient, iCreditHandlerSwipe
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private ICastlesTerminal castlesTerminal;
        private ICreditHandlerService creditHandlerService;
        private IConfigurationService configurationService;
        private ISessionService sessionService;
        /// <summary>
        /// Shared stored-value helper that most account operations delegate to; its isBAC,
        /// isNewCardAddedToAccount, is400Error and ResultMessage values are read back after or
        /// outside its calls.
        /// </summary>
        private VeCashCard VeCashCard;

        private bool aciConnected;
        /// <summary>
        /// Mirror of VeCashCard.isBAC, refreshed only by IsBarcodePayment on a recognized card and
        /// by GetCardDataType; otherwise it keeps its last value.
        /// </summary>
        public bool isBAC = false;
        public string StoredValueName { get; private set; }
        public string TransactionMessage { get; private set; }

        /// <summary>
        /// Minimum in seconds, enforced on both the credit handler transaction timeout and the
        /// session timeout once the serial-number query completes.
        /// </summary>
        private const int PURCHASE_TRANSACTION_TIMEOUT = 120;
        /// <summary>
        /// isNewCardAddedToAccount is copied back from VeCashCard after
        /// StoredValueAddNewCardToAccount; isAddingNewCard is set by callers and pushed into
        /// VeCashCard just before StoredValueSearchAccount.
        /// </summary>
        public bool isNewCardAddedToAccount = false;
        public bool isAddingNewCard = false;

        public SwipeVeCash(ICastlesTerminal castlesTerminal, ICreditHandlerService creditHandlerService, IConfigurationService configurationService, ISessionService sessionService,VeCashCard veCashCard)
        {
            // Reads from the parameter rather than the field, since the fields are only assigned
            // below.
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME);

            this.castlesTerminal = castlesTerminal;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.sessionService = sessionService;
            this.VeCashCard = veCashCard;
            // Init runs last so that the commands it queues find castlesTerminal,
            // configurationService and creditHandlerService already set for their completion
            // handlers.
            Init();
        }

        private void Init()
        {
            GetSerialNumberCommand cmd1 = new GetSerialNumberCommand();
            cmd1.CommandComplete += GetSerialNumberCommand_CommandComplete;
            // Submitted once; its handler records the serial number and version on the terminal
            // object, then enforces the timeout minimums.
            castlesTerminal.SubmitCommand(cmd1);

            SessionBeginCommand command = new SessionBeginCommand();
            command.CommandComplete += SessionBeginCommand_CommandComplete;
            // The session-begin command is not submitted directly: it is wrapped in a
            // RunnerCommand with a zero Interval and LastRun set to now. It is then handed to the
            // terminal under the name SessionListener. Unlike the serial-number handler, its
            // completion handler is not detached anywhere in this class.
            RunnerCommand wait = new RunnerCommand { SerialCommand = command, Interval = TimeSpan.FromSeconds(0), LastRun = DateTime.Now };
            castlesTerminal.AddRunnerCommand("SessionListener", wait);
        }

        #region Event Handlers
        private void GetSerialNumberCommand_CommandComplete(object sender, bool success)
        {
            GetSerialNumberCommand command = (GetSerialNumberCommand)sender;
            if (success)
            {
                // Leading zeros are stripped before storing, e.g. "000123" becomes "123", and an
                // all-zero serial becomes an empty string. The log line below still prints the
                // untrimmed value.
                castlesTerminal.SerialNumber = command.SerialNumber.TrimStart(new Char[] { '0' });
                castlesTerminal.Version = command.SwVersion;

                logger.Info("SwipeVeCash - GetSerialNumber Success!  S/N#: " + command.SerialNumber + " Version: " + command.SwVersion);
            }
            else
            {
                logger.Error("SwipeVeCash - GetSerialNumber Failure!");
            }

            // Detached so this handler cannot fire again for the same command object. The timeout
            // checks below run whether or not the query succeeded.
            command.CommandComplete -= GetSerialNumberCommand_CommandComplete;

            // Missing settings default to 0, which is below the minimum, so an unset value is
            // reported and replaced with 120.
            int creditHandlerTransactionTimeout = configurationService.GetValue(SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, 0);
            int sessionTimeout = configurationService.GetValue(SettingNames.SESSIONTIMEOUT, 0);
            // Example: a stored value of 90 raises "Current Credit Handler Timeout: 90 is less
            // than SWIPE minimum: 120" and saves 120, while a value of 120 or more is left alone.
            if (creditHandlerTransactionTimeout < PURCHASE_TRANSACTION_TIMEOUT)
            {
                creditHandlerService.OnClientFailure(String.Format("Current Credit Handler Timeout: {0} is less than SWIPE minimum: {1}", creditHandlerTransactionTimeout, PURCHASE_TRANSACTION_TIMEOUT));
                configurationService.SaveToDB(SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, PURCHASE_TRANSACTION_TIMEOUT.ToString(), false, false);
            }

            // Checked independently of the transaction timeout, so both failure messages can be
            // raised in one pass.
            if (sessionTimeout < PURCHASE_TRANSACTION_TIMEOUT)
            {
                creditHandlerService.OnClientFailure(String.Format("Current Session Timeout: {0} is less than SWIPE minimum: {1}", sessionTimeout, PURCHASE_TRANSACTION_TIMEOUT));
                configurationService.SaveToDB(SettingNames.SESSIONTIMEOUT, PURCHASE_TRANSACTION_TIMEOUT.ToString(), false, false);
            }
        }

        private void GetStatusCommand_CommandComplete(object sender, bool success)
        {
            GetStatusCommand command = (GetStatusCommand)sender;
            if (success)
            {
                if (command.IsAciConnected != aciConnected)
                {
                    string message;
                    if (aciConnected)
                    {
                        message = "Castles UPT1000 - The terminal is not connected with the ACI";
                        logger.Warn(message);
                    }
                    else
                    {
                        message = "Castles UPT1000 - The terminal is now connected with the ACI";
                        logger.Info(message);
                    }

                    creditHandlerService.OnClientFailure(message);
                    aciConnected = !aciConnected;
                }

                decimal shoppingCartMaxAmount = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m);
                int shoppingCartMaxQuantity = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0);
                if (command.MaxAmount != shoppingCartMaxAmount)
                {
                    logger.Info("GetStatusCommand - Update to ShoppingCart.MaxAmount " + shoppingCartMaxAmount.ToString("c") + " -> " + command.MaxAmount.ToString("c"));
                    configurationService.SaveToDB(SettingNames.SHOPPINGCART_MAXAMOUNT, command.MaxAmount.ToString(), false, false);//No need to refresh cache, session start does
                }

                if (command.MaxVends != shoppingCartMaxQuantity)
                {
                    logger.Info("GetStatusCommand - Update to ShoppingCart.MaxQuantity " + shoppingCartMaxQuantity.ToString() + " -> " + command.MaxVends.ToString());
                    configurationService.SaveToDB(SettingNames.SHOPPINGCART_MAXQUANTITY, command.MaxVends.ToString(), false, false);
                }
            }
            else
            {
                creditHandlerService.OnClientFailure("GetStatusCommand - Timeout");
            }

            command.CommandComplete -= GetStatusCommand_CommandComplete;
        }

        /// <summary>
        /// Handles a card swipe or a heartbeat from the terminal.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="success"></param>
        private void SessionBeginCommand_CommandComplete(object sender, bool success)
        {
            // On failure nothing is reported to the service; only an error is logged.
            if (success)
            {
                SessionBeginCommand cmdSessionBegin = (SessionBeginCommand)sender;
                // Only CARDSWIPE and HEARTBEAT results are acted on; any other successful result
                // is ignored without logging.
                if (cmdSessionBegin.Result == SwipeTransactionResult.CARDSWIPE) //Card Swipe detected
                {
                    // A non-empty stored-value number marks a stored-value card and is passed as
                    // both Track2 and Track2Masked. Otherwise a credit card is reported with no
                    // Track2 and the fixed mask text "Credit".
                    if (!string.IsNullOrEmpty(cmdSessionBegin.StoredValueCardNumber))
                    {
                        // The event is raised before the log line; with no subscribers the
                        // null-conditional call does nothing.
                        CardSwiped?.Invoke(this, new CardData { CardType = CardType.STORED_VALUE, Track2 = cmdSessionBegin.StoredValueCardNumber, Track2Masked = cmdSessionBegin.StoredValueCardNumber });
                        logger.Info("SwipeVeCash - Stored Value Card swipe detected: " + cmdSessionBegin.StoredValueCardNumber);
                    }
                    else
                    {
                        CardSwiped?.Invoke(this, new CardData { CardType = CardType.CREDIT, Track2Masked = "Credit" });
                        logger.Info("SwipeVeCash - Credit Card swipe detected");
                    }
                }
                else if (cmdSessionBegin.Result == SwipeTransactionResult.HEARTBEAT)
                {
                    logger.Info(String.Format("SwipeVeCash - Heartbeat ACI Connected:{0} Max Vends:{1} Max Amount:{2}", cmdSessionBegin.IsAciConnected ? "Y" : "N", cmdSessionBegin.MaxVends, cmdSessionBegin.MaxAmount));

                    // Update value if the two are different: connected with the ACI is online
                    if (castlesTerminal.Offline == cmdSessionBegin.IsAciConnected)
                    {
                        logger.Info("SwipeVeCash - ACI Connected changed to " + (cmdSessionBegin.IsAciConnected ? "Online" : "Offline") + " was " + (castlesTerminal.Offline ? "Offline" : "Online"));
                        castlesTerminal.Offline = !cmdSessionBegin.IsAciConnected;
                    }

                    // Heartbeat limits overwrite the configured cart limits when they differ: a
                    // configured max amount of 5 and a heartbeat MaxAmount of 10 saves 10, while
                    // equal values cause no write. Missing settings read as 0, so any non-zero
                    // terminal value is saved.
                    decimal shoppingCartMaxAmount = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m);
                    int shoppingCartMaxQuantity = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0);
                    if (cmdSessionBegin.MaxAmount != shoppingCartMaxAmount)
                    {
                        logger.Info("GetStatusCommand - Update to ShoppingCart.MaxAmount " + shoppingCartMaxAmount.ToString("c") + " -> " + cmdSessionBegin.MaxAmount.ToString("c"));
                        configurationService.SaveToDB(SettingNames.SHOPPINGCART_MAXAMOUNT, cmdSessionBegin.MaxAmount.ToString(), false, false);//No need to refresh cache, session start does
                    }

                    if (cmdSessionBegin.MaxVends != shoppingCartMaxQuantity)
                    {
                        logger.Info("GetStatusCommand - Update to ShoppingCart.MaxQuantity " + shoppingCartMaxQuantity.ToString() + " -> " + cmdSessionBegin.MaxVends.ToString());
                        configurationService.SaveToDB(SettingNames.SHOPPINGCART_MAXQUANTITY, cmdSessionBegin.MaxVends.ToString(), false, false);
                    }
                }
            }
            else
            {
                logger.Error("SwipeVeCash - SessionBeginCommand exited without successful card read");
            }
        }
        #endregion Event Handlers

        #region Terminal Commands
        /// <summary>
        /// The command is submitted and its outcome is only logged by ResetCommand_CommandComplete,
        /// which does not detach itself.
        /// </summary>
        public void RebootTerminal()
        {
            RebootTerminalCommand command = new RebootTerminalCommand();
            command.CommandComplete += ResetCommand_CommandComplete;
            castlesTerminal.SubmitCommand(command);
        }

        private void ResetCommand_CommandComplete(object sender, bool success)
        {
            if (success)
                logger.Info("SwipeVeCash - RebootTerminal command complete");
            else
                logger.Error("SwipeVeCash - RebootTerminal command failure");
        }
        #endregion Terminal Commands

        #region ICreditHandler Methods

        public event EventHandler<CardData> CardSwiped;

        public void BatchTransactions(List<TransactionData> transactions)
        {
            //Not supported
        }

        /// <summary>
        /// Intercepted barcode from device
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool IsBarcodePayment(string barcode)
        {
            //Stored value is actually intercepted card swipe with the track2 data mapped to what appears to be an RFID number 
            bool isBarcodePayment = false;
            // Null or empty input returns false without logging; a non-empty value that VeCashCard
            // rejects returns false with a warning.
            if (!string.IsNullOrEmpty(barcode))
            {
                if (VeCashCard.IsVeCashCard(barcode))
                {
                    // isBAC is refreshed only on a recognized card, so a rejected barcode leaves
                    // the previous value in place.
                    isBAC = VeCashCard.isBAC;
                    logger.Info("IsBarcodePayment = True " + barcode + " is correct length and contains recognized prefix");
                    isBarcodePayment = true;
                }
                else
                {
                    logger.Warn("GetStoredValueCardNumber Barcode detected " + barcode + " is not the correct prefix and/or length");
                }
            }
            return isBarcodePayment;
        }

        /// <summary>
        /// Check for proximity card
        /// </summary>
        /// <returns></returns>
        public bool HasBarcodePayment()
        {
            return false;
        }


        public void GetCardDataType(CardData cardData)
        {
            VeCashCard.GetCardDataType(cardData);
            // Read after the call so the flag matches the card just classified. When this is
            // called once per swipe, the last swipe's value remains.
            isBAC = VeCashCard.isBAC;
        }



        /// <summary>
        /// We ignore the "swipe card" step.
        /// </summary>
        /// <param name="transaction"></param>
        public void ProcessTransaction(TransactionData transaction)
        {
            // The attempt is registered with the service before any branch, including the
            // unknown-type branch that fails the transaction.
            creditHandlerService.NewAttempt(transaction);

            switch (transaction.TransactionType)
            {
                case TransactionType.SALE:
                    // The stored-value check comes before the total check, so a stored-value sale
                    // goes to VeCashCard even at zero total. Credit goes to the terminal only when
                    // the grand total is positive.
                    if (transaction.IsStoredValue())
                    {
                        VeCashCard.StoredValueVECardPurchase(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        CreditSale(transaction);
                    }
                    else //Zero amount transaction for cart or nothing dispensed
                    {
                        // No terminal call is made here. The id is the current Unix time in
                        // seconds, so two zero-amount sales in the same second get the same id.
                        transaction.TransactionId = $"{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
                        transaction.TransactionResult = $"SUCCESS - Zero amount transaction {transaction.TransactionId}";
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                        // Sale rows are written only when no reload amount is attached; the
                        // transaction record itself is saved in both cases.
                        if(transaction.ReloadAmount == 0m)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }
                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;

                case TransactionType.BALANCE_INQUIRY:
                    VeCashCard.StoredValueVECardAccountDetails(transaction);
                    break;

                case TransactionType.RELOAD:
                    // Reload decides from ReloadTransaction and TransactionMethod whether a
                    // dependent credit sale still has to be created.
                    Reload(transaction);
                    break;
                default:
                    logger.Error("SwipeVeCash - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                    // Unknown types are marked failed and saved without a TransactionResult.
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;
            }
        }

        public void CreditSale(TransactionData transaction)
        {
            // Duration covers the submit plus GetResponse, in milliseconds; for example, 1.5 s
            // elapsed gives 1500.
            DateTime start = DateTime.Now;

            SaleTotal saleTotal = transaction.GetSaleTotal();
            // The total and item count come from GetSaleTotal, while the result text below uses
            // GetGrandTotal.
            SaleTransactionCommand cmdSale = new SaleTransactionCommand(saleTotal.Total, saleTotal.TotalItems);
            castlesTerminal.SubmitCommand(cmdSale);
            byte[] response = cmdSale.GetResponse();

            DateTime end = DateTime.Now;
            transaction.Duration = Convert.ToInt32((end - start).TotalMilliseconds);

            logger.Info(SerialCommandRunner.PrintByteArray(response));

            // Only a SUCCESS result sets an id and writes the sale rows. Every other result
            // becomes FAILURE with the result enum in the text, and both outcomes are saved by the
            // final SaveToDB.
            if (cmdSale.Result.TransactionResult == SwipeTransactionResult.SUCCESS) //success
            {
                // The id comes from the transaction's own timestamp, not from any terminal value;
                // brand, STAN and last four digits go only into the result text.
                transaction.TransactionId = transaction.GenerateTimestamp().ToString();
                transaction.TransactionResult = "SUCCESS " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmdSale.Result.CardBrand + " STAN:" + cmdSale.Result.Stan + " CARD(LAST4):" + cmdSale.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                creditHandlerService.SaveSalesToDB(transaction);
            }
            else
            {
                transaction.TransactionResult = "FAILURE " + cmdSale.Result.TransactionResult.ToString() + " " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmdSale.Result.CardBrand + " STAN:" + cmdSale.Result.Stan + " CARD(LAST4):" + cmdSale.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }

            creditHandlerService.SaveToDB(transaction);
        }
        /// <summary>
        /// Exposes the current VeCashCard.is400Error flag, and below it VeCashCard.ResultMessage,
        /// without calling into the terminal.
        /// </summary>
        public bool Check400()
        {
            return VeCashCard.is400Error;
        }
        public string CheckMessage()
        {
            return VeCashCard.ResultMessage;
        }

        private void Reload(TransactionData transaction)
        {
            // Exceptions from the steps below are caught, logged, and turned into a saved FAILURE
            // on the parent transaction.
            try
            {
                // A zero or negative ReloadAmount goes to the else branch and is saved as a
                // failure.
                if (transaction.ReloadAmount > 0m)
                {

                    // One time call when conditions are met.  Meant to defer to CreditSale, case 1.  Mainly for loads with a cash or credit card attached, loads without the card or with credit only return and goto the if below
                    if (transaction.ReloadTransaction == null && transaction.TransactionMethod != TransactionMethod.CASH)
                    {

                        // Each swipe is classified first, so isBAC ends up matching the last swipe
                        // in the list.
                        transaction.CardSwipes.ForEach(x => { GetCardDataType(x); });

                        // Generate a new credit sale transaction to put in the DB - done here so the vendtran reference is present
                        transaction.ReloadTransaction = new TransactionData
                        {
                            Status = CreditHandlerTransactionStatus.SUBMITTED,
                            TransactionMethod = TransactionMethod.CARD,
                            Sale = new DataModel.Sale
                            {
                                TransactionDate = DateTime.Now,
                                PaymentTypeId = PaymentTypes.CREDIT_CARD,
                                GrandTotal = transaction.ReloadAmount,
                                SaleItems = new List<DataModel.SaleItem> { {
                                new DataModel.SaleItem { Price = transaction.ReloadAmount, Quantity = 1, ProductName = "Heartland - Stored Value Reload", ProductCode = "StoredValueReload" } } }
                            },
                            TransactionType = TransactionType.SALE,
                            ReloadAmount = transaction.ReloadAmount,
                            Offline = false
                        };

                        // Save the transaction to the database, while doing so it assigns an ID to it that we will use when we match their response
                        transaction.ReloadTransaction.Id = creditHandlerService.SaveToDB(transaction.ReloadTransaction);
                        // Linking the id and sharing the Sale object ties the parent reload to the
                        // child credit sale. The child is submitted only after SaveToDB has given
                        // it an id.
                        transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                        transaction.Sale = transaction.ReloadTransaction.Sale;
                        creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);
                    }

                    // resume gates SendReload: cash loads proceed at once, and card loads proceed
                    // only when the child credit sale reports SUCCESS.
                    bool resume = false;

                    // accountToken is the stored-value barcode, so StoredValueInfo must be set, or
                    // the resulting exception is handled by the catch below. transactionDate is
                    // the parent's date converted to UTC, with milliseconds and a trailing Z.
                    ReloadCashCardDto dto = new ReloadCashCardDto
                    {
                        id = Guid.NewGuid(),
                        accountToken = transaction.StoredValueInfo.Barcode,
                        equipmentId = configurationService.GetValue(SettingNames.NAME),
                        saleType = "LOAD",
                        fundingUnit = "usd",
                        totalAmount = (double)transaction.ReloadAmount, // SendReload will update once complete
                        transactionDate = transaction.TransactionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")

                    };

                    // Cash reloads never create a child credit sale and go straight to SendReload.
                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        dto.load_type = "cash";
                        resume = true;


                    }
                    else // Do not count this transaction unless the pull was successful
                    {
                        dto.load_type = "card";
                        // Card outcomes: child SUCCESS resumes the load, child FAILURE fails and
                        // saves the parent, and otherwise a PROCESSING parent is moved to
                        // SUBMITTED and saved while the load waits. On the first pass the child
                        // was just created as SUBMITTED, so the last case applies unless
                        // SubmitTransaction has already changed its status.
                        if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                        {
                            resume = true;
                            logger.Info($"Heartland Reload: ID:{transaction.Id} Dependent Credit Card Transaction has been approved ID:{transaction.ReloadTransactionId} Amount:{transaction.ReloadTransaction.ReloadAmount:c}");
                        }
                        else if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.FAILURE)
                        {
                            // Only the status should be used to determine failure
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            // Appended to any existing TransactionResult rather than replacing it.
                            transaction.TransactionResult += $"Heartland Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction.Id}) failure";
                            creditHandlerService.SaveToDB(transaction);
                        }
                        else if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
                        {
                            // A parent in any other status, with the child still pending, is left
                            // unchanged and unsaved.
                            transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;

                            // Save the transaction to the database, while doing so it assigns an ID to it that we will use when we match their response
                            creditHandlerService.SaveToDB(transaction);
                        }
                    }

                    if (resume)
                    {
                        // Reached only for a cash load or an approved child credit sale.
                        VeCashCard.SendReload(transaction, dto);
                    }
                }
                else
                {
                    // Saved as FAILURE without a TransactionResult; only the log carries the
                    // reason.
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;

                    // Save the transaction to the database, while doing so it assigns an ID to it that we will use when we match their response
                    creditHandlerService.SaveToDB(transaction);
                }
            }

            catch (Exception ex)
            {
                logger.Error(ex, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Capability flags for the credit handler: this client reports none of these features, but
        /// does report account management below.
        /// </summary>
        public bool HasPromotionCodes() { return false; }
        public bool HasFingerprint() { return false; }
        public bool HasOfflineCC() { return false; }
        public bool HasNFC() { return false; }
        public bool DeviceDriven() { return false; }


        /// <summary>
        /// Cash card installed
        /// </summary>
        /// <returns></returns>
        public bool HasAccountManagement() { return true; }

        public bool HasAuth() { return false; }

        /// <summary>
        /// Force terminal into a state that returns the card
        /// </summary>
        public void ClearCardSwipe()
        {
            // A zero-amount, zero-item sale command is sent to push the terminal out of its card
            // state; its response is neither read nor checked.
            SaleTransactionCommand cmdStoredValueReset = new SaleTransactionCommand(0M, 0);
            castlesTerminal.SubmitCommand(cmdStoredValueReset);

            logger.Info("ClearCardSwipe Command Issued");
        }

        /// <summary>
        /// Let the termina know a loyalty card was scanned at the unit 
        /// </summary>
        public void SendLoyaltyBarcode(string barcode)
        {
            //Trigger Swipe Terminal to set enum 0x02 parameter
            StoredValueScannedCommand cmdStoredValueScanned = new StoredValueScannedCommand(barcode);
            // Submitted without a completion handler, so success or failure is not observed here.
            castlesTerminal.SubmitCommand(cmdStoredValueScanned);

            logger.Info("SendLoyaltyBarcode Command Issued " + barcode);
        }
        #endregion ICreditHandler Methods
        /// <summary>
        /// Not supported
        /// </summary>
        public void CreditReversal(TransactionData transaction)
        {
            // Fails the transaction in memory only; unlike the failure paths in
            // ProcessTransaction, it is not saved here.
            logger.Error("SwipeVeCash - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported");
            transaction.TransactionResult = "SWIPE - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported";
            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="transaction"></param>
        public void CreditAuth(TransactionData transaction)
        {
            // Only logs; the transaction's status and result are left unchanged.
            logger.Error("SwipeVeCash-Reverse Credit- TransactionId: " + transaction.TransactionId + " is unsupported");
        }
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            // Only logs; AmountRefund is not used.
            logger.Error("SwipeVeCash-Reverse StoredValue- TransactionId: " + transaction.TransactionId + " is unsupported");
        }
        public void StoredValuePinRecover(TransactionData transaction)
        { VeCashCard.StoredValuePinRecover(transaction); }
        public void StoredValueAddNewCardToAccount(TransactionData transaction)
        {
            VeCashCard.StoredValueAddNewCardToAccount(transaction);
            // Read back after the call so callers can see whether VeCashCard added the card.
            isNewCardAddedToAccount = VeCashCard.isNewCardAddedToAccount;
        }

        public void StoredValueVECardAccountInfoDetails(TransactionData transaction)
        {
            // This and the following account methods are direct pass-throughs to VeCashCard, and
            // none of them copies a flag back.
            VeCashCard.StoredValueVECardAccountInfoDetails(transaction);
        }

        public void StoredValueVECardUpdateInfo(TransactionData transaction)
        {
            VeCashCard.StoredValueVECardUpdateInfo(transaction);
        }

        public void StoredValueVECardCreateAccount(TransactionData transaction)
        {
            VeCashCard.StoredValueVECardCreateAccount(transaction);
        }


        public void ApprovedTermsOfService(TransactionData transaction)
        {
            VeCashCard.ApprovedTermsOfService(transaction);
        }

        public void StoredValueSearchAccount(TransactionData transaction)
        {
            // Pushed into VeCashCard before the search so it holds this class's current value when
            // the search runs.
            VeCashCard.isAddingNewCard = isAddingNewCard;
            VeCashCard.StoredValueSearchAccount(transaction);
        }
    }
}
