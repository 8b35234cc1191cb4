using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.Services
{
	/// <summary>
	/// Simulated miner client that keeps its "FeatureOn" and "Registered" flags in the plugins
	/// registry section and reports everything else through timed background tasks.
	/// </summary>
	public class CryptoMinerServiceClientMock
		: ClientBaseService, ICryptoMinerServiceClient
	{
		private readonly IRegistryServiceClient _registryService;

		public event EventHandler<DefaultArgs> ServiceInitialized;

		public event EventHandler<DefaultArgs> RegisterCompleted;

		public event EventHandler<CryptoMinerStateChangedArgs> StateChanged;

		public event EventHandler<CryptoGetStatusResponseArgs> StatusResponse;

		private CryptoMiningState State
		{
			get => _state;
			set
			{
				// Raises StateChanged only on a real change, so assigning the current state again
				// notifies nobody.
				if (_state != value)
				{
					_state = value;
					StateChanged?.Invoke(this, new CryptoMinerStateChangedArgs
					{
						State = _state
					});
				}
			}
		}

		private double _balance = 0.0001;

		private CryptoMiningState _state;
		private bool _firstMiningStatusRequest = true;
		private int _elapsedSeconds;

		public CryptoMinerServiceClientMock(
			IClientCommunicationService communicationService,
			IRegistryServiceClient registryService)
			: base(communicationService)
		{
			_registryService = registryService;

			// Runs before any handler can subscribe, so this first state change reaches no
			// listener.
			State = ReadSetting("FeatureOn") == "true" ? CryptoMiningState.Starting : CryptoMiningState.OffRegistered;

			// Mining resumes at startup only when the device is registered and the feature is on.
			if (ReadSetting("Registered") == "true" && State != CryptoMiningState.OffRegistered)
			{
				StartMining();
			}

			// Fires about one second after construction so subscribers attached after the
			// constructor still receive it.
			Task.Run(() =>
			{
				Thread.Sleep(1000);
				ServiceInitialized?.Invoke(this, new DefaultArgs());
			});
		}

		#region ICryptoMinerServiceBase Members

		public DefaultResponse<bool> IsAvailable()
		{
			return new DefaultResponse<bool>(true);
		}

		#endregion
		#region ICryptoMinerServiceClient Members

		public DefaultResponse RegisterDevice()
		{
			// Registration switches the feature off first; mining then runs after the one-second
			// delay without changing State, so it only begins once something moves State to
			// Starting.
			WriteSetting("FeatureOn", false.ToString());

			Task.Run(() =>
			{
				Thread.Sleep(1000);
				WriteSetting("Registered", true.ToString());
				RegisterCompleted?.Invoke(this, new DefaultArgs());
				StartMining();
			});

			return new DefaultResponse { Response = EResponse.Success };
		}

		public DefaultResponse TurnOnOff(CryptoMinerTurnOnOffArgs args)
		{
			var isOn = State != CryptoMiningState.OffRegistered;
			// A request that matches the current on/off state is ignored, yet Success is still
			// returned.
			if (args.On != isOn)
			{
				WriteSetting("FeatureOn", args.On.ToString());

				Task.Run(() =>
				{
					// Flips State as it stands when the task runs, not as args.On requests.
					if (State == CryptoMiningState.OffRegistered)
					{
						State = CryptoMiningState.Starting;
						StartMining();
					}
					else
					{
						State = CryptoMiningState.OffRegistered;
					}
				});
			}

			return new DefaultResponse { Response = EResponse.Success };
		}

		public DefaultResponse<bool> IsSupported()
		{
			return new DefaultResponse<bool>(true);
		}

		public DefaultResponse<bool> IsRegistered()
		{
			return new DefaultResponse<bool>(ReadSetting("Registered") == "true");
		}

		public DefaultResponse<bool> IsEnabled()
		{
			return new DefaultResponse<bool>(ReadSetting("FeatureOn") == "true");
		}

		public DefaultResponse<bool> IsRemovingActivated()
		{
			return new DefaultResponse<bool>(true);
		}

		public DefaultResponse GetStatus(CryptoGetStatusArgs args)
		{
			// The reply comes through StatusResponse about one second later; the returned Success
			// only means the request was accepted.
			Task.Run(() =>
			{
				var rnd = new Random();
				Thread.Sleep(1000);

				StatusResponse?.Invoke(
					this,
					new CryptoGetStatusResponseArgs
					{
						State = State,
						Balance = _balance,
						GpuName = "Emulated card",
						ExchangeRate = 2126,
						HashRate = (_firstMiningStatusRequest || State != CryptoMiningState.On) ? 0 : rnd.Next(5000000, 50000000),
						HashValue = 0.0000000005,
						IsRemoving = true
					});

				if (State == CryptoMiningState.On)
				{
					_firstMiningStatusRequest = false;
				}
			});

			return new DefaultResponse { Response = EResponse.Success };
		}

		public DefaultResponse<EmulationModes> GetEmulationModes()
		{
			return new DefaultResponse<EmulationModes>
			{
				Response = EResponse.Success,
				Data = int.TryParse(ReadSetting("EmulationMode"), out var emulationMode)
					? (EmulationModes)emulationMode
					: EmulationModes.Default
			};
		}

		#endregion

		protected override Type HostServiceType => typeof(ICryptoMinerServiceHost);

		/// <summary>
		/// Each call starts another loop; loops end only when they see OffRegistered on a
		/// one-second tick.
		/// </summary>
		private void StartMining()
		{
			Task.Run(() =>
			{
				if (State == CryptoMiningState.Starting)
				{
					Thread.Sleep(1000);
					State = CryptoMiningState.On;
				}

				while (true)
				{
					Thread.Sleep(1000);
					if (State == CryptoMiningState.On)
					{
						// Balance grows by 0.0001 per second while On, so 0.0001 becomes 0.0046
						// after 45 seconds.
						_balance += 0.0001;
					}

					if (State == CryptoMiningState.OffRegistered)
					{
						break;
					}

					// Every 45 ticks the state toggles between On and Starting; with two loops
					// running the shared counter advances twice per second.
					if (++_elapsedSeconds % 45 == 0)
					{
						State = State == CryptoMiningState.On ? CryptoMiningState.Starting : CryptoMiningState.On;
					}
				}
			});
		}

		private string ReadSetting(string settingName)
		{
			var response = _registryService.GetValue(new RegistryValueArgs
			{
				Key = string.Format(@"{0}\{1}", ProductDefinitions.RegKey, Settings.SettingsSections.Plugins),
				ValueName = settingName
			});

			// Values come back lower-cased so comparisons with "true" match the "True" written by
			// bool.ToString().
			if (response.Response == EResponse.Success && response.Data is string valueString)
			{
				return valueString.ToLower();
			}

			// A missing, non-string or failed value reads as empty, which every caller treats as
			// false.
			return string.Empty;
		}

		private void WriteSetting(string settingName, string value)
		{
			_registryService.SetValue(new RegistrySetValueArgs
			{
				Key = string.Format(@"{0}\{1}", ProductDefinitions.RegKey, Settings.SettingsSections.Plugins),
				ValueName = settingName,
				ValueData = value
			});
		}
	}
}
