/*
 * Event data holding a Type that is set at construction and exposed read-only.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public class ModalClosedEventArgs : System.EventArgs
    {
        public Type ViewModelType { get; }

        public ModalClosedEventArgs(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }
    }
}
