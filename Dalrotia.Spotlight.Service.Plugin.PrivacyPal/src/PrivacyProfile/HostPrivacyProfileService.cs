/*
 * Runs a host-side privacy profile service that reads the system's privacy rules, compares them
 * with a chosen level, edits them and applies them, with the selected level and mode stored in the
 * registry. Check must run first: it binds the user session, fills the privacy map and reads the
 * stored level and mode, and most other calls bail out or run Check themselves while the map is
 * empty. Check and Apply share one atomic busy flag and may finish on a worker thread, releasing
 * the flag before raising CheckFinished or ApplyFinished, which the constructor forwards to
 * clients. GetSettings, Synchronize and CompareCurrentLevel work on the same shared map, so edits
 * made by Synchronize show up in later GetSettings calls and are written by a Custom Apply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    /// <summary>
    /// Represents server side implementation of privacy profile management service
    /// </summary>
    [ExportEx(typeof(IPrivacyProfileServiceHost))]
    public class HostPrivacyProfileService : HostBaseService, IPrivacyProfileServiceHost
    {
        /// <summary>
        /// Registry value names under the SystemPrivacy key that hold the enum names of the
        /// selected level and mode.
        /// </summary>
        private const string SelectedLevelRegValue = "SelectedLevel";
        private const string SelectedModeRegValue = "SelectedMode";

        /// <summary>
        /// Path.Combine joins with the platform separator, a backslash on Windows, which matches
        /// registry key path syntax.
        /// </summary>
        private readonly string _privacyProfileRegKey =
            Path.Combine(ProductDefinitions.RegKey, "SystemPrivacy");

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostPrivacyProfileService>(Component.Plugin);

        private readonly IRegistry _registry;
        private readonly IPrivacyMap _privacyMap;
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly IConditionAwaiter _conditionAwaiter;

        /// <summary>
        /// Level whose tuning was last loaded into the map, so GetSettings can skip loading it
        /// again; Check sets it to Current and Synchronize clears it to Unknown so the next
        /// GetSettings reloads.
        /// </summary>
        private PrivacyLevel _lastRequestedLevel = PrivacyLevel.Unknown;

        /// <summary>
        /// Busy flag as an int so Interlocked can change it: 0 is idle and 1 means a Check or Apply
        /// owns the service.
        /// </summary>
        private int _isBusy;

        /// <summary>
        /// Nothing in this class clears this once an Apply has applied at least one rule.
        /// </summary>
        private bool _restartNeeded;

        /// <summary>
        /// Level and mode last read from or saved to the registry; Unknown means no profile is
        /// stored.
        /// </summary>
        private PrivacyLevel _currentLevel;
        private PrivacyProfileMode _currentMode;

        /// <summary>
        /// Both event handlers forward the finished-operation arguments to connected clients
        /// through SendEvent, under the event's name.
        /// </summary>
        public HostPrivacyProfileService(IHostCommunicationService communicationService, 
            IRegistry registry, IPrivacyMap privacyMap, IUserModeHelperBackend userModeHelperBackend, 
            IConditionAwaiter conditionAwaiter)
            : base(communicationService)
        {
            _registry = registry;
            _privacyMap = privacyMap;
            _userModeHelperBackend = userModeHelperBackend;
            _conditionAwaiter = conditionAwaiter;
            
            CheckFinished += (sender, result) =>
            {
                SendEvent(nameof(CheckFinished), result);
            };
            ApplyFinished += (sender, result) =>
            {
                SendEvent(nameof(ApplyFinished), result);
            };
        }
        
        /// <summary>
        /// Type of client service, which is allowed to get events from the service
        /// </summary>
        protected override Type ClientServiceType => typeof(IPrivacyProfileServiceClient);

        /// <summary>
        /// Apply new privacy level and refresh rules in profile data
        /// </summary>
        /// <param name="args">Parameters for apply operation of new privacy level: new level</param>
        /// <returns>Call result: service's response code</returns>
        public DefaultResponse Apply(PrivacyProfileApplyArgs args)
        {
            // Apply only loads the map and sets the flag here; the real result reaches clients
            // later through ApplyFinished.
            _logger.Debug("Apply level {Level}, mode {Mode}", args.Level, args.Mode);

            // A second Apply or a running Check makes this fail, so the caller gets Busy and
            // nothing is changed.
            if (!SetBusy())
            {
                return new DefaultResponse { Response = EResponse.Busy };
            }

            // The flag was just taken, so it must be released on this early exit or every later
            // Check and Apply would return Busy.
            if (!_privacyMap.Any())
            {
                ResetBusy();

                _logger.Error("Can't apply current privacy profile: privacy hasn't been checked yet");
                return new DefaultResponse { Response = EResponse.Error };
            }

            //start operation in a parallel thread
            Task.Run(() =>
            {
                // SetupPrivacyLevel releases the busy flag itself when it finishes, whether it
                // succeeds or throws.
                SetupPrivacyLevel(args);
            });

            //return default success response immediately to avoid pipe timeout
            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Apply Reapply current privacy level and refresh rules in profile data
        /// </summary>
        /// <returns>Call result: service's response code</returns>
        public DefaultResponse ReapplyCurrentProfile()
        {
            // Unknown means nothing is stored in the registry or the last Apply used level Off, so
            // there is nothing to reapply.
            if (_currentLevel == PrivacyLevel.Unknown)
            {
                _logger.Error("Can't reapply current privacy profile: no profile has been set");
                return new DefaultResponse { Response = EResponse.Error };
            }

            return Apply(new PrivacyProfileApplyArgs
            {
                Level = _currentLevel,
                Mode = _currentMode
            });
        }

        /// <summary>
        /// Check of privacy profile: read settings from the system
        /// </summary>
        /// <param name="args">Parameters for check operation of privacy profile: synchronous or asynchronous mode</param>
        /// <returns>Call result and current privacy profile level, if succeeded</returns>
        public PrivacyProfileCheckResponse Check(PrivacyProfileCheckArgs args)
        {
            // Level and mode start from the cached values so even the early error returns report
            // the last known profile.
            var result = new PrivacyProfileCheckResponse
            {
                Level = _currentLevel,
                Mode = _currentMode
            };

            // -1 marks a missing session; this exit needs no ResetBusy because the flag is not yet
            // taken.
            if (args.SessionId == -1)
            {
                _logger.Error("Can't check privacy: No valid user session is provided");
                result.Response = EResponse.Error;
                return result;
            }

            // The flag is taken before the session, map and level fields are touched, so a running
            // operation is never disturbed; the early error returns below release it.
            if (!SetBusy())
            {
                _logger.Error("Can't check privacy: service is busy");
                result.Response = EResponse.Busy;
                return result;
            }

            // The session must be set before the map is initialized and before GetUserName, since
            // both work in that user's context.
            _userModeHelperBackend.SessionId = args.SessionId;

            _privacyMap.Initialize();
            
            // The level and mode are reread from the registry on every Check, overwriting the
            // cached fields.
            ReadCurrentLevel();
            ReadCurrentMode();

            result.Level = _currentLevel;
            result.Mode = _currentMode;

            // The map has already been initialized by this point, so a failed user or SID lookup
            // still leaves a filled map behind.
            var userName = _userModeHelperBackend.GetUserName();
            if (string.IsNullOrEmpty(userName))
            {
                ResetBusy();
                _logger.Error("Can't check privacy: user name is not specified");
                result.Response = EResponse.Error;
                return result;
            }

            var sid = _registry.GetSidByUserName(userName);
            if (string.IsNullOrEmpty(sid))
            {
                ResetBusy();
                _logger.Error("Can't check privacy: failed to resolve user SID");
                result.Response = EResponse.Error;
                return result;
            }

            // In synchronous mode the check and its CheckFinished event complete before this
            // method returns; otherwise the flag stays set until the background task ends.
            if (args.SynchMode)
            {
                Check();
            }
            else
            {
                Task.Factory.StartNew(Check);
            }

            result.Response = EResponse.Ok;

            return result;

            // Loads the Current tuning, counts broken rules and always releases the flag and
            // raises CheckFinished, even when something inside throws.
            void Check()
            {
                // If the tuning throws, clients still get CheckFinished, reporting level Current
                // and zero broken rules.
                var response = new PrivacyProfileGetCurrentLevelResponse
                {
                    Response = EResponse.Error,
                    Level = PrivacyLevel.Current,
                    BrokenRulesCount = 0
                };

                try
                {
                    _privacyMap.SetupTuning(PrivacyLevel.Current, true);
                    _lastRequestedLevel = PrivacyLevel.Current;
                    // On success the reported level becomes the cached stored level (possibly
                    // Unknown), not Current.
                    response = GetCurrentLevelInternal();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Failed to check privacy.");
                }

                // The flag is released before the event so handlers can call back into the service
                // without getting Busy.
                ResetBusy();

                CheckFinished?.Invoke(this, new PrivacyProfileCheckDoneArgs
                {
                    Profile = response.Level,
                    BrokenRulesCount = response.BrokenRulesCount
                });
            }
        }

        /// <summary>
        /// Get rules associated with specified privacy level
        /// </summary>
        /// <param name="args">Parameters for synchronized operation: privacy level</param>
        /// <returns>Current privacy rules according to the privacy level</returns>
        public PrivacyProfileGetSettingsResponse GetSettings(PrivacyProfileGetSettingsArgs args)
        {
            // While a Check or Apply runs, the map may be changing, so the caller is told to
            // retry.
            if (IsBusy())
            {
                return new PrivacyProfileGetSettingsResponse { Response = EResponse.InProgress };
            }

            // The map is filled on demand: with a usable session a synchronous Check runs here,
            // and if the map is still empty afterwards an error is returned.
            if (!_privacyMap.Any())
            {
                _userModeHelperBackend.SessionId = args.SessionId;

                if (!string.IsNullOrEmpty(_userModeHelperBackend.GetUserName()))
                {
                    //user session is specified, continue
                    Check(new PrivacyProfileCheckArgs { SynchMode = true, SessionId = args.SessionId });
                }

                if (!_privacyMap.Any())
                {
                    _logger.Error("Can't get rules: privacy hasn't been checked yet");
                    return new PrivacyProfileGetSettingsResponse { Response = EResponse.Error };
                }
            }

            //setup the proper tuning for this level, but do not apply, only in case it was not done before
            if (_lastRequestedLevel != args.Level && args.Level != PrivacyLevel.Custom)
            {
                _privacyMap.SetupTuning(args.Level);
                _lastRequestedLevel = args.Level;
            }

            PrivacyProfileGetSettingsResponse response;
            // Beginner mode returns one grouped entry per common option; other modes return every
            // rule with its pending IsEnabledNew state.
            if (args.Mode == PrivacyProfileMode.Beginner)
            {
                //setup common rules and compare with others, if we are in beginner mode
                response = new PrivacyProfileGetSettingsResponse
                {
                    Response = EResponse.Ok,
                    Rules = GetCommonRules(args.Level)
                };
            }
            else
            {
                response = new PrivacyProfileGetSettingsResponse
                {
                    Response = EResponse.Ok,
                    Rules = _privacyMap.Get().Select(tuningData => new PrivacyProfileRule
                    {
                        Id = tuningData.Id,
                        Category = tuningData.Category,
                        IsEnabled = tuningData.IsEnabledNew,
                        IsSafe = tuningData.IsSafe,
                        CommonOptionId = tuningData.CommonOptionId,
                        OsVersions = tuningData.OsVersions
                    }).ToList()
                };
            }

            return response;
        }

        /// <summary>
        /// Synchronize rules to specified privacy level or mode:
        /// all rules are synchronized by level or category, individual rules are switch on or off
        /// </summary>
        /// <param name="args">Parameters for sync operation: ALL | category | individual rule</param>
        /// <returns>Call result: service's response code</returns>
        public DefaultResponse Synchronize(PrivacyProfileSynchArgs args)
        {
            // Any edit here changes IsEnabledNew, so the cached level is cleared to force
            // GetSettings to reload its tuning next time.
            try
            {
                _lastRequestedLevel = PrivacyLevel.Unknown;
                // A non-Custom level resets the whole map; Custom edits single rules, categories
                // or common options instead, by mode.
                if (args.Level != PrivacyLevel.Custom)
                {
                    SynchronizeLevel(args.Level);
                    return new DefaultResponse { Response = EResponse.Ok };
                }

                if (args.Mode == PrivacyProfileMode.Advanced)
                {
                    SynchronizeByCategory(args.Id, args.Category, args.IsEnabled);
                }
                else
                {
                    SynchronizeBySetting(args.CommonOptionId, args.IsEnabled);
                }

            }
            catch (Exception e)
            {
                // Reached, for example, when an Advanced-mode rule id is not found in the map.
                _logger.Error(e, "Failed to synchronize one of more privacy rules");

                return new DefaultResponse
                {
                    Response = EResponse.Error
                };
            }

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        /// <summary>
        /// Get current privacy level and its description based on actual system settings
        /// </summary>
        /// <returns>Call result and current privacy profile level, if succeeded</returns>
        public PrivacyProfileGetCurrentLevelResponse GetCurrentLevel()
        {
            // Waits, with a 5 second and a 500 millisecond time span, for any running Check or
            // Apply to release the flag, and reports Busy if it does not.
            var conditionRes = _conditionAwaiter.Await(() => !IsBusy(), 
                TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(500));

            if (conditionRes)
            {
                return GetCurrentLevelInternal();
            }

            _logger.Error("Can't get current privacy level: service is busy");

            return new PrivacyProfileGetCurrentLevelResponse
            {
                Response = EResponse.Busy,
            };
        }

        /// <summary>
        /// Returns the map's profile list directly, with no busy check and no session or map setup.
        /// </summary>
        public PrivacyProfilesGetProfilesResponse GetAvailableProfiles(PrivacyProfileCheckArgs args)
        {
            return new PrivacyProfilesGetProfilesResponse {Profiles = _privacyMap.GetAvailableProfiles()};
        }

        /// <summary>
        /// Event, which is raised when Apply service operation finished
        /// </summary>
        public event EventHandler<DefaultArgs> ApplyFinished;

        /// <summary>
        /// Event, which is raised when Check service operation finished
        /// </summary>
        public event EventHandler<PrivacyProfileCheckDoneArgs> CheckFinished;

        /// <summary>
        /// Compare level of privacy rules enabled in current profile to the specified level
        /// and return rule ids, which are not matches according to this level.
        /// </summary>
        /// <param name="args">Parameters for the operation: level of privacy to be used as a "gold" standard</param>
        /// <returns>Call result and list of registry entries, which have to be synchronized, if succeeded</returns>
        public PrivacyCompareCurrentLevelResponse CompareCurrentLevel(PrivacyProfileLevelArgs args)
        {
            // Same on-demand fill as in GetSettings, but with no busy check before it.
            if (!_privacyMap.Any())
            {
                _userModeHelperBackend.SessionId = args.SessionId;

                if (!string.IsNullOrEmpty(_userModeHelperBackend.GetUserName()))
                {
                    //user session is specified, continue
                    Check(new PrivacyProfileCheckArgs { SynchMode = true, SessionId = args.SessionId });
                }

                if (!_privacyMap.Any())
                {
                    _logger.Error("Can't get rules: privacy hasn't been checked yet");
                    return new PrivacyCompareCurrentLevelResponse { Response = EResponse.Error };
                }
            }

            //it is always comparing to level "Current", which represents the actual system settings
            var currentSettings = _privacyMap.Get();
            // Issues collects rules wanted by the target level but off in the system; e.g. if 10
            // rules are enabled in High and 3 of them are off now, the 3 ids are returned and the
            // log shows 10 and 3.
            var issues = new List<int>();
            var enabledRulesCount = 0;
            var missingRulesCount = 0;
            foreach (var rule in currentSettings)
            {
                // Rules not enabled in the target level are skipped, so settings the system has
                // beyond the level never count as issues.
                if (!rule.IsEnabled(args.Level))
                {
                    continue;
                }

                enabledRulesCount++;

                if (!rule.IsEnabled(PrivacyLevel.Current))
                {
                    missingRulesCount++;
                    issues.Add(rule.Id);
                }
            }

            _logger.Debug(
                "Enabled privacy rules: available in level ({Level}) = {EnabledLevelCount}, missing = {MissingCount}",
                args.Level, enabledRulesCount, missingRulesCount);

            return new PrivacyCompareCurrentLevelResponse { Response = EResponse.Ok, Issues = issues };
        }

        /// <summary>
        /// With ReadStatus false the cached level and mode are returned as they are; Initialized is
        /// true once the map has any entries.
        /// </summary>
        public PrivacyProfileGetStatusResponse GetStatus(PrivacyProfileStatusArgs args)
        {
            if (args.ReadStatus)
            {
                ReadCurrentLevel();
                ReadCurrentMode();
            }
            
            return new PrivacyProfileGetStatusResponse
            {
                Response = EResponse.Ok,
                Initialized = _privacyMap.Any(),
                RestartNeeded = _restartNeeded,
                Level = _currentLevel,
                Mode = _currentMode
            };
        }

        /// <summary>
        /// Get current privacy level and its description based on actual system settings
        /// </summary>
        /// <returns>Call result and current privacy profile level, if succeeded</returns>
        private PrivacyProfileGetCurrentLevelResponse GetCurrentLevelInternal()
        {
            // Callers must have run Check first so the map holds Current tuning data to compare
            // against.
            if(!_privacyMap.Any())
            {
                _logger.Error("Can't get current privacy profile: privacy hasn't been checked yet");
                return new PrivacyProfileGetCurrentLevelResponse { Response = EResponse.Error };
            }

            try
            {
                // When no profile is stored, rules are measured against High; e.g. a rule enabled
                // in High but off in Current counts as broken.
                var level = _currentLevel != PrivacyLevel.Unknown ? _currentLevel : PrivacyLevel.High;
                var brokenRules = 0;
                foreach (var rule in _privacyMap.Get())
                {
                    if (!rule.IsEnabled(level))
                    {
                        continue;
                    }
                    
                    if (rule.IsEnabled(PrivacyLevel.Current))
                    {
                        continue;
                    }

                    brokenRules++;
                    _logger.Debug("Rule {Id} is disabled", rule.Id);
                }

                if (brokenRules > 0)
                {
                    if (_currentLevel == PrivacyLevel.Unknown)
                    {
                        _logger.Debug("Number of settings that differ from the recommended profile: {BrokenRules}", brokenRules);
                    }
                    else
                    {
                        _logger.Debug("Negative changes in the current ({CurrentLevel}) profile: {BrokenRules}", _currentLevel, brokenRules);
                    }
                }

                // The returned level is the stored one, so with no profile it stays Unknown even
                // though High was used for counting.
                return new PrivacyProfileGetCurrentLevelResponse
                {
                    Response = EResponse.Ok,
                    Level = _currentLevel,
                    Mode = _currentMode,
                    BrokenRulesCount = brokenRules,
                    RestartNeeded = _restartNeeded
                };
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unable to get current level");

                return new PrivacyProfileGetCurrentLevelResponse {Response = EResponse.Error};
            }
        }

        /// <summary>
        /// Current can only be read, and any level other than the five handled ones, such as
        /// Unknown, is rejected with an exception.
        /// </summary>
        private void SetupTuning(PrivacyLevel level)
        {
            if (level == PrivacyLevel.Current)
            {
                throw new Exception($"privacy level {level} can be only requested but not set");
            }
            else if (level == PrivacyLevel.High ||
                     level == PrivacyLevel.Medium ||
                     level == PrivacyLevel.UserDefined ||
                     level == PrivacyLevel.Off)
            {
                _privacyMap.SetupTuning(level);
            }
            else if (level != PrivacyLevel.Custom)
            {
                throw new Exception("specified not supported level to set - " + level.ToString());
            }
        }

        private void SetupPrivacyLevel(PrivacyProfileApplyArgs args)
        {
            try
            {
                // An invalid level throws here and is caught below, so nothing is applied and the
                // flag is still released.
                SetupTuning(args.Level);

                // ResolveEnabled defaults to 1 when absent; with any other value the short-circuit
                // skips tuningData.Apply and every rule is counted as applied.
                var isResolveEnabled = _registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) == 1;
                var appliedCount = 0;
                foreach(var tuningData in _privacyMap.Get())
                {
                    if (isResolveEnabled && !tuningData.Apply(args.Level))
                    {                        
                        continue;
                    }
                    
                    appliedCount++;
                }

                // A mode of Unknown applies the rules but leaves the stored level and mode
                // untouched.
                if (args.Mode != PrivacyProfileMode.Unknown)
                {
                    // Custom is stored as UserDefined after the custom profile is saved; Off
                    // clears the level and mode to Unknown, which makes the save calls delete both
                    // registry values.
                    var level = args.Level == PrivacyLevel.Custom ? PrivacyLevel.UserDefined : args.Level;
                    if (level == PrivacyLevel.UserDefined)
                    {
                        _privacyMap.SaveCustomProfile();
                    }
                    _currentLevel = level == PrivacyLevel.Off ? PrivacyLevel.Unknown : level;
                    _currentMode = level == PrivacyLevel.Off ? PrivacyProfileMode.Unknown : args.Mode;
                    SaveCurrentLevel();
                    SaveCurrentMode();
                }

                // Any applied rule, even one, marks the system as needing a restart.
                if (appliedCount > 0)
                {
                    _restartNeeded = true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to setup privacy level.");
            }

            // Runs after the catch block, so the flag is released and ApplyFinished raised on both
            // success and failure.
            ResetBusy();

            ApplyFinished?.Invoke(this, new DefaultArgs());
        }

        private bool SetBusy()
        {
            // Atomically changes 0 to 1; only the caller that makes the change gets true, so two
            // concurrent callers cannot both own the service.
            var isNotBusy = Interlocked.CompareExchange(ref _isBusy, 1, 0) == 0;
            return isNotBusy;
        }

        private void ResetBusy()
        {
            // Unconditional write of 0, so any caller releases the flag whether it took it or not.
            Interlocked.Exchange(ref _isBusy, 0);
        }

        private bool IsBusy()
        {
            // Plain read without Interlocked, used only for polling and quick busy answers.
            return _isBusy != 0;
        }
        
        private void SynchronizeLevel(PrivacyLevel level)
        {
            _logger.Debug("Synchronize by level {Level}", level);
            // High and Medium are built up from Off: every rule starts disabled, then only rules
            // enabled in that level are turned on.
            if (level == PrivacyLevel.High || level == PrivacyLevel.Medium)
            {
                //start from the "OFF" privacy level, enable all the rules, which are available in HIGH|MEDIUM level
                _privacyMap.SetupTuning(PrivacyLevel.Off);
                foreach (var tuningData in _privacyMap.Get())
                {
                    if (tuningData.IsEnabled(level))
                    {
                        tuningData.IsEnabledNew = true;
                    }
                }
            }
            else
            {
                // Other levels are loaded directly by the map.
                _privacyMap.SetupTuning(level);
            }
        }

        private void SynchronizeByCategory(int id, string category, bool isEnabled)
        {
            // Id 0 means the whole category is set; any other id targets exactly one rule and
            // throws if it is missing.
            if (id == 0)
            {
                _logger.Debug("Synchronize rules by category {Category} to {IsEnabled}", category, isEnabled);
                foreach (var tuningData in _privacyMap.Get(category))
                {
                    tuningData.IsEnabledNew = isEnabled;
                }
            }
            else
            {
                _logger.Debug("Synchronize a rule by id {Id} to {IsEnabled}", id, isEnabled);
                var rule = _privacyMap.Get().FirstOrDefault(item => item.Id == id);
                if (rule == null)
                {
                    throw new Exception("rule not found");
                }

                rule.IsEnabledNew = isEnabled;
            }
        }

        private void SynchronizeBySetting(string commonOptionId, bool isEnabled)
        {
            // Matching uses string.Equals, so option ids must match exactly, including case.
            if (!string.IsNullOrEmpty(commonOptionId))
            {
                _logger.Debug("Synchronize by common option id {CommonOptionId} to {IsEnabled}", commonOptionId, isEnabled);
                foreach (var tuningData in _privacyMap.Get().Where(t => commonOptionId.Equals(t.CommonOptionId)))
                {
                    tuningData.IsEnabledNew = isEnabled;
                }
            }
            else
            {
                // An empty or null option id sets every rule that belongs to any common option.
                _logger.Debug("Synchronize all rules, which have common option id to {IsEnabled}", isEnabled);
                var optionIds = _privacyMap.Get().Where(t => !string.IsNullOrEmpty(t.CommonOptionId));
                foreach (var tuningData in optionIds)
                {
                    tuningData.IsEnabledNew = isEnabled;
                }
            }
        }

        /// <summary>
        /// Setting control for the beginner mode: item are common complex rules enabling or disabling multiple simple ones.
        /// </summary>
        /// <param name="level">Privacy level, which is able to affect privacy rules state</param>
        /// <returns>List of the common rules state for the specified privacy level</returns>
        private List<PrivacyProfileRule> GetCommonRules(PrivacyLevel level)
        {
            // Builds one entry per rule that has a common option id, using the rule's state in the
            // given level.
            var choices = _privacyMap.Get().Where(t =>
                !string.IsNullOrEmpty(t.CommonOptionId)).Select(t => new PrivacyProfileRule
            {
                CommonOptionId = t.CommonOptionId,
                IsEnabled = t.IsEnabled(level)
            });
            // Grouping by option id yields one entry per option, enabled only if all its rules
            // are; e.g. three rules with two enabled gives false. Entries carry only the option id
            // and enabled state.
            return choices.GroupBy(ppr => ppr.CommonOptionId).Select(g =>
            {
                var item = g.First();

                //it is enabled only in case all the options are enabled
                item.IsEnabled = g.All(e => e.IsEnabled);

                _logger.Debug("Common privacy rule {CommonOptionId} for {Level} level -> {IsEnabled}", item.CommonOptionId,
                    level, item.IsEnabled);

                return item;
            }).ToList();
        }

        private void ReadCurrentLevel()
        {
            try
            {
                // A missing value means no profile has been selected, which maps to Unknown
                // without logging an error.
                if (!_registry.ContainsValue(_privacyProfileRegKey, SelectedLevelRegValue))
                {
                    _currentLevel = PrivacyLevel.Unknown;
                    return;
                }

                var levelRegValue = _registry.GetValue(_privacyProfileRegKey, SelectedLevelRegValue, string.Empty);
                // Enum.Parse accepts the enum name as written by SaveCurrentLevel; an unparsable
                // value falls to the catch and gives Unknown.
                var selectedLevelValue = (PrivacyLevel) Enum.Parse(typeof(PrivacyLevel), levelRegValue.ToString());

                _currentLevel = selectedLevelValue;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't read or parse privacy level, error = {Message}", e.Message);
                _currentLevel = PrivacyLevel.Unknown;
            }
        }

        private void ReadCurrentMode()
        {
            try
            {
                // Same rules as ReadCurrentLevel: a missing or unparsable value gives Unknown.
                if (!_registry.ContainsValue(_privacyProfileRegKey, SelectedModeRegValue))
                {
                    _currentMode = PrivacyProfileMode.Unknown;
                    return;
                }

                var modeRegValue = _registry.GetValue(_privacyProfileRegKey, SelectedModeRegValue, string.Empty);
                var selectedMode = (PrivacyProfileMode) Enum.Parse(typeof(PrivacyProfileMode), modeRegValue.ToString());

                _currentMode = selectedMode;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't read or parse privacy mode, error = {Message}", e.Message);
                _currentMode = PrivacyProfileMode.Unknown;
            }
        }
        
        private void SaveCurrentMode()
        {
            // The mode is kept or deleted based on the level, not the mode, so an Unknown level
            // always removes both stored values.
            if (_currentLevel == PrivacyLevel.Unknown)
            {
                _registry.DeleteValue(_privacyProfileRegKey, SelectedModeRegValue);
                return;
            }
            
            _registry.SetValue(_privacyProfileRegKey, SelectedModeRegValue, 
                _currentMode.ToString(), Microsoft.Win32.RegistryValueKind.String);
        }

        private void SaveCurrentLevel()
        {
            if (_currentLevel == PrivacyLevel.Unknown)
            {
                _registry.DeleteValue(_privacyProfileRegKey, SelectedLevelRegValue);
                return;
            }
            
            // Stored as the enum name in a string value so ReadCurrentLevel can parse it back with
            // Enum.Parse.
            _registry.SetValue(_privacyProfileRegKey, SelectedLevelRegValue,
                _currentLevel.ToString(), Microsoft.Win32.RegistryValueKind.String);
        }
    }
}
