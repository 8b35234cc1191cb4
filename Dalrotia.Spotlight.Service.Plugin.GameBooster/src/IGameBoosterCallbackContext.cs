/*
 * Declares the native engine's function signatures as delegates, along with the callbacks and
 * enums the engine uses. The engine exports use the Cdecl convention. SendDataCallback,
 * LogWriteCallback and GameDetectionCallback are StdCall functions the engine calls back into. The
 * IntPtr context given to InitializeSystemLevelEngine comes back as the first argument of each
 * callback, and every string crosses the boundary as a UTF-16 pointer.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    #region Callback Delegates introduced at system level
    // OptimizationState: Process Status provided by external library to track the status of game process
    //                    which is going to run
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate GameBoosterSystemLevelInitError InitializeSystemLevelEngine(
            SendDataCallback sendDataCallback,
            LogWriteCallback logWriteCallback,
            GameDetectionCallback gameDetectionCallback,
            System.IntPtr callbackContext,
            [MarshalAs(UnmanagedType.LPWStr)] string lockFileName);

    /// <summary>
    /// Counterpart of InitializeSystemLevelEngine; it takes and returns nothing, so no result is
    /// read back.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UninitializeSystemLevelEngine();

    /// <summary>
    /// The other exports of the native engine, Cdecl like initialize; each is looked up by its
    /// delegate name.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool NotifyUserLevelConnectionStatus(uint pid, [MarshalAs(UnmanagedType.U1)] bool connected);

    /// <summary>
    /// data is a raw pointer, so the caller must place the payload in unmanaged memory and keep it
    /// valid for the duration of the call, with size passed alongside it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ReceiveDataFromUserLevel(uint pid, System.IntPtr data, uint size);

    /// <summary>
    /// The struct is passed by reference, so the engine receives a pointer to it laid out with Pack
    /// = 1 as GameBoosterSettingsStruct declares.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetConfiguration(ref GameBoosterSettingsStruct settings);

    /// <summary>
    /// count is passed separately from the array, so it has to equal the array length, and each
    /// element is marshalled as a UTF-16 string pointer; the two list setters below have the same
    /// shape.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetDetectionBlacklist(uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] imagePaths);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetDetectionWhitelist(uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] imagePaths);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool SetTamperBlacklist(uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] imagePaths);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool EnableSystemLevelEngine(GameBoosterEnableLevel enableLevel);

    /// <summary>
    /// A process is identified by the pair of pid and creation time, since Windows can reuse a pid;
    /// NotifyProcessExit takes the same pair.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool NotifyProcessCreation(uint pid, ulong creationTime, [MarshalAs(UnmanagedType.LPWStr)] string imagePath, uint parentPid, ulong parentCreationTime);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool NotifyProcessExit(uint pid, ulong creationTime);

    /// <summary>
    /// Called first with a zero buffer to learn the size in bytes, then with a buffer of that size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool GetInternalList(GameBoosterInternalList listType, ref uint bufferSize, System.IntPtr buffer);

    /// <summary>
    /// Lets the engine hand data for user-level process pid to managed code; data and size describe
    /// raw memory, and the bool result goes back as a four-byte BOOL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate bool SendDataCallback(
            System.IntPtr context,
            uint pid,
            System.IntPtr data,
            uint size
            );

    /// <summary>
    /// logMessage is copied into a managed string during marshalling, so the handler need not hold
    /// the native pointer after returning.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogWriteCallback(
            System.IntPtr context,
            [MarshalAs(UnmanagedType.LPWStr)] string logMessage,
            GameBoosterLogVerbosity verbosity
            );

    /// <summary>
    /// Values start at 1, so 0 matches no named level.
    /// </summary>
    public enum GameBoosterLogVerbosity
    {
        Error = 0x1,
        Warning = 0x2,
        Info = 0x3
    }

    /// <summary>
    /// These values arrive as the optimizationState argument of GameDetectionCallback.
    /// </summary>
    public enum GameBoosterGameOptimizationState
    {
        Start = 0x1,
        Active = 0x2,
        Inactive = 0x3,
        Exit = 0x4
    }

    /// <summary>
    /// A delegate instance handed to native code must stay referenced from managed code for as long
    /// as the engine may call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void GameDetectionCallback(
            System.IntPtr context,
            GameBoosterGameOptimizationState optimizationState,
            uint pid,
            ulong creatingTime,
            [MarshalAs(UnmanagedType.LPWStr)] string imagePath,
            [MarshalAs(UnmanagedType.LPWStr)] string gameTitle
            );

    #endregion
}
