using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common.WinApi.DataExchange;
using Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// Passes text messages between instances of this program with WM_COPYDATA. The receiving
    /// window is marked with a window property; Send looks for marked windows on the threads of
    /// the other instances in this session.
    /// </summary>
    public sealed class WindowMessenger : IWindowMessageSender, IWindowMessageReceiver, IDisposable
    {
        private const int WmCopyData = 0x004A;
        private const uint SendTimeoutMilliseconds = 5000;
        private const string ReceiverProperty = "Dalrotia.Spotlight.UI.MessageReceiver";

        private readonly IWinUserApi _winUserApi;
        private readonly IProcessAccess _processAccess;
        private readonly IWindowApiFacade _windowApi;
        private readonly Subject<string> _messages = new Subject<string>();

        public WindowMessenger(IWinUserApi winUserApi, IProcessAccess processAccess, IWindowApiFacade windowApi)
        {
            _winUserApi = winUserApi;
            _processAccess = processAccess;
            _windowApi = windowApi;
        }

        public void StartReceive(IWindowHandleSource source)
        {
            _windowApi.SetProperty(source.Handle, ReceiverProperty, 1);
            // WM_COPYDATA from a less elevated instance is filtered out unless allowed.
            _windowApi.AllowWindowMessage(source.Handle, WmCopyData);
            source.AddHook(OnWindowMessage);
        }

        public void Send(string message)
        {
            var current = Process.GetCurrentProcess();
            var others = _processAccess.GetProcesses(current.ProcessName + ".exe")
                                       .Where(p => p.Id != current.Id && p.IsInCurrentSession);

            foreach (var process in others)
            {
                foreach (var thread in process.Threads)
                {
                    _winUserApi.EnumThreadWindows(thread.Id, (hWnd, _) =>
                    {
                        if (_windowApi.HasProperty(hWnd, ReceiverProperty))
                        {
                            SendTo(hWnd, message);
                        }

                        return true;
                    }, IntPtr.Zero);
                }
            }
        }

        public IDisposable Subscribe(IObserver<string> observer) => _messages.Subscribe(observer);

        public void Dispose() => _messages.Dispose();

        private void SendTo(IntPtr hWnd, string message)
        {
            var data = new COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                cbData = (message.Length + 1) * 2,
                lpData = message
            };

            _winUserApi.SendMessageTimeout(hWnd, WmCopyData, IntPtr.Zero, ref data,
                SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, SendTimeoutMilliseconds, out _);
        }

        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmCopyData)
            {
                var data = Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
                handled = true;
                _messages.OnNext(data.lpData);
            }

            return IntPtr.Zero;
        }
    }
}
