/*
 * Detects whether a process is the first holder of a named mutex. An instance reports IsFirst only
 * when its constructor both created the mutex and acquired it without waiting, and Dispose
 * releases and closes it. The factory chooses between a session-local name and a Global name
 * visible across sessions, and both append VendorGuid. For example, "Updater" becomes
 * "Updater@<VendorGuid>" or "Global\Updater@<VendorGuid>".
 */
namespace Dalrotia.Spotlight.Common.Utils
{
	using System;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Threading;

	#region Using Directives

	#endregion

	internal class SingleInstanceFactory : ISingleInstanceFactory
	{
		#region Methods

		public ISingleInstance Create(string name)
		{
			return new SingleInstance(name);
		}

		public ISingleInstance CreateGlobal(string name)
		{
			return new GlobalSingleInstance(name);
		}

		#endregion
	}



	internal sealed class GlobalSingleInstance : ISingleInstance
	{
		#region Fields

		private readonly Mutex _mutex;
		private readonly bool _isFirst;
		private readonly bool _hasOwnership;

		#endregion

		public GlobalSingleInstance(string name)
		{
			// Everyone (the world SID) gets full control so processes under other accounts can
			// open the same global mutex.
			var pSec = new MutexAccessRule(
				new SecurityIdentifier(WellKnownSidType.WorldSid, null),
				MutexRights.FullControl, AccessControlType.Allow);
			var mSec = new MutexSecurity();
			mSec.AddAccessRule(pSec);
			_mutex = new Mutex(false, GetUniformName(name), out _isFirst, mSec);

			if (_isFirst)
			{
				// A zero timeout makes this a non-blocking try, attempted only when this call
				// created the mutex.
				_hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
			}
		}

		#region Properties

		/// <inheritdoc />
		public bool IsFirst => _isFirst && _hasOwnership;

		#endregion

		#region Methods

		public static string GetUniformName(string name)
		{
			return $@"Global\{name}@{SingleInstance.VendorGuid}";
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// ReleaseMutex fails unless the calling thread owns the mutex, so Dispose should run
			// on the thread that built the instance.
			if (_hasOwnership)
			{
				_mutex.ReleaseMutex();
			}

			_mutex.Dispose();
		}

		#endregion
	}



	internal sealed class SingleInstance : ISingleInstance
	{
		#region Constants

		public const string VendorGuid = "abff403a-9b56-48e6-8753-10fb19692501";

		#endregion

		#region Fields

		private readonly Mutex _mutex;
		private readonly bool _isFirst;
		private readonly bool _hasOwnership;

		#endregion

		public SingleInstance(string name)
		{
			_mutex = new Mutex(false, $"{name}@{VendorGuid}", out _isFirst);

			if (_isFirst)
			{
				_hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
			}
		}

		#region Properties

		/// <inheritdoc />
		public bool IsFirst => _isFirst && _hasOwnership;

		#endregion

		#region Methods

		/// <inheritdoc />
		public void Dispose()
		{
			if (_hasOwnership)
			{
				_mutex.ReleaseMutex();
			}

			_mutex.Dispose();
		}

		#endregion
	}
}
