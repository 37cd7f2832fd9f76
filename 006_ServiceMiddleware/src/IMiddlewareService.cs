using System;
using System.Collections.Generic;

namespace Service.Middleware
{
    /// <summary>
    /// The back-office sync: products, planograms, promotions, advertisements and weather down;
    /// sales, reloads, cash collections, messages, events and metadata up; heartbeats and
    /// provisioning.
    /// </summary>
    public interface IMiddlewareService
    {
        #region Events
        /// <summary>
        /// Raised after each product pass that reached the server.
        /// </summary>
        event EventHandler ProductUpdate;

        /// <summary>
        /// Raised after each advertisement pass that got a list from the server.
        /// </summary>
        event EventHandler AdvertisementUpdate;

        /// <summary>
        /// The machine should be rebooted: the back office's HardReboot, a heartbeat that stays
        /// unanswered, or too many server errors.
        /// </summary>
        event EventHandler Reboot;

        /// <summary>
        /// The services should be built again from the settings: the back office's SoftReboot, a
        /// provisioned API key, or a cleaned database.
        /// </summary>
        event EventHandler SoftReboot;

        /// <summary>
        /// Raised after each promotion pass that got a list from the server.
        /// </summary>
        event EventHandler PromotionUpdate;

        /// <summary>
        /// Raised at the end of Start.
        /// </summary>
        event EventHandler ServiceStarted;
        #endregion

        #region Status
        /// <summary>
        /// Set while the service is suspended after the server refused the API key.
        /// </summary>
        bool Unauthorized { get; set; }

        /// <summary>
        /// The activation code of the last provisioning reply.
        /// </summary>
        string ActivationCode { get; set; }

        /// <summary>
        /// The latest weather received.
        /// </summary>
        WeatherDTO Weather { get; set; }

        DateTime LastHeartbeat { get; set; }
        DateTime LastProductUpdate { get; }
        DateTime LastCollection { get; }
        DateTime LastCollectionPosted { get; }
        DateTime LastSalePosted { get; }
        DateTime LastLocationUpdate { get; }
        DateTime LastAdvertisementUpdate { get; }
        DateTime LastConfigurationUpdate { get; }
        DateTime LastPromotionUpdate { get; }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Starts the workers: provisioning alone while no API key is set, else the sync workers.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the workers.
        /// </summary>
        void Stop();
        #endregion

        #region On demand
        List<DataModel.Product> UpdateProducts();
        List<DataModel.PlanogramSlot> UpdatePlanograms();
        List<DataModel.ProductImage> UpdateProductImages();
        void UpdateAdvertisements();
        void UpdatePromotions();
        WeatherDTO UpdateWeather();
        bool UpdateMetadata();
        void GetDataFiles(List<string> dataFileGuids);
        void PostMessages();

        /// <summary>
        /// Stamps the bills in the validator as collected; the collections worker posts them.
        /// </summary>
        void PostCollection();

        /// <summary>
        /// Reboots the card reader (an Ingenico UC285), not the machine.
        /// </summary>
        void RebootTerminal();

        void CheckEventLog();
        DateTime GetLastChecked();
        void StartEventLogWatcher();
        void UpdateNetworkUsage();
        void DailyNetworkUsage();
        #endregion
    }
}
