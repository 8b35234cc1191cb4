/*
 * Keeps a database table of switched-off antivirus modules and turns each one back on at a
 * scheduled UTC time or, when its time is DateTime.MinValue, at the next session change. Rows are
 * keyed by the module's enum value, so adding a module again replaces its row. A single
 * sleep-resistant timer is armed for the earliest scheduled row; on each tick it re-enables the
 * modules that are due and re-arms itself. Module status is read and written only through the
 * GetStatus and SetStatus events, so without a GetStatus subscriber nothing is turned on.
 */
using System;
using System.Linq;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Service.Core.Timer;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    [ExportEx(typeof(IAntivirusModuleEnableTimer))]
    public class AntivirusModuleEnableTimer : IAntivirusModuleEnableTimer
    {
        private const string DbTableNameSnoozedModules = "SnoozedAvModules";

        private readonly IDatabaseService _databaseService;

        private readonly ISleepResistantTimer _sleepResistantTimer;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusModuleEnableTimer>(Component.Antivirus);

        public AntivirusModuleEnableTimer(IDatabaseService databaseService, ISleepResistantTimer sleepResistantTimer)
        {
            _databaseService = databaseService;
            _sleepResistantTimer = sleepResistantTimer;

            // Due rows are removed first, so SetupTimer then arms for the next earliest time or
            // leaves the timer stopped.
            _sleepResistantTimer.Elapsed += (sender, args) =>
            {
                TurnOnModuleAfterElapsedTime();
                SetupTimer();
            };
        }

        public event SetStatusEventHandler SetStatus;

        public event GetStatusEventHandler GetStatus;

        public void Add(AntivirusModule module, TimeSpan turnOffDuration)
        {
            // TimeSpan.MinValue means restore at the next session change; it is stored as
            // DateTime.MinValue and the timer is not re-armed.
            if (turnOffDuration == TimeSpan.MinValue)
            {
                _databaseService.UpdateOrInsert(DbTableNameSnoozedModules, new DeactivatedModule
                {
                    Id = (int) module, 
                    Module = module, 
                    TurnOnDateTime = DateTime.MinValue
                });
                _logger.Verbose("Adding new logon entry for {Module} to DB", module);
                return;
            }
            
            _databaseService.UpdateOrInsert(DbTableNameSnoozedModules, new DeactivatedModule
            {
                Id = (int) module, 
                Module = module, 
                TurnOnDateTime = DateTime.UtcNow + turnOffDuration
            });
            _logger.Verbose("Adding new scheduled entry for {Module} to DB", module);

            SetupTimer();
        }

        public void Remove(AntivirusModule module)
        {
            _logger.Verbose("Removing all {Module} entries from DB", module);
            // Matches by module, so scheduled and session rows are removed alike; the timer keeps
            // running and, if it fires with nothing due, it just re-arms from the rows that
            // remain.
            if (!_databaseService.Delete<DeactivatedModule>(DbTableNameSnoozedModules, i => i.Module == module))
                _logger.Verbose("Cannot delete {Module} entries from DB", module);
        }

        public void Start()
        {
            SessionChanged();
            SetupTimer();
        }

        public void Stop()
        {
            _sleepResistantTimer.Stop();
        }

        public void SessionChanged()
        {
            var list = _databaseService.GetCollection<DeactivatedModule>(DbTableNameSnoozedModules);
            if (list.Any())
                _logger.Verbose("Turning on modules after session change");
            
            foreach (var entry in list)
            {
                // Skips only scheduled rows whose time is still ahead; session rows and scheduled
                // rows whose time has already passed are turned on now.
                if (entry.TurnOnDateTime != DateTime.MinValue &&
                    entry.TurnOnDateTime.ToUniversalTime() - DateTime.UtcNow >= TimeSpan.Zero)
                    continue;

                TurnOnModule(entry);
            }
        }

        private void TurnOnModuleAfterElapsedTime()
        {
            var list = _databaseService.GetCollection<DeactivatedModule>(DbTableNameSnoozedModules);
            if (list.Any())
                _logger.Verbose("Turning on modules after elapsed time");
            
            foreach (var entry in list)
            {
                // Handles only scheduled rows whose time has passed; session rows wait for
                // SessionChanged.
                if (entry.TurnOnDateTime != DateTime.MinValue &&
                    entry.TurnOnDateTime.ToUniversalTime() - DateTime.UtcNow < TimeSpan.Zero)
                {
                    TurnOnModule(entry);
                }
            }
        }

        private void TurnOnModule(DeactivatedModule deactivatedModule)
        {
            var response = GetStatus?.Invoke(this, new GetStatusArgs {Module = deactivatedModule.Module});
            
            // The row is kept, so a scheduled row is retried on the next pass, which SetupTimer
            // sets one second out because its time has passed.
            if (response == null)
            {
                _logger.Warning("Cannot turn on module {Module} because its status is unknown", deactivatedModule.Module);
                return;
            }
            _logger.Verbose("Turning on module {Module} (Current status: {Status}) with id {Id}", deactivatedModule.Module, response.Status, deactivatedModule.Id);

            if (!_databaseService.Delete<DeactivatedModule>(DbTableNameSnoozedModules, i => i.Id == deactivatedModule.Id))
                _logger.Verbose("Cannot delete entry {Id} from DB", deactivatedModule.Id);

            // IpProtection is never switched on here, and a module that is already enabled is left
            // as is; both still lose their row above.
            if (response.Status != AntivirusModuleStatus.Enabled && deactivatedModule.Module != AntivirusModule.IpProtection)
            {
                SetStatus?.Invoke(this, new SetStatusArgs
                {
                    Module = deactivatedModule.Module, 
                    Status = AntivirusModuleStatus.Enabled,
                    Source = AntivirusActionSource.ApplicationTimer
                });    
            }
        }

        private void SetupTimer()
        {
            // A non-default Interval is taken as a sign that the timer was started, so it is
            // stopped before being re-armed.
            if (_sleepResistantTimer.Interval != default(TimeSpan))
                _sleepResistantTimer.Stop();

            var collection = _databaseService.GetCollection<DeactivatedModule>(DbTableNameSnoozedModules);
            
            // All is also true for an empty table, so with no rows the timer stays stopped.
            if (collection.All(i => i.TurnOnDateTime == DateTime.MinValue))
            {
                _logger.Verbose("No more modules to modules to turn on after time, stopping timer");
                return;
            }

            var toDevice = collection
                .Where(i => i.TurnOnDateTime != DateTime.MinValue)
                .Min(i => i.TurnOnDateTime);

            var time = toDevice.ToUniversalTime() - DateTime.UtcNow;
            // A time already past becomes one second, so a row due 5 seconds ago is handled on the
            // next tick instead of arming the timer with a non-positive interval.
            var interval = time <= TimeSpan.Zero ? TimeSpan.FromSeconds(1) : time;
            
            _sleepResistantTimer.Start(interval);
            _logger.Verbose("There are still modules to turn on after time, restarting timer: {Interval}", _sleepResistantTimer.Interval);
        }
    }
}
