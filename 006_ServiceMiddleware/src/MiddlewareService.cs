/*
 * Keeps a kiosk in step with a remote middleware server through a MiddlewareClient, and feeds
 * local Windows event log entries and network counters into the same sync. Start launches one
 * long-running loop per job, and each loop does its work and then waits on the shared cancellation
 * token for its configured interval. Pull jobs fetch products, planograms, product images,
 * advertisements, promotions and weather and reconcile them into the equipment repository, raising
 * events afterwards. Push jobs read pending sales, reloads, cash collections, messages and events,
 * and mark them complete only after the client reports success. Before most calls a job looks in
 * client.Errors for an entry under that call's name and skips the call while the entry is still
 * inside its pause window. When no API key is configured, only provisioning runs until a key is
 * obtained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Diagnostics;
using Service.TemperatureMonitor;
using Service.UcbMonitor;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using System.Reflection;
using Service.CreditHandler;
using Newtonsoft.Json;
using Service.Session;
using System.Diagnostics.Eventing.Reader;
using System.Text;

namespace Service.Middleware
{
	/// <summary>
	/// Construction reads settings and builds the client but starts nothing; Start launches the
	/// workers, and Stop cancels them through the shared token source. After a Stop, a later Start
	/// creates a fresh source, so the service can be restarted on the same instance.
	/// </summary>
	public class MiddlewareService : IMiddlewareService
	{
		private const string SERVICE_NAME = "Middleware Service";
		private static readonly NLog.Logger middlewareLogger = NLog.LogManager.GetLogger("middlewareLog");

		/// <summary>
		/// Shared by every worker loop, which reads it again on each pass, so one Cancel stops them
		/// all. It is null until Start runs, so calling Stop first throws NullReferenceException.
		/// </summary>
		public CancellationTokenSource cts;
		private Task heartbeatsWorker;
		private Task salesWorker;
		private Task reloadsWorker;
		private Task collectionsWorker;
		private Task alertsWorker;
		private Task updateProductsWorker;
		private Task updateAdvertisementWorker;
		private Task updateWeatherWorker;
		private Task updateMetadataWorker;
		private Task provisioningWorker;
		private Task updatePromotionsWorker;
		private Task updateNetworkUsageWorker;
		private Task updateDailyNetworkUsageWorker;
		private Task updateMiddlewareWorker;
		/// <summary>
		/// All workers are queued on the default scheduler; with LongRunning each one gets its own
		/// thread instead of holding a pool thread for its whole life.
		/// </summary>
		TaskScheduler scheduler = TaskScheduler.Default;

		/// <summary>
		/// Sent as the equipment identity on almost every client call; it is read from
		/// configuration only in the constructor.
		/// </summary>
		private string name;
		private string serialNumber;
		private string teamViewerId;
		private string macAddress;
		private string uri;
		/// <summary>
		/// Read only in the constructor, so a key saved later by RunProvision does not change this
		/// instance, and Start keeps choosing provisioning until a new instance reads the saved
		/// key.
		/// </summary>
		private string apiKey;
		private int equipmentTypeId;

		/// <summary>
		/// Set to true when the client reports an authorization failure, and cleared again by
		/// Start.
		/// </summary>
		public bool Unauthorized { get; set; }

		/// <summary>
		/// Holds the activation code from the most recent non-null provisioning response.
		/// </summary>
		public string ActivationCode { get; set; }

		/// <summary>
		/// Passed unchanged to each client call that takes an HTTP client; this class never assigns
		/// it.
		/// </summary>
		public HttpClient httpClient;
		private MiddlewareClient client;
		private ITemperatureMonitorService temperatureMonitorService;
		private IDeviceService deviceService;
		private ICreditHandlerService creditHandlerService;
		private IConfigurationService configurationService;
		private ISensorBoard sensorBoard;
		private DataModel.Repositories.IEquipmentRepository repository;
		private ISessionService sessionService;
		private IUcbMonitorService ucbMonitorService;

		/// <summary>
		/// DateTime.MinValue in these timestamps means the action has not happened since
		/// construction.
		/// </summary>
		public DateTime LastHeartbeat { get; set; }
		public DateTime LastProductUpdate { get; private set; }
		public DateTime LastCollection { get; private set; }
		public DateTime LastCollectionPosted { get; private set; }
		public DateTime LastSalePosted { get; private set; }
		public DateTime LastLocationUpdate { get; private set; }
		public DateTime LastAdvertisementUpdate { get; private set; }
		public DateTime LastConfigurationUpdate { get; private set; }

		public DateTime LastPromotionUpdate { get; private set; }
		/// <summary>
		/// Replaced only by a non-null weather result, so a failed fetch keeps the last known
		/// weather.
		/// </summary>
		public WeatherDTO Weather { get; set; }

		public event EventHandler ProductUpdate;
		public event EventHandler AdvertisementUpdate;
		public event EventHandler Reboot;
		public event EventHandler SoftReboot;
		public event EventHandler PromotionUpdate;
		public event EventHandler ServiceStarted;

		/// <summary>
		/// Becomes true once metadata has been sent on a kiosk without a real sensor board, which
		/// ends the metadata loop.
		/// </summary>
		bool metadataSent;
		/// <summary>
		/// Pause in minutes after a recorded server error. With a value of 5 and an error starting
		/// at 10:00, the guarded call is skipped until the clock passes 10:05.
		/// </summary>
		public int SendingThreadsPauseDuration;
		public int MiddlewareErrorCountToReboot;
		public int MiddlewareTimeoutReboot;

		/// <summary>
		/// Reads identity and settings and creates the client. It throws if any of the three
		/// numeric middleware settings is missing or not an integer, or if the repository is not an
		/// EquipmentRepositorySqlite.
		/// </summary>
		public MiddlewareService(IDeviceService deviceService, ITemperatureMonitorService tempMonitorService, 
			ICreditHandlerService creditHandlerService, IConfigurationService configurationService, 
			DataModel.Repositories.IEquipmentRepository repository, int equipmentTypeId, 
			ISessionService sessionService, IUcbMonitorService ucbMonitorService)
		{
			this.deviceService = deviceService;
			this.temperatureMonitorService = tempMonitorService;
			this.creditHandlerService = creditHandlerService;
			this.configurationService = configurationService;
			this.repository = repository;
			this.equipmentTypeId = equipmentTypeId;
			this.sessionService = sessionService;
			this.ucbMonitorService = ucbMonitorService;

			name = configurationService.GetValue(SettingNames.NAME);
			apiKey = configurationService.GetValue(SettingNames.MIDDLEWARE_APIKEY);
			uri = configurationService.GetValue(SettingNames.MIDDLEWARE_URI);

			// The MAC address is used both as the provisioning tag and as the metadata MAC and
			// tag.
			macAddress = Common.SerialNumber.GetMacAddress();
			// The serial number comes from a machine-level environment variable and falls back to
			// "Not Set".
			serialNumber = Environment.GetEnvironmentVariable("SerialNumber", EnvironmentVariableTarget.Machine) ?? "Not Set";
			long tvid = deviceService.GetTeamViewerId();
			teamViewerId = tvid.ToString();

			// The client gets the same repository, so it shares the kiosk's local store with this
			// service.
			client = new MiddlewareClient(uri, apiKey, repository);

			Unauthorized = false;
			LastHeartbeat = DateTime.MinValue;
			LastProductUpdate = DateTime.MinValue;
			LastLocationUpdate = DateTime.MinValue;
			LastCollectionPosted = DateTime.MinValue;
			// Unlike the other timestamps, LastCollection is restored from the repository, so it
			// survives restarts.
			LastCollection = repository.GetLastCollection();
			LastSalePosted = DateTime.MinValue;
			LastLocationUpdate = DateTime.MinValue;
			LastAdvertisementUpdate = DateTime.MinValue;
			LastConfigurationUpdate = DateTime.MinValue;
			LastPromotionUpdate = DateTime.MinValue;

			string sendingThreadsPauseDurationStr = configurationService.GetValue(SettingNames.MIDDLEWARE_THREADPAUSEDURATION);
			string middlewareErrorCountToRebootStr = configurationService.GetValue(SettingNames.MIDDLEWARE_ERRORCOUNTTOREBOOT);
			string middlewareTimeoutRebootStr = configurationService.GetValue(SettingNames.MIDDLEWARE_TIMEOUTREBOOT);

			// int.Parse throws on a null or non-numeric value, so these three settings are
			// required for construction.
			SendingThreadsPauseDuration = int.Parse(sendingThreadsPauseDurationStr);
			MiddlewareErrorCountToReboot = int.Parse(middlewareErrorCountToRebootStr);
			MiddlewareTimeoutReboot = int.Parse(middlewareTimeoutRebootStr);

			// Copied into the client so the service and the client use the same pause length and
			// reboot thresholds.
			client.SendingThreadsPauseDuration = SendingThreadsPauseDuration;
			client.MiddlewareErrorCountToReboot = MiddlewareErrorCountToReboot;
			client.MiddlewareTimeoutReboot = MiddlewareTimeoutReboot;

			// A TeamViewer ID of 0 is reported as "Not Installed"; any other value is grouped into
			// three-digit blocks for the log.
			var s = tvid == 0 ? "Not Installed" : tvid.ToString("# 000 000 000");

			// The setting string is handed to the SQLite repository directly; the cast throws
			// InvalidCastException for any other repository type.
			var maxAttempt = configurationService.GetValue(SettingNames.MIDDLEWARE_MAXATTEMPT);
			((DataModel.Repositories.EquipmentRepositorySqlite)repository).MaxAttempt = maxAttempt;

			// Logs only whether an API key is set, never the key itself.
			middlewareLogger.Info($"{SERVICE_NAME} - Equpment Name :{name} Uri :{uri} Userame:{name} API Key Set: {!string.IsNullOrEmpty(apiKey)} SerialNumber :{name} TVID: {s}");
		}

		/// <summary>
		/// Suspends all workers after an authorization failure and schedules a full restart 24
		/// hours later.
		/// </summary>
		private void Client_Unauthorized(object sender, EventArgs e)
		{
			middlewareLogger.Error("MiddlewareClient reports authorization failure, suspending Middleware Service");
			// Stop also detaches this handler, so further authorization failures during the
			// suspension do not queue more restarts.
			Stop();
			Unauthorized = true;

			// The sleeping thread is outside the cancellation token, so this restart still runs
			// after a manual Stop.
			Task.Factory.StartNew(() =>
			{
				Thread.Sleep(new TimeSpan(24, 0, 0));
				Start();
			});
		}

		/// <summary>
		/// Subscribes to client events, catches up on the System event log, and then starts either
		/// the provisioning worker or the full set of sync workers depending on whether an API key
		/// exists.
		/// </summary>
		public void Start()
		{
			middlewareLogger.Info("Middleware Service - Starting Service");
			// A new token source is needed because a cancelled source cannot be reused; loops
			// started now watch this one.
			cts = new CancellationTokenSource();
			Unauthorized = false;
			client.Unauthorized += Client_Unauthorized;
			client.RebootTerminal += Client_RebootTerminal;
			// The sensor board is resolved here because UpdateMetadata and RunUpdateMetadata use
			// it to decide whether temperatures exist.
			sensorBoard = deviceService.GetDevice<ISensorBoard>();
			// The catch-up read runs before the live watcher starts, so entries written while the
			// service was down are still reported.
			CheckEventLog();
			StartEventLogWatcher();
			//get provisioning if no apikey
			if (string.IsNullOrEmpty(apiKey))
			{
				// Provisioning polls every 900 seconds by default until the server returns an API
				// key.
				StartMiddlewareWorker("Provisioning", provisioningWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_PROVISIONING, 900), RunProvision);
			}
			else
			{
				// Each interval comes from configuration with the given default in seconds; a
				// configured value of 0 disables that worker.
				StartMiddlewareWorker("Heartbeat", heartbeatsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_SENDHEARTBEAT, 150), RunHeartbeat);
				StartMiddlewareWorker("Update Products", updateProductsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_UPDATEPRODUCTS, 3600), RunUpdateProducts);
				StartMiddlewareWorker("Update Weather", updateWeatherWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_UPDATELOCATION, 1800), RunUpdateWeather);
				StartMiddlewareWorker("Post Sales", salesWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_SENDSALES, 120), RunSales);
				StartMiddlewareWorker("Post Collections", collectionsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_SENDCOLLECTIONS, 120), RunPostCollections);
				StartMiddlewareWorker("Post Messages", alertsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_SENDMESSAGES, 120), RunPostMessages);
				StartMiddlewareWorker("Update Advertisements", updateAdvertisementWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_UPDATEADVERTISEMENTS, 3600), RunUpdateUpdateAdvertisements);
				StartMiddlewareWorker("Post Reloads", reloadsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_SENDRELOADS, 120), RunReloads);
				StartMiddlewareWorker("Update Promotions", updatePromotionsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_UPDATEPROMOTIONS, 1800), RunUpdatePromotions);
				// Metadata uses a fixed 600-second interval that configuration cannot change or
				// disable.
				StartMiddlewareWorker("Update Metadata", updateMetadataWorker, 600, RunUpdateMetadata);
				StartMiddlewareWorker("Update NetworkUsage", updateNetworkUsageWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_UPDATENETWORKUSAGE, 600), RunUpdateNetworkUsage);
				// The daily roll-up runs every 86400 seconds from Start, not at a fixed time of
				// day.
				StartMiddlewareWorker("Get Daily NetworkUsage", updateDailyNetworkUsageWorker, 86400, RunUpdateDailyNetworkUsage);
			}
			// Raised whether the provisioning worker or the sync workers were started.
			ServiceStarted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Passes the client's reboot request on as this service's Reboot event.
		/// </summary>
		private void Client_RebootTerminal(object sender, EventArgs e)
		{
			Reboot?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Loops see the cancellation at their next loop check, or at once if they are blocked in
		/// their interval wait.
		/// </summary>
		public void Stop()
		{
			client.Unauthorized -= Client_Unauthorized;
			middlewareLogger.Info("Middleware Service - Stopping Service");
			cts.Cancel();
		}

		/// <summary>
		/// Starts action on its own long-running task with the interval in seconds as a TimeSpan,
		/// or only logs a warning when the interval is 0.
		/// </summary>
		private void StartMiddlewareWorker(string name, Task task, int interval, Action<TimeSpan> action)
		{
			if (interval != 0)
			{
				middlewareLogger.Info($"{SERVICE_NAME} - Starting {name} Interval ({interval} Seconds) from Configuration file");
				// If the token is already cancelled before the task starts, the action never runs.
				task = Task.Factory.StartNew(() => action(new TimeSpan(0, 0, interval)), cts.Token, TaskCreationOptions.LongRunning, scheduler);
			}
			else
			{
				middlewareLogger.Warn("Middleware Service - Disabling " + name + " - Interval set to 0");
			}
		}

		/// <summary>
		/// Sends the kiosk heartbeat, runs any command in the reply, sends a second heartbeat for
		/// an online UPT1000 terminal, and reboots when an overdue heartbeat timeout cannot be
		/// cleared.
		/// </summary>
		public void RunHeartbeat(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				//Skip the heartbeat while a GET_HEARTBEAT error is still within its pause duration
				ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_HEARTBEAT").FirstOrDefault();
				// The normal heartbeat is skipped while a GET_HEARTBEAT error is less than
				// SendingThreadsPauseDuration minutes old; the timeout check further down still
				// runs.
				if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
				{
					string response;
					// The out parameter holds any reply body; an empty body means there is no
					// command to run.
					if (!client.Heartbeat(httpClient, name, out response))
					{
						middlewareLogger.Error("Middleware Service - PostHeartbeat - Error encountered Sending Heartbeat to Kiosk Middleware");
					}
					else
					{
						if (!string.IsNullOrEmpty(response))
						{
							middlewareLogger.Info($"Heartbeat contained payload: {response}");
							try
							{
								// The payload must be a flat JSON object of string values;
								// anything else throws, and the catch logs it without stopping the
								// loop.
								var payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);
								middlewareLogger.Debug(payload);
								if (payload.ContainsKey("Command"))
								{
									switch (payload["Command"])
									{
										// HardReboot and SoftReboot only raise events, so the
										// actual reboot is done by whoever subscribes.
										case "HardReboot":
											Reboot?.Invoke(this, EventArgs.Empty);
											break;

										case "SoftReboot":
											SoftReboot?.Invoke(this, EventArgs.Empty);
											break;

										// DataSync refreshes products, advertisements, metadata
										// and weather at once; planograms and product images are
										// not part of it.
										case "DataSync":
											UpdateProducts();
											UpdateAdvertisements();
											UpdateMetadata();
											// The ?? keeps the previous weather when the refresh
											// returns null.
											Weather = UpdateWeather() ?? Weather;
											break;

										// ResetTerminal reboots the card terminal, not the kiosk.
										case "ResetTerminal":
											RebootTerminal();
											break;

										case "CleanDatabase":
											CleanDatabase();
											break;

										default:
											middlewareLogger.Error($"Unknown command {payload["Command"]} received");
											break;
									}
								}
							}
							catch(Exception e)
							{
								middlewareLogger.Error(e, "An unhandled exception occurred while attempting to process Heartbeat Command");
							}

						}

						middlewareLogger.Info("Middleware Service - PostHeartbeat - Successfully sent Heartbeat to Middleware");
						// LastHeartbeat moves only after a successful kiosk heartbeat; the
						// terminal heartbeat below does not affect it.
						LastHeartbeat = DateTime.Now;
					}

					// Only a UPT1000 that is not offline gets its own heartbeat, identified by its
					// serial number and IP address.
					var device = deviceService.GetDevice<ICastlesTerminal>();
					if (device is UPT1000)
					{
						var upt = (UPT1000)device;
						if (!upt.Offline)
						{
							if (!client.Heartbeat(httpClient, upt.SerialNumber, upt.IpAddress))
							{
								middlewareLogger.Error("Middleware Service - PostHeartbeat - Error encountered Sending Heartbeat to Kiosk Middleware");
							}
							else
							{
								middlewareLogger.Info("Middleware Service - PostHeartbeat - Successfully sent Heartbeat to Middleware");
							}
						}
					}
				}

				//When a HEARTBEAT_TIMEOUT error is due, retry the heartbeat; reboot on failure, clear the error on success
				ServerError heartbeat_timeout = client.Errors.Where(x => x.ServerErrorName == "HEARTBEAT_TIMEOUT").FirstOrDefault();
				// A HEARTBEAT_TIMEOUT entry acts as a deadline: once its start time has passed,
				// one more heartbeat decides between a reboot and clearing the entry.
				if (heartbeat_timeout != null && heartbeat_timeout.ServerErrorStartTime <= DateTime.Now)
				{
					string response;
					if (!client.Heartbeat(httpClient, name, out response))
					{
						middlewareLogger.Error("Middleware Service - PostHeartbeat - Error Sending Heartbeat to Kiosk Middleware, Timeout limit reached, rebooting");
						// Only the event is raised here, so the entry stays in client.Errors and a
						// later pass raises it again if no reboot happens.
						Reboot?.Invoke(this, EventArgs.Empty);
					}
					else
					{
						middlewareLogger.Info("Middleware Service - PostHeartbeat - Successfully sent Heartbeat to Middleware");
						// Removing the entry stops further reboot checks until the client records
						// a new timeout.
						client.Errors.Remove(heartbeat_timeout);
					}
				}
				// The wait returns early when the token is cancelled, so Stop does not have to
				// wait out the interval.
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Clears the local content only when the kiosk session is idle, and records the outcome as
		/// a message either way.
		/// </summary>
		private void CleanDatabase()
		{
			if (sessionService.CurrentActivity == SessionService.IdleActivity)
			{
				repository.ClearContent();
				// The success message is added after ClearContent, so it is not wiped and is
				// posted with the next message batch.
				SoftReboot?.Invoke(this, EventArgs.Empty);
				repository.AddMessage(DataModel.MessageTypes.Information, null, "CleanDatabaseFMSSuccess", "", null, "");
			}
			else
			{
				repository.AddMessage(DataModel.MessageTypes.Information, null, "CleanDatabaseFMSFailed", "Kiosk was in use", null, "");
			}
		}

		/// <summary>
		/// Only an IngenicoUC285 reader is rebooted; any other reader type, or none, is left alone.
		/// </summary>
		public void RebootTerminal()
		{
			var device = deviceService.GetDevice<IMagneticStripeReader>();
			if (device is IngenicoUC285)
			{
				((IngenicoUC285)device).RebootTerminal();
			}
		}

		/// <summary>
		/// Sends metadata every interval until cancelled; on a kiosk without a real sensor board it
		/// stops after the first success, because there are no temperatures to report.
		/// </summary>
		public void RunUpdateMetadata(TimeSpan interval)
		{
			while(!cts.IsCancellationRequested && !metadataSent)
			{
				if (!UpdateMetadata())
				{
					middlewareLogger.Error("Middleware Service - PostMetadata - Error encountered Sending metadata to Middleware");
				}
				else
				{
					middlewareLogger.Info("Middleware Service - PostMetadata - Successfully sent metadata to Middleware");
					// With a real sensor board metadataSent stays false, so temperatures keep
					// being sent every interval.
					if(sensorBoard == null || sensorBoard is MockSensorBoard)
					{
						metadataSent = true;
						middlewareLogger.Info("Middleware Service - PostMetadata - No thermal probe present, exiting worker task");
					}
				}
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Builds a metadata record from the kiosk identity, the entry assembly file version and,
		/// when a real sensor board exists, the current temperatures as JSON. It returns the
		/// client's result, or false if any step throws.
		/// </summary>
		public bool UpdateMetadata()
		{
			bool response = false;

			try
			{
				var metadataDTO = new MetadataDTO();
				// The ID is the local time down to milliseconds as a 17-digit string, so each call
				// produces a new ID.
				metadataDTO.ID = DateTime.Now.ToString("yyyyMMddHHmmssfff");
				metadataDTO.TeamViewerId = teamViewerId;
				metadataDTO.MacAddress = metadataDTO.Tag = macAddress;

				var version = Assembly.GetEntryAssembly()
					.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
				// An entry assembly without a file version attribute sends an empty version
				// instead of null.
				metadataDTO.Version = version ?? "";

				if (sensorBoard != null && !(sensorBoard is MockSensorBoard))
				{
					// Temperatures are serialized to a JSON string and placed in one field of the
					// record.
					metadataDTO.Temperatures = JsonConvert.SerializeObject(temperatureMonitorService.GetTemperatures());
				}
				middlewareLogger.Debug(metadataDTO);
				response = client.MetadataUpdate(httpClient, name, metadataDTO);
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "An unhandled exception has occurred");
			}

			return response;
		}

		/// <summary>
		/// Asks the server every interval for provisioning under this kiosk's equipment type,
		/// TeamViewer ID and MAC tag. Once a key arrives it saves the key and name and raises
		/// SoftReboot.
		/// </summary>
		public void RunProvision(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				var provisionRequestDTO = new ProvisionRequestDTO();
				provisionRequestDTO.equipmentTypeId = equipmentTypeId;
				provisionRequestDTO.teamViewerId = teamViewerId;
				provisionRequestDTO.tag = macAddress;

				ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_PROVISION").FirstOrDefault();
				if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
				{
					var response = client.PostProvision(httpClient, provisionRequestDTO);
					if (response != null)
					{
						// The activation code is exposed even when no key is issued yet, so it can
						// be shown while the kiosk waits to be activated.
						ActivationCode = response.activationCode;

						if (!string.IsNullOrEmpty(response.apiKey))
						{
							// The name is saved together with the key, because later calls
							// identify the kiosk by that name.
							configurationService.SaveToDB(SettingNames.MIDDLEWARE_APIKEY, response.apiKey, true, false);
							configurationService.SaveToDB(SettingNames.NAME, response.name, true, false);
							// The loop keeps running after this until cancelled, so if no soft
							// reboot happens it asks again at the next interval.
							SoftReboot?.Invoke(this, EventArgs.Empty);
						}
					}
					else
					{
						middlewareLogger.Error("Middleware Service - PostProvision - Error encountered getting provisioning from Middleware");
					}
				}
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Products are refreshed before planograms, because UpdatePlanograms only places products
		/// that already exist locally.
		/// </summary>
		public void RunUpdateProducts(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				UpdateProducts();
				UpdatePlanograms();
				UpdateProductImages();
				// LastProductUpdate records the attempt, even when a call was skipped by its pause
				// or failed.
				LastProductUpdate = DateTime.Now;
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Makes the local product table mirror the server list, removing products the server no
		/// longer sends and upserting the rest. It returns the upserted products, or an empty list
		/// when paused, failed or given no data.
		/// </summary>
		public List<DataModel.Product> UpdateProducts()
		{
			List<DataModel.Product> products = null;
			List<DataModel.Product> updated_products = new List<DataModel.Product>();
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_PRODUCTS").FirstOrDefault();
			if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
			{
				try
				{
					//grab products form middleware
					List<ProductDTO> msProducts = client.GetProducts(httpClient, name);
					// A null response leaves local products untouched.
					if (msProducts != null)
					{
						middlewareLogger.Info($"{SERVICE_NAME} - GetProducts - There are {msProducts.Count} Products returned from Middleware");

						//grab products from db
						products = repository.GetProducts();

						// An empty but non-null list removes every local product.
						if (msProducts.Any())
						{
							//remove products that don't exists anymore
							var itemsToRemove = products.Where(x => !msProducts.Select(y => y.Code).ToList().Contains(x.Code)).ToList();
							repository.RemoveProducts(itemsToRemove);

							foreach (var msProduct in msProducts)
							{
								var product = new DataModel.Product
								{
									Code = msProduct.Code,
									Cost = msProduct.Cost,
									Name = msProduct.Name,
									Area = msProduct.Area,
									Deposit = msProduct.Deposit,
									Discount = msProduct.Discount,
									Fee = msProduct.Fee,
									Price = msProduct.Price,
									TaxRate1 = msProduct.TaxRate1,
									TaxRate2 = msProduct.TaxRate2,
									TaxRate3 = msProduct.TaxRate3,
									TaxRate4 = msProduct.TaxRate4,
									TaxID1 = msProduct.TaxID1,
									TaxID2 = msProduct.TaxID2,
									TaxID3 = msProduct.TaxID3,
									TaxID4 = msProduct.TaxID4,
									TaxName1 = msProduct.TaxName1,
									TaxName2 = msProduct.TaxName2,
									TaxName3 = msProduct.TaxName3,
									TaxName4 = msProduct.TaxName4,
									HotButton = msProduct.HotButton,
									CategoryCode = msProduct.CategoryCode,
									Category = msProduct.Category
								};

								// Barcodes are stored as one comma-joined string, for example
								// ["111","222"] becomes "111,222"; no barcodes give an empty
								// string.
								var barcodes = string.Empty;
								if (msProduct.Barcodes != null && msProduct.Barcodes.Any())
								{
									barcodes = string.Join(",", msProduct.Barcodes);
								}

								if (product.Barcodes != barcodes)
								{
									product.Barcodes = barcodes;
								}

								updated_products.Add(product);

								// Upserts one product at a time, so an exception part way leaves
								// earlier products saved and later ones unsaved.
								repository.UpsertProduct(product);
							}
						}
						else
						{
							repository.RemoveProducts(products);
						}
					}
					// ProductUpdate is raised even when the server returned null, as long as
					// nothing threw.
					ProductUpdate?.Invoke(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - RunUpdateProducts: An unhandled error has occurred");
				}
			}

			// This runs even when the update was skipped, so the lockout check starts whenever a
			// real sensor board is present.
			sensorBoard = deviceService.GetDevice<ISensorBoard>();
			if (sensorBoard != null && !(sensorBoard is MockSensorBoard))
			{
				temperatureMonitorService.StartCheckLockout();
			}

			return updated_products;
		}

		/// <summary>
		/// Reconciles server planogram slots against the local active slots without editing an
		/// active slot's product or par. Changes are staged as inactive slots, and the staged or
		/// touched slots are returned.
		/// </summary>
		public List<DataModel.PlanogramSlot> UpdatePlanograms()
		{
			List<DataModel.PlanogramSlot> planogramSlots = new List<DataModel.PlanogramSlot>();
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_PLANOGRAMS").FirstOrDefault();
			// This call uses a fixed 12-minute pause instead of SendingThreadsPauseDuration.
			if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(12) < DateTime.Now)
			{
				try
				{
					//grab planograms from middleware
					List<PlanogramSlotDTO> planogramSlotDTOs = client.GetPlanograms(httpClient, name);
					//grab active planogram slots from local db
					List<DataModel.PlanogramSlot> repositoryPlanogramSlots = repository.GetPlanogramSlots(true);

					// A null or empty server list changes nothing, so local slots are kept rather
					// than cleared.
					if (planogramSlotDTOs != null && planogramSlotDTOs.Any())
					{
						middlewareLogger.Info($"{SERVICE_NAME} - GetPlanogram - There are {planogramSlotDTOs.Count} planogram slots returned from Middleware");
						foreach (var importPlanogramSlot in planogramSlotDTOs)
						{
							// The boolean picks between the active slot and the inactive staged
							// slot for the same slot number.
							var localPlanogramSlot = repository.GetPlanogramSlot(importPlanogramSlot.SlotNum, true);
							var tempPlanogramSlot = repository.GetPlanogramSlot(importPlanogramSlot.SlotNum, false);
							var localProduct = repository.GetProduct(importPlanogramSlot.ProductCode);

							// A slot whose product code is unknown locally is skipped and stays in
							// the leftover list, so the pass below stages it as emptied.
							if (localProduct != null)
							{
								if (localPlanogramSlot == null)
								{
									// A new slot is staged only when no staged slot exists yet; an
									// existing staged slot is not updated.
									if (tempPlanogramSlot == null)
									{
										var temporaryPlanogramSlot = new DataModel.PlanogramSlot
										{
											Active = false,
											SlotNum = importPlanogramSlot.SlotNum,
											Par = importPlanogramSlot.Par,
											FillDate = DateTime.Now,
											ProductCode = localProduct.Code
										};
										repository.UpsertPlanogramSlot(temporaryPlanogramSlot);
										planogramSlots.Add(temporaryPlanogramSlot);
									}
								}
								else
								{
									// A different product or par leads to a staged change; when
									// both match, only LastUpdated is refreshed on the active
									// slot.
									if ((localPlanogramSlot.ProductCode != localProduct.Code) || localPlanogramSlot.Par != importPlanogramSlot.Par)
									{
										if (localPlanogramSlot.Active && tempPlanogramSlot == null)
										{
											var temporaryPlanogramSlot = new DataModel.PlanogramSlot
											{
												Active = false,
												SlotNum = importPlanogramSlot.SlotNum,
												Par = importPlanogramSlot.Par,
												FillDate = DateTime.Now,
												ProductCode = localProduct.Code
											};
											repository.UpsertPlanogramSlot(temporaryPlanogramSlot);
											planogramSlots.Add(temporaryPlanogramSlot);
										}
									}
									else
									{
										localPlanogramSlot.LastUpdated = DateTime.UtcNow;
										repository.UpsertPlanogramSlot(localPlanogramSlot);
										planogramSlots.Add(localPlanogramSlot);
									}
								}

								// Removing a matched slot from the leftover list keeps the pass
								// below from staging it as emptied.
								var repositoryPlanogramSlot = repositoryPlanogramSlots.Where(x => x.SlotNum == importPlanogramSlot.SlotNum).FirstOrDefault();
								if (repositoryPlanogramSlot != null)
								{
									repositoryPlanogramSlots.Remove(repositoryPlanogramSlot);
									// Returned entries with the same Id as that active slot are
									// also dropped from the result.
									planogramSlots.RemoveAll(x => x.Id == repositoryPlanogramSlot.Id);
								}
							}
						}

						// Active slots the server did not send, or that were skipped for an
						// unknown product, get a staged empty slot with the same par.
						foreach (var repositoryPlanogramSlot in repositoryPlanogramSlots)
						{
							var tempPlanogramSlot = repository.GetPlanogramSlot(repositoryPlanogramSlot.SlotNum, false);
							if (tempPlanogramSlot == null)
							{
								var temporaryPlanogramSlot = new DataModel.PlanogramSlot
								{
									Active = false,
									SlotNum = repositoryPlanogramSlot.SlotNum,
									Par = repositoryPlanogramSlot.Par,
									FillDate = DateTime.Now,
									ProductCode = string.Empty
								};
								repository.UpsertPlanogramSlot(temporaryPlanogramSlot);
								planogramSlots.Add(temporaryPlanogramSlot);
							}
						}
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - RunUpdatePlanograms: An unhandled error has occurred");
				}
			}

			return planogramSlots;
		}

		/// <summary>
		/// Keeps one image record per product and image type, and downloads the image data only
		/// when the server copy is newer or none is held locally. It returns null when paused, when
		/// the server sends null, or on error.
		/// </summary>
		public List<DataModel.ProductImage> UpdateProductImages()
		{
			List<DataModel.ProductImage> productImages = null;
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_PRODUCT_IMAGES").FirstOrDefault();
			if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
			{
				try
				{
					var productImagesDTOs = client.GetProductImages(httpClient, name);
					if (productImagesDTOs != null)
					{
						middlewareLogger.Info($"{SERVICE_NAME} - GetProductImages - There are {productImagesDTOs.Count} ProductImages returned from Middleware");

						//create ProductImages for each Product for each type defined in the ImageType enum in DataModel
						productImages = new List<DataModel.ProductImage>();
						foreach (var productImagesDTO in productImagesDTOs)
						{
							DataModel.ImageTypes imageType;
							// Image types that are not names in DataModel.ImageTypes are logged
							// and skipped.
							if (Enum.TryParse(productImagesDTO.ImageType, out imageType))
							{
								var productImage = repository.GetProductImage(productImagesDTO.ProductCode, imageType.ToString());

								// A new record starts with the server's LastUpdated, so only the
								// missing DataFile triggers its first download.
								if (productImage == null)
								{
									productImage = new DataModel.ProductImage
									{
										ProductCode = productImagesDTO.ProductCode,
										ImageType = productImagesDTO.ImageType,
										MimeType = productImagesDTO.MimeType,
										LastUpdated = productImagesDTO.LastUpdated
									};
								}

								productImages.Add(productImage);

								// An image is fetched when the server copy is newer or when no
								// data is held locally; each fetch stores the data under a new
								// file ID and takes the server copy's time.
								if (productImagesDTO.LastUpdated > productImage.LastUpdated || productImage.DataFile == null)
								{
									//get datafile for updated product image
									var productDataFile = client.GetProductImage(httpClient, name, productImagesDTO.ProductCode, productImagesDTO.ImageType);
									// When the download is null, LastUpdated is left as it was, so
									// a newer server copy is tried again on the next pass.
									if (productDataFile != null)
									{
										productImage.DataFileId = Guid.NewGuid().ToString();
										productImage.LastUpdated = productImagesDTO.LastUpdated;
										repository.UpsertDataFile(new DataModel.DataFile { Data = productDataFile.Data, Id = productImage.DataFileId });
									}
									else
									{
										middlewareLogger.Warn("Middleware Service Missing ProductDataFile on middleware server for Product Code " + productImage.ProductCode);
									}
								}
							}
							else
							{
								middlewareLogger.Warn("Middleware Service Invalid image type " + productImagesDTO.ImageType);
							}
						}
						// All records are saved in one call after the loop, including those whose
						// download failed.
						repository.UpsertProductImages(productImages);
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - UpdateProductImages: An unhandled error has occurred");
				}
			}

			return productImages;
		}

		/// <summary>
		/// Marks the pending collections as collected in the repository; errors are logged and not
		/// rethrown.
		/// </summary>
		public void PostCollection()
		{
			try
			{
				repository.MarkPendingCollectionsCollected();
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "Middleware Service DoCollection - An unhandled error has occurred");
			}
		}

		/// <summary>
		/// Posts pending sales one per request, marking each complete only after its own post
		/// succeeds, so a failure leaves just that sale pending for the next pass.
		/// </summary>
		public void RunSales(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				try
				{
					//
					// Get any pending sales
					//
					var pendingSales = repository.GetAllPendingSales();
					if (pendingSales.Any())
					{
						// LastSalePosted is set when pending sales exist, before any of them is
						// posted, so it does not show a success.
						LastSalePosted = DateTime.Now;
						for (int i = 0; i < pendingSales.Count; i++)
						{
							var sale = pendingSales[i];
							SaleDTO saleDTO = new SaleDTO()
							{
								TransactionDateOffset = new DateTimeOffset(sale.TransactionDate),
								TransactionId = sale.TransactionId,
								TieredPricing = sale.TieredPricing,
								PaymentTypeId = (int)sale.PaymentTypeId,
								GrandTotal = sale.GrandTotal,
								BadgeNum = sale.BadgeNum,
								SaleItems = sale.SaleItems.Select(y => new SaleItemDTO
								{
									PromotionId = y.PromotionId,
									Deposit = y.Deposit,
									Discount = y.Discount,
									Fee = y.Fee,
									Price = y.Price,
									ProductCode = y.ProductCode,
									ProductName = y.ProductName,
									Quantity = y.Quantity,
									Tax1 = y.Tax1,
									TaxRate1 = y.TaxRate1,
									TaxID1 = y.TaxId1,
									Tax2 = y.Tax2,
									TaxRate2 = y.TaxRate2,
									TaxID2 = y.TaxId2,
									Tax3 = y.Tax3,
									TaxRate3 = y.TaxRate3,
									TaxID3 = y.TaxId3,
									Tax4 = y.Tax4,
									TaxRate4 = y.TaxRate4,
									TaxID4 = y.TaxId4,
									ScannedBarcode = y.ScannedBarcode
								}).ToList()
							};


							ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_SALES").FirstOrDefault();
							// The pause is checked for each sale, so an error recorded part way
							// through skips the remaining sales in this pass.
							if ((serverError != null && serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now) 
								|| serverError == null)
							{


								List<SaleDTO> saleDTOs = new List<SaleDTO>() { saleDTO };

								if (client.PostSales(httpClient, name, saleDTOs))
								{
									//
									// Mark sales as complete locally
									//
									List<DataModel.Sale> list = new List<DataModel.Sale>() { sale };
									repository.MarkPendingSalesComplete(list);
									middlewareLogger.Info("MiddlewareService - Successfully Sent 1 Sale records up to Middleware");
								}
								else
								{
									middlewareLogger.Warn("MiddlewareService - Error encountered Sending 1 Sale records to Middleware");
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - RunSales: An unhandled exception has occured");
				}

				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Posts pending reloads in batches of up to 10 and marks each batch complete only when its
		/// post succeeds.
		/// </summary>
		public void RunReloads(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				try
				{
					//
					// Get any pending Reloads
					//
					var pendingReloadsFull = repository.GetPendingReloads();
					List<DataModel.Reload> pendingReloads = new List<DataModel.Reload>();
					// The batch index runs while j*10 is below the count; 23 reloads give batches
					// of 10, 10 and 3.
					for (int j = 0; j * 10 < pendingReloadsFull.Count; j++)
					{
						pendingReloads = pendingReloadsFull.Skip(j * 10).Take(10).ToList();
						if (pendingReloads.Any())
						{
							var reloadDTOs = pendingReloads.Select(x => new ReloadDTO()
							{
								TransactionDateOffset = new DateTimeOffset(x.TransactionDate),
								TransactionId = x.TransactionId,
								ReloadAmount = x.ReloadAmount,
								PaymentTransactionId = x.PaymentTransactionId,
								PaymentTypeId = (int)x.PaymentTypeId
							}).ToList();

							ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_RELOADS").FirstOrDefault();
							if (serverError != null)
							{
								if (!(serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
								{
									// While POST_RELOADS is paused every remaining batch is
									// skipped, and they stay pending for the next pass.
									continue;
								}
							}
							if (client.PostReloads(httpClient, name, reloadDTOs))
							{
								repository.MarkPendingReloadsComplete(pendingReloads);
								middlewareLogger.Info($"MiddlewareService - Successfully Sent {reloadDTOs.Count} Reload records up to Middleware");
							}
							else
							{
								middlewareLogger.Warn($"MiddlewareService - Error encountered Sending {reloadDTOs.Count} Reload records to Middleware");
							}
						}
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - RunSales: An unhandled exception has occured");
				}

				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Groups pending cash records by collection date into one collection each, posts them, and
		/// marks the records of each date complete after its post succeeds.
		/// </summary>
		public void RunPostCollections(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				try
				{
					//
					// Get any pending Cash Collections
					//
					var pendingCollections = repository.GetPendingCollections();
					if (pendingCollections.Any())
					{
						// Denominations are counted per group; records of 5, 5 and 20 on one date
						// give 5 with quantity 2 and 20 with quantity 1. A null CollectionDate
						// throws here, and the catch ends the pass.
						var collectionDTOs = pendingCollections.GroupBy(p => p.CollectionDate).Select(Collections => new CollectionDTO()
						{
							CollectionDateOffset = new DateTimeOffset(Collections.Key.Value),
							TransactionId = new DateTimeOffset(Collections.Key.Value).ToUnixTimeSeconds().ToString(),
							Denominations = Collections.GroupBy(denom => denom.Denomination)
							.Select(denomGrp => new CollectionDenominationDTO()
							{
								Denomination = denomGrp.Key,
								Quantity = denomGrp.Count()
							}).ToList()
						}).ToList();

						ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_CASH_COLLECTION").FirstOrDefault();
						// The pause is checked once before posting, not before each collection.
						if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
						{
							foreach (var cashCollection in collectionDTOs)
							{
								if (client.PostCashCollection(httpClient, name, cashCollection))
								{
									// Records are matched back to the collection by comparing
									// their date as a DateTimeOffset with the posted one.
									repository.MarkPendingCollectionsComplete(pendingCollections.Where(x => new DateTimeOffset(x.CollectionDate.Value) == cashCollection.CollectionDateOffset).ToList());
									LastCollectionPosted = DateTime.Now;
									middlewareLogger.Info("MiddlewareService - Successfully Sent Cash Collection record (ID: " + cashCollection.TransactionId + ") up to Middleware");
								}
								else
								{
									middlewareLogger.Error("MiddlewareService - Error encountered Sending Cash Collection record (ID: " + cashCollection.TransactionId + ") up to Middleware");
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "MiddlewareService - An unhandled exception has occured while posting Cash Collections");
				}

				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Posts pending messages and then pending events, each in batches of up to 10, marking a
		/// batch complete only after its post succeeds. Any exception, including in the message
		/// part, ends the whole pass, so events wait until a later pass.
		/// </summary>
		public void PostMessages()
		{
			try
			{
				//Post any pending Messages
				List<DataModel.Message> pendingMessages = repository.GetPendingMessages();
				List<DataModel.Message> pendingMessagesBatch = new List<DataModel.Message>();
				// Batches are cut the same way as reloads; 25 messages give batches of 10, 10 and
				// 5.
				for (int j = 0; j * 10 < pendingMessages.Count; j++)
				{
					pendingMessagesBatch = pendingMessages.Skip(j * 10).Take(10).ToList();
					if (pendingMessagesBatch.Any())
					{
						middlewareLogger.Info($"Posting {pendingMessagesBatch.Count} messages to the Middleware");
						var messageDTOs = new List<MessageDTO>();
						foreach (var pm in pendingMessagesBatch)
						{
							var md = new MessageDTO()
							{
								MessageType = pm.MessageType,
								MessageTimeOffset = new DateTimeOffset(pm.MessageTime),
								Recipient = pm.Recipient,
								Subject = pm.Subject,
								Body = pm.Body
							};

							// A message may carry its sale as stored JSON, which is turned back
							// into a SaleDTO before posting.
							if (!string.IsNullOrEmpty(pm.Sale))
							{
								md.Sale = JsonConvert.DeserializeObject<SaleDTO>(pm.Sale);
							}

							messageDTOs.Add(md);
						}

						ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_MESSAGES").FirstOrDefault();
						if (serverError != null)
						{
							if (!(serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
							{
								// Skips this batch while POST_MESSAGES is paused; the events below
								// are still tried.
								continue;
							}
						}
						if (client.PostMessages(httpClient, name, messageDTOs))
						{

							repository.MarkPendingMessagesComplete(pendingMessagesBatch);
							middlewareLogger.Info($"{SERVICE_NAME} - PostMessages - Successfully Sent {pendingMessagesBatch.Count} message records up to Middleware");
						}
						else
						{
							middlewareLogger.Error($"{SERVICE_NAME} - PostMessages - Error encountered Sending {pendingMessagesBatch.Count} message records up to Middleware");
						}
					}
				}

				//Post any pending Events
				List<DataModel.Message> pendingEvents = repository.GetPendingEvents();
				// Events are read separately from messages, but after a successful post they are
				// marked complete through the same message call.
				List<DataModel.Message> pendingEventsBatch = new List<DataModel.Message>();
				for (int j = 0; j * 10 < pendingEvents.Count; j++)
				{
					pendingEventsBatch = pendingEvents.Skip(j * 10).Take(10).ToList();
					if (pendingEventsBatch.Any())
					{
						middlewareLogger.Info($"Posting {pendingEventsBatch.Count} events to the Middleware");
						var eventDTOs = new List<EventDTO>();
						foreach (var pe in pendingEventsBatch)
						{
							var md = new EventDTO()
							{
								EventTimeOffset = new DateTimeOffset(pe.MessageTime),
								Subject = pe.Subject,
								Body = pe.Body
							};

							if (!string.IsNullOrEmpty(pe.Sale))
							{
								md.Sale = JsonConvert.DeserializeObject<SaleDTO>(pe.Sale);
							}

							if (!string.IsNullOrEmpty(pe.Attachments))
							{
								var files = new List<DataFileDTO>();
								// Attachments are comma-separated data file IDs; each ID must name
								// a stored file whose ID parses as a GUID, or the exception ends
								// the pass.
								foreach (var attachment in pe.Attachments.Split(','))
								{
									var dataFile = repository.GetDataFile(attachment);
									files.Add(new DataFileDTO
									{
										Data = dataFile.Data,
										DataFileGuid = Guid.Parse(dataFile.Id),
										MimeType = "image/jpg",
										Filename = dataFile.Id
									});
								}
								md.Attachments = files.ToArray();
							}

							eventDTOs.Add(md);
						}

						ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "POST_EVENTS").FirstOrDefault();
						if (serverError != null)
						{
							if (!(serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
							{
								continue;
							}
						}
						if (client.PostEvents(httpClient, name, eventDTOs))
						{
							repository.MarkPendingMessagesComplete(pendingEventsBatch);
							middlewareLogger.Info($"{SERVICE_NAME} - PostEvents - Successfully Sent {pendingEventsBatch.Count} message records up to Middleware");
						}
						else
						{
							middlewareLogger.Error($"{SERVICE_NAME} - PostEvents - Error encountered Sending {pendingEventsBatch.Count} message records up to Middleware");
						}
					}
				}
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "Middleware Service - An unhandled exception has occured while posting messages");
			}
		}

		/// <summary>
		/// Posts pending messages and events every interval until cancelled.
		/// </summary>
		public void RunPostMessages(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				PostMessages();
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Stores each non-null weather result; a null result, from a pause, a failure or the
		/// server, keeps the previous Weather.
		/// </summary>
		public void RunUpdateWeather(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				WeatherDTO weatherDTO = UpdateWeather();
				if (weatherDTO != null)
				{
					Weather = weatherDTO;
				}
				else
				{
					middlewareLogger.Error("MiddlewareService RunUpdateWeather - Null Weather Received");
				}
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Returns the client's weather, or null when GET_WEATHER is paused or the call throws.
		/// </summary>
		public WeatherDTO UpdateWeather()
		{
			WeatherDTO weatherDTO = null;
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_WEATHER").FirstOrDefault();
			if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
			{
				try
				{
					return weatherDTO = client.GetWeather(httpClient, name);
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, "An unhandled error has occurred");
				}
			}

			return weatherDTO;

		}

		/// <summary>
		/// Makes local advertisements mirror the server list by title, removing missing ones and
		/// their data files, upserting the rest, and then downloading the data files the adverts
		/// need.
		/// </summary>
		public void UpdateAdvertisements()
		{
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_ADVERTISEMENTS").FirstOrDefault();
			if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
			{
				try
				{
					var msAdvertisements = client.GetAdvertisements(httpClient, name);
					if (msAdvertisements != null)
					{
						//GetExistingAdvertisements
						var localAds = repository.GetAdvertisements();

						//Remove old ads (missing)
						var itemsToRemove = (from p in localAds
											 join ip in msAdvertisements
											 on p.Title equals ip.Title into j
											 from x in j.DefaultIfEmpty()
											 where x == null
											 select p).ToList();
						// An advertisement is removed when no server advertisement has the same
						// Title, so renaming an advert on the server replaces the local one.
						if (itemsToRemove.Any())
						{
							middlewareLogger.Info($"Removing {itemsToRemove.Count()} Advertisements");
							itemsToRemove.ForEach(x => localAds.Remove(x));
							// The data files of removed adverts are deleted before the adverts
							// themselves.
							itemsToRemove.Where(x => x.DataFile != null).ToList().ForEach(x => repository.RemoveDataFile(x.DataFile));
							repository.RemoveAdvertisements(itemsToRemove);
						}

						foreach (var msAdvertisement in msAdvertisements)
						{
							var advertisement = new DataModel.Advertisement
							{
								Id = msAdvertisement.Id,
								AdvertisementType = (DataModel.AdvertisementTypes)msAdvertisement.PlacementType,
								Title = msAdvertisement.Title,
								Description = msAdvertisement.Description,
								StartDate = msAdvertisement.StartDate,
								EndDate = msAdvertisement.EndDate,
								ScreenSaver = msAdvertisement.ScreenSaver,
								HomeScreen = msAdvertisement.HomeScreen,
								FullScreen = msAdvertisement.FullScreen,
								ShowTitle = msAdvertisement.ShowTitle,
								ProductId = msAdvertisement.ProductId,
								DataFileGuid = msAdvertisement.DataFileGuid.ToString()
							};

							repository.UpsertAdvertisement(advertisement);
						}

						// AdvertisementUpdate is raised before the data files are downloaded, so a
						// listener may see adverts whose media is not stored yet.
						AdvertisementUpdate?.Invoke(this, EventArgs.Empty);

						middlewareLogger.Info($"MiddlewareService UpdateAdvertisements - Saved {msAdvertisements.Count()} Advertisements to the Database");

						if (msAdvertisements.Any())
						{
							// Only adverts still sent by the server have their files requested;
							// GetDataFiles decides which ones to download.
							GetDataFiles(msAdvertisements.Select(x => x.DataFileGuid.ToString()).ToList());
						}
					}
					else
					{
						middlewareLogger.Error($"MiddlewareService UpdateAdvertisements - Null Advertisement List Received");
					}
				}
				catch (Exception e)
				{
					middlewareLogger.Error(e, $"MiddlewareService UpdateAdvertisements - An unhandled Exception has occurred");
				}
			}
		}

		public void RunUpdateUpdateAdvertisements(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				UpdateAdvertisements();
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Makes local promotions and their product lists mirror the server, matching promotions by
		/// PromotionCode against the server Id and promotion products by ProductCode.
		/// PromotionUpdate is raised after a non-null response.
		/// </summary>
		public void UpdatePromotions()
		{
			ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_PROMOTIONS").FirstOrDefault();
			// A GET_PROMOTIONS error younger than a fixed 12 minutes skips the whole update.
			if (serverError != null && (serverError?.ServerErrorStartTime.AddMinutes(12)) >= DateTime.Now)
			{
				return;
			}

			try
			{
				// Unlike the other fetches, this client call takes only the name and no HTTP
				// client.
				var msPromotions = client.GetPromotions(name);
				if (msPromotions != null)
				{
					middlewareLogger.Info($"There were {msPromotions.Count} promotions returned from Middleware");

					var localPromos = repository.GetPromos().ToList();

					//remove promos that don't exists anymore
					var itemsToRemove = (from p in localPromos
										 join lp in msPromotions
										 on p.PromotionCode equals lp.Id into j
										 from x in j.DefaultIfEmpty()
										 where x == null
										 select p).ToList();
					if (itemsToRemove.Any())
					{
						middlewareLogger.Info($"Removing {itemsToRemove.Count} promos from the database");
						// Removed promotions are also taken out of the local list, so the loop
						// below cannot match and re-save them.
						itemsToRemove.ForEach(x => localPromos.Remove(x));
						repository.RemovePromos(itemsToRemove);
					}

					foreach (var import in msPromotions)
					{
						// Reuses the local promotion when one matches, so its Id and existing
						// products are kept; otherwise a new one is filled in.
						var promotion = localPromos.Where(x => x.PromotionCode == import.Id).FirstOrDefault();
						if (promotion == null)
						{
							promotion = new DataModel.Promotion();
						}

						// A null adjustment from the server is stored as 0.00.
						promotion.Adjustment = import.Adjustment.HasValue ? import.Adjustment.Value : 0.00M;
						promotion.Days = import.Days;
						promotion.EndDate = import.EndDate;
						promotion.EndTime = import.EndTime;
						promotion.LastUpdated = DateTime.Now;
						promotion.PromotionCode = import.Id;
						promotion.StartDate = import.StartDate;
						promotion.StartTime = import.StartTime;
						promotion.Title = import.Title;
						promotion.Categories = import.ProductCategories;
						promotion.PromotionTypeId = (DataModel.PromotionTypes)import.PromotionTypeId;
						promotion.AdjustmentType = import.DiscountMethod;

						if (promotion.PromotionProducts == null)
						{
							promotion.PromotionProducts = new List<DataModel.PromotionProduct>();
						}

						//add/update promotion products
						var promotionProducts = new List<PromotionProductDTO>();
						if (import.Products.Any())
						{
							foreach (var item in import.Products)
							{
								promotionProducts.Add(item);
							}
						}

						// Local promotion products whose ProductCode the server no longer lists
						// are deleted from the promotion and from the repository.
						var promotionProductsToRemove = (from p in promotion.PromotionProducts
														 join lp in promotionProducts
														 on p.ProductCode equals lp.ProductCode into j
														 from x in j.DefaultIfEmpty()
														 where x == null
														 select p).ToList();
						if (promotionProductsToRemove.Any())
						{
							promotionProductsToRemove.ForEach(x => promotion.PromotionProducts.Remove(x));
							repository.RemovePromotionProducts(promotionProductsToRemove);
						}

						foreach (var item in promotionProducts)
						{
							// Products are updated in place by ProductCode, and new codes are
							// appended, so the list ends up matching the server's.
							var promotionProduct = promotion.PromotionProducts.Where(x => x.ProductCode == item.ProductCode).FirstOrDefault();
							if (promotionProduct == null)
							{
								promotionProduct = new DataModel.PromotionProduct();
								promotion.PromotionProducts.Add(promotionProduct);
							}
							// PromotionId is copied from the promotion as it is before
							// UpsertPromos runs.
							promotionProduct.PromotionId = promotion.Id;
							promotionProduct.ProductCode = item.ProductCode;
							promotionProduct.Adjust = item.Adjust;
						}

						// Each promotion is saved in its own call, and the SQLite repository's
						// removal check runs after each save.
						repository.UpsertPromos(promotion);

						((DataModel.Repositories.EquipmentRepositorySqlite)repository).CheckRemovePromotions();
					}

					PromotionUpdate?.Invoke(this, EventArgs.Empty);
				}

			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "MiddlewareService UpdatePromotions - An unhandled exception has occurred");
			}

		}

		public void RunUpdatePromotions(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				UpdatePromotions();
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Downloads and stores the data files the repository lists for the given GUIDs, skipping
		/// all of them while GET_FILE is paused. A null or empty list does nothing.
		/// </summary>
		public void GetDataFiles(List<string> dataFileGuids)
		{
			if (dataFileGuids != null && dataFileGuids.Any())
			{
				// The repository narrows the list down to the GUIDs it should download, so files
				// it leaves out are not fetched.
				var dataFileDownloadList = repository.GetDataFileDownloadList(dataFileGuids).ToList();

				ServerError serverError = client.Errors.Where(x => x.ServerErrorName == "GET_FILE").FirstOrDefault();
				if (serverError == null || serverError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now)
				{
					foreach (var guid in dataFileDownloadList)
					{
						var file = client.GetFile(httpClient, name, guid);
						// Files that come back null or without data are skipped without a log
						// entry and are tried again next time.
						if (file != null && file.Data != null)
						{
							middlewareLogger.Info("MiddlewareService GetDataFiles - Downloaded " + file.DataFileGuid.ToString() + " (" + file.Data.Length.ToString() + " bytes)");
							repository.UpsertDataFile(new DataModel.DataFile { Id = file.DataFileGuid.ToString(), Data = file.Data });
						}
					}
				}
			}
		}

		/// <summary>
		/// Samples network counters every interval until cancelled.
		/// </summary>
		public void RunUpdateNetworkUsage(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				UpdateNetworkUsage();
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Stores one TEN_MIN sample per non-loopback interface holding its received-byte counter,
		/// and stores nothing while no network is available.
		/// </summary>
		public void UpdateNetworkUsage()
		{
			try
			{
				if (!NetworkInterface.GetIsNetworkAvailable())
				{
					return;
				}
				NetworkInterface[] nic = NetworkInterface.GetAllNetworkInterfaces();
				List<DataModel.Stats> stats = new List<DataModel.Stats>();
				for (int i = 0; i < nic.Count(); i++)
				{
					if (nic[i].NetworkInterfaceType == NetworkInterfaceType.Loopback)
					{
						continue;
					}
					DataModel.Stats stat = new DataModel.Stats();

					// The key is "Network" followed by the interface MAC, so the same adapter
					// keeps the same key across samples.
					stat.Key = "Network" + nic[i].GetPhysicalAddress().ToString();
					// The value is the counter's running total, not the bytes since the last
					// sample; the daily roll-up turns it into a difference.
					stat.Value = nic[i].GetIPv4Statistics().BytesReceived.ToString();
					stat.Timeframe = DataModel.TimeframeTypes.TEN_MIN;
					stat.Created = DateTime.Now;
					stats.Add(stat);
				}
				repository.UpsertNetworkUsage(stats);
			}
			catch (Exception e)
			{

				middlewareLogger.Error(e, $"MiddlewareService UpdateNetworkUsage - An unhandled Exception has occurred");
			}
		}

		/// <summary>
		/// Rolls up the last day's samples every interval until cancelled.
		/// </summary>
		public void RunUpdateDailyNetworkUsage(TimeSpan interval)
		{
			while (!cts.IsCancellationRequested)
			{
				DailyNetworkUsage();
				cts.Token.WaitHandle.WaitOne(interval);
			}
		}

		/// <summary>
		/// Turns the TEN_MIN samples of the past day into one DAY record per interface key and
		/// deletes the samples it used.
		/// </summary>
		public void DailyNetworkUsage()
		{
			// Only TEN_MIN samples created within the last 24 hours are read, grouped by interface
			// key.
			var allstats = repository.GetNetworkUsage(DateTime.Now.AddDays(-1), null, null, null, DataModel.TimeframeTypes.TEN_MIN).GroupBy(x => x.Key).ToList();
            List<DataModel.Stats> stats = new List<DataModel.Stats>();
			List<DataModel.Stats> newstats = new List<DataModel.Stats>();
            try
            {
                foreach (var key in allstats)
                {
                    DataModel.Stats stat = new DataModel.Stats();
                    stat.Key = key.Key;
                    foreach (var value in key)
                    {
                        stats.Add(value);
                    }
                    // The daily value is the last sample minus the first in the order the
                    // repository returned them; a first value of 1000 and a last of 5000 give
                    // 4000. A single sample gives 0.
                    stat.Value = (long.Parse(stats[stats.Count - 1].Value) - long.Parse(stats[0].Value)).ToString();
                    stat.Timeframe = DataModel.TimeframeTypes.DAY;
                    stat.Created = DateTime.Now;
                    // Removing the TEN_MIN samples once they are rolled up keeps the next daily
                    // pass from counting them again.
                    repository.RemoveNetworkUsage(stats);
                    newstats.Add(stat);
                    // The buffer is cleared so each key's difference uses only that key's samples.
                    stats.Clear();
                }
                // The DAY records are saved together after all keys are done; an exception part
                // way saves none of them, although samples already removed stay removed.
                repository.UpsertNetworkUsage(newstats);
            }
            catch (Exception e)
            {
                middlewareLogger.Warn(e, "DailyNetworkUsage error");
            }
		}

		/// <summary>
		/// Reads System event log entries of the configured levels written since the last check,
		/// stores them as one Information message, and then saves the time this check started as
		/// the new last-checked time.
		/// </summary>
		public void CheckEventLog()
		{
			try
			{
				//Check for unsent System event log entries since the last checked time for the levels set in Middleware.CheckEvent.LogLevel
				var configLevel = configurationService.GetValue(SettingNames.MIDDLEWARE_CHECKEVENT_LOGLEVEL);
				// An empty level setting turns the catch-up check off completely.
				if (!string.IsNullOrEmpty(configLevel))
				{

					//Get the last time the event log was check
					DateTime lastChecked = GetLastChecked();
					//Set the new lastChecked Time the start of the check to now to save on record duplicates if something new comes in
					DateTime lastChecking = DateTime.UtcNow;
					//Build the query Level=2 OR Level=1 and within the range of min Time and the time the check started for the System Event Log
					IEnumerable<string> fmsLevels = configLevel.Split(',').Select(l => @"Level=" + l.Trim());
					// A setting of "1, 2" becomes "Level=1 or Level=2", limited to entries between
					// lastChecked and the start of this check, both in UTC round-trip format.
					string fmsLevelQuery = string.Join(" or ", fmsLevels);
					string queryTxt = $"*[System[({fmsLevelQuery}) and TimeCreated[@SystemTime >= '{lastChecked.ToUniversalTime().ToString("o")}' and @SystemTime <= '{lastChecking.ToUniversalTime().ToString("o")}']]]";
					EventLogQuery eventsQuery = new EventLogQuery("System", PathType.LogName, queryTxt);
					// The log is read newest first.
					eventsQuery.ReverseDirection = true;
					// The last-checked time is saved only after all entries have been read, so an
					// exception part way leaves it unchanged and the same range is read again next
					// time.
					using (EventLogReader logReader = new EventLogReader(eventsQuery))
					{
						// Records are fetched from the log 1000 at a time.
						logReader.BatchSize = 1000;
						StringBuilder errors = new StringBuilder();
						EventRecord record;

					//log through the event record it
					while ((record = logReader.ReadEvent()) != null)
						{
							using (record)
							{
								//skip records that were already checked
								var recordTime = record.TimeCreated?.ToUniversalTime();
								// The query range includes lastChecked itself, so records stamped
								// exactly at that time are dropped here to avoid sending them
								// twice.
								if (recordTime <= lastChecked.ToUniversalTime())
								{
									continue;
								}
								//description can throw TimeoutException
								var description = record.FormatDescription();

								// Entries whose description is blank are left out of the message.
								if (!string.IsNullOrWhiteSpace(description))
								{
									errors.AppendLine($"Event Log: {record.LevelDisplayName} | {record.TimeCreated.ToString()} | {description}");
								}
							}
						}

					//If we dont have any errors just ignore writing to the middleware
					if (errors.Length > 0)
						{
							// All entries found are sent as a single message, one line each with
							// level, time and description.
							repository.AddMessage( DataModel.MessageTypes.Information, null, "Event Log", errors.ToString(), null, "");
						}

					//Save the last time the eventlog was checked
					configurationService.SaveToDB(SettingNames.MIDDLEWARE_CHECKEVENT_LASTCHECKED, lastChecking.ToString("o"), true, false);
					}
				}
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "MiddlewareService CheckEventLog - An unhandled exception has occurred, you may not have permissions");
			}
		}

		/// <summary>
		/// Returns the stored last-checked time, limited to at most 10 hours ago; when nothing is
		/// stored it returns 10 hours ago.
		/// </summary>
		public DateTime GetLastChecked()
		{
			DateTime lastChecked;

			if (!string.IsNullOrEmpty(configurationService.GetValue(SettingNames.MIDDLEWARE_CHECKEVENT_LASTCHECKED)))
			{
				// The stored value is the round-trip string written by CheckEventLog; a value that
				// cannot be parsed throws and is logged by CheckEventLog's catch.
				lastChecked = DateTime.Parse(configurationService.GetValue(SettingNames.MIDDLEWARE_CHECKEVENT_LASTCHECKED));

				//just in case it hasnt checked in a long time or is 0 for some reason then we wont get thousands of errors again and cause 
				//memory issues or overload the middleware
				if (lastChecked < DateTime.Now.AddHours(-10))
				{
					// For example, a stored time from two days ago becomes 10 hours ago, so a long
					// outage does not send a flood of old entries.
					lastChecked = DateTime.Now.AddHours(-10);
				}
			}
			else
			{
				//Methodology is we will just grab the last 10 hours from the last check just incase the kiosk has heavy traffic and we are just starting up check
				//we will log the last 10 hours incase something went wrong
				lastChecked = DateTime.Now.AddHours(-10);
			}

			return lastChecked;
		}

		/// <summary>
		/// Subscribes to new System log entries of level 1 or 2 and passes each one to
		/// EventLogWatcher; any failure is only logged.
		/// </summary>
		public void StartEventLogWatcher()
		{
			try
			{
				// The watched levels are fixed here and do not follow the level setting that
				// CheckEventLog uses.
				string query = @"*[System[(Level=1  or Level=2)]]";
				EventLogQuery eventsQuery = new EventLogQuery("System", PathType.LogName, query);

				//Look for errors
				EventLogWatcher watcher = new EventLogWatcher(eventsQuery);

				// Make it watch for new events.
				watcher.EventRecordWritten += new EventHandler<EventRecordWrittenEventArgs>(EventLogWatcher);

				// Activate the subscription
				watcher.Enabled = true;
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "MiddlewareService CheckEventLog - An unhandled exception has occurred, you may not have permissions");
			}

		}
		/// <summary>
		/// Handles each watched System log entry by writing an Information entry with ID 101 to the
		/// System log, and then stores the entry's level, time and description as a message.
		/// </summary>
		public void EventLogWatcher(object obj, EventRecordWrittenEventArgs arg)
		{
			try
			{

				using (System.Diagnostics.EventLog eventlog = new System.Diagnostics.EventLog("System"))
				{
					eventlog.Source = "System";
					// The entry is written with the source "System" before the record is looked
					// at, so one is written for every notification.
					eventlog.WriteEntry("EventLog Check", EventLogEntryType.Information, 101);
				}

				// Notifications that carry no record add no message.
				if (arg.EventRecord != null)
				{
					//Get the description of the record
					var description = arg.EventRecord.FormatDescription();
					// Only a null description is skipped; an empty description still adds a
					// message.
					if (description != null)
					{
						repository.AddMessage(DataModel.MessageTypes.Information, null, "Event Log: " + arg.EventRecord.LevelDisplayName, arg.EventRecord.TimeCreated.ToString() + " " + description, null, "");
					}

				}
			}
			catch (Exception e)
			{
				middlewareLogger.Error(e, "MiddlewareService CheckEventLog - An unhandled exception has occurred, you may not have permissions");
			}
		}
	}
}
