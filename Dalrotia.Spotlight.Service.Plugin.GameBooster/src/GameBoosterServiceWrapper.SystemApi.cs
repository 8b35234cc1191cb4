using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings;
using JetBrains.Annotations;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    #region GameBooster System API

    /// <summary>
    /// Native layout with Pack = 1: there is no padding between fields, and bools are one byte each
    /// because of U1; Size should hold the marshalled size of the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct GameBoosterSettingsStruct
    {
        public int Size;
        /// <summary>
        /// Mask carries GameBoosterProcessConfigurations bits naming which of the following fields
        /// apply.
        /// </summary>
        public uint Mask;

        [MarshalAs(UnmanagedType.U1)]
        public bool RestrictUserProcesses;

        [MarshalAs(UnmanagedType.U1)]
        public bool RestrictSystemProcesses;
        public GameBoosterSwitchPowerPlan GameBoosterSwitchPowerPlanValue;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string PowerPlanName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string PowerPlanDescription;
    }

    /// <summary>
    /// Invalid parameter passed to the function.
    /// LoadLibrary Error.
    /// GetProcAddress Error.
    /// Game Booster System Level is already initialized.
    /// </summary>
    public enum GameBoosterSystemLevelInitError
    {
        /// <summary>
        /// Returned by engine initialization; None means success.
        /// </summary>
        None = 0x0,
        InvalidParameter = 0x01,
        LoadLibrary = 0x02,
        GetProcAddress = 0x03,
        AlreadyInitialized = 0x04,
        TooFewCPUCores = 0x05,
        TooManyCPUCores = 0x06,
        FirstGeneric = 0x07,
        Success = None
    }

    /// <summary>
    /// Values start at 1; zero is not a defined level.
    /// </summary>
    public enum GameBoosterEnableLevel
    {
        Off = 0x1,
        DetectionOnly = 0x2,
        On = 0x3
    }

    public enum GameBoosterInternalList
    {
        DetectionBlacklistFileNames = 0x1,
        DetectionWhitelistFileNames = 0x2,
        TamperBlacklistFileNames = 0x3,
        TamperRecursiveBlacklistFilenames = 0x4,
        LaunchersWhitelistFilenames = 0x5
    }

    /// <summary>
    /// Bits for the GameBoosterSystemLevelSettings structure mask field.
    /// Also note that various process configurations can be combined with a '|'.
    /// 
    /// RestrictUserProcesses - change process 'effiency' (on processes started by the user or user account).
    /// RestrictSystemProcesses - change process 'effiency' (on system and local service processes).
    ///
    /// SwitchPowerPlan - change the active power plan, or restore a user's saved power plan (System sets version 10 only).
    /// PowerPlanStrings - update the power plan string resources (name and description).
    /// </summary>
    [Flags]
    public enum GameBoosterProcessConfigurations : uint
    {
        /// <summary>
        /// Values are bit flags, so the native side can combine them in Mask.
        /// </summary>
        RestrictUserProcesses = 0x1,
        RestrictSystemProcesses = 0x2,
        SwitchPowerPlan = 0x4,
        PowerPlanStrings = 0x8,
        All = RestrictUserProcesses | RestrictSystemProcesses | SwitchPowerPlan | PowerPlanStrings
    }

    #endregion

    /// <summary>
    /// Supplies the delegates handed to native code.
    /// </summary>
    internal interface IGameBoosterCallbackContext
    {
        SendDataCallback GetSendDataCallback();
        LogWriteCallback GetLogWriteCallback();
    }

    internal interface IGameBoosterServiceWrapper
    {
        /// <summary>
        /// The callback delegates passed to native code must stay referenced for as long as the
        /// engine is initialized, or the garbage collector can collect them while native code still
        /// calls them.
        /// </summary>
        GameBoosterSystemLevelInitError InitializeSystemLevelEngine(IGameBoosterCallbackContext callbackContext, [NotNull] GameDetectionCallback gameDetectionCallback);
        bool NotifyUserLevelConnectionStatus(uint pid, bool connected);
        bool ReceiveDataFromUserLevel(uint pid, string data, uint size);
        bool SetConfiguration([NotNull] GameBoosterSettings settings);
        bool SetDetectionBlacklist(ISet<string> imagePaths);
        bool SetDetectionWhitelist(ISet<string> imagePaths);
        bool SetTamperBlacklist(ISet<string> imagePaths);
        bool EnableSystemLevelEngine(GameBoosterEnableLevel enableLevel);
        bool NotifyProcessCreation(uint pid, ulong creationTime, [NotNull] string imagePath, uint parentPid, ulong parentCreationTime);
        bool NotifyProcessExit(uint pid, ulong creationTime);
        ICollection<string> GetInternalList(GameBoosterInternalList listType);
        bool UninitializeSystemLevelEngine();
    }
}
