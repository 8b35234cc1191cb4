/*
 * Provides per-Windows-user key-value storage on a secure database and is exposed through the host
 * communication layer. Each operation builds a collection name from the caller's SID and does its
 * work. A failure is logged and returned as an Error response instead of an exception, and the
 * database is flushed in finally on both paths. Values are stored as strings: Set writes each JSON
 * property's text, and Get parses it back into JSON, dates or plain strings. GetKeys lists the
 * stored keys, Remove deletes the given keys, and Clear drops the user's whole collection.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Helper;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Services
{
    [ExportEx(typeof(IPasswordManagerStorageHost))]
    public class PasswordManagerStorageServiceHost : HostBaseService, IPasswordManagerStorageHost
    {
        /// <summary>
        /// Prefix of every per-user collection; the sanitized SID is appended by GetCollectionName.
        /// </summary>
        private const string CollectionName = "PwmLocalStorage";

        private readonly ISecureDatabaseService _databaseService;

        protected ILogger Logger { get; } = LoggerFactory.GetLogger<PasswordManagerStorageServiceHost>();

        public PasswordManagerStorageServiceHost(
            IHostCommunicationService communicationService,
            ISecureDatabaseService databaseService) : base(communicationService)
        {
            _databaseService = databaseService;
        }

        /// <summary>
        /// Returns only keys that exist, so a requested but absent key is missing from the object
        /// rather than null; a null key array or two stored items with the same key make the call
        /// throw internally and return Error.
        /// </summary>
        public PwmStorageGetResponse Get(PwmStorageGetArgs args)
        {
            try
            {
                var keys = args.Keys;
                var items = new JObject();
                _databaseService
                    .GetCollection<PwmStorageItem>(GetCollectionName(args))
                    .FindAll(d => Array.Exists(keys, key => key == d.Key))
                    .ForEach(item => items.Add(ExtractValue(item)));

                return new PwmStorageGetResponse
                {
                    Response = EResponse.Ok,
                    Object = items
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get values from storage");
                return new PwmStorageGetResponse
                {
                    Response = EResponse.Error
                };
            }
            finally
            {
                // Runs after both the success and error paths, once the response object has been
                // built.
                _databaseService.Flush();
            }
        }

        /// <summary>
        /// Returns every key stored for this user, in the order the collection yields them.
        /// </summary>
        public PwmStorageKeysResponse GetKeys(PwmStorageArgs args)
        {
            try
            {
                var keys = new JArray();
                _databaseService
                    .GetCollection<PwmStorageItem>(GetCollectionName(args))
                    .ForEach(item => keys.Add(item.Key));

                return new PwmStorageKeysResponse
                {
                    Response = EResponse.Ok,
                    Keys = keys
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get Keys from storage");
                return new PwmStorageKeysResponse
                {
                    Response = EResponse.Error
                };
            }
            finally
            {
                _databaseService.Flush();
            }
        }

        /// <summary>
        /// Each property is upserted separately, so if a later write throws, the earlier ones stay
        /// stored while Error is returned; for a JSON string value ToString gives the bare text
        /// without quotes, which is why ExtractValue needs its non-JSON fallbacks.
        /// </summary>
        public DefaultResponse Set(PwmStorageSetArgs args)
        {
            try
            {
                foreach (var item in args.Object)
                {
                    _databaseService.UpdateOrInsert(GetCollectionName(args), new PwmStorageItem
                    {
                        Value = item.Value.ToString(),
                        Key = item.Key
                    });
                }

                return new DefaultResponse { Response = EResponse.Ok };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to set values to storage");
                return new DefaultResponse { Response = EResponse.Error };
            }
            finally
            {
                _databaseService.Flush();
            }
        }

        /// <summary>
        /// Deletes key by key; a failure partway leaves earlier deletions in place and returns
        /// Error.
        /// </summary>
        public DefaultResponse Remove(PwmStorageRemoveArgs args)
        {
            try
            {
                foreach (var key in args.Keys)
                {
                    _databaseService.Delete<PwmStorageItem>(GetCollectionName(args), d => d.Key == key);
                }

                return new DefaultResponse { Response = EResponse.Ok };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to remove keys from storage");
                return new DefaultResponse { Response = EResponse.Error };
            }
            finally
            {
                _databaseService.Flush();
            }
        }

        /// <summary>
        /// Drops the whole collection for this user rather than deleting items one by one.
        /// </summary>
        public DefaultResponse Clear(PwmStorageArgs args)
        {
            try
            {
                _databaseService.DeleteCollection(GetCollectionName(args));
                return new DefaultResponse { Response = EResponse.Ok };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to clear storage");
                return new DefaultResponse { Response = EResponse.Error };
            }
            finally
            {
                _databaseService.Flush();
            }
        }

        /// <summary>
        /// Tries JSON first, then a date, then a plain string: "[1,2]" becomes an array, "12" a
        /// JSON integer, and bare text such as abc is not valid JSON or a date, so it stays a
        /// string.
        /// </summary>
        private JProperty ExtractValue(PwmStorageItem item)
        {
            try
            {
                return new JProperty(item.Key, JToken.Parse(item.Value));
            }
            catch
            {
                // ignored
            }

            if (DateTime.TryParse(item.Value, out var dt))
            {
                // DateTime.TryParse uses the current culture; SpecifyKind marks the value as UTC
                // without shifting the clock time.
                return new JProperty(item.Key, JToken.FromObject(DateTime.SpecifyKind(dt, DateTimeKind.Utc)));
            }

            return new JProperty(item.Key, item.Value);
        }

        /// <summary>
        /// A missing SID throws ArgumentException, which each caller's catch turns into an Error
        /// response; dashes become underscores, so SID S-1-5-21 maps to PwmLocalStorage_S_1_5_21.
        /// </summary>
        private string GetCollectionName(PwmStorageArgs args)
        {
            if (string.IsNullOrEmpty(args.WindowsUserSid))
            {
                throw new ArgumentException("WindowUserSID not present", nameof(args));
            }

            return $"{CollectionName}_{args.WindowsUserSid.Replace('-', '_')}";
        }

        /// <summary>
        /// Client contract type this host reports to HostBaseService.
        /// </summary>
        protected override Type ClientServiceType => typeof(IPasswordManagerStorageClient);
    }
}
