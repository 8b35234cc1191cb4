/*
 * Carries a ModalDialogResult plus an optional untyped data object, both fixed at construction and
 * read-only afterward.
 */
using System;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.EventArgs
{
    public class ModalDialogResultEventArgs : System.EventArgs
    {
        public ModalDialogResultEventArgs(ModalDialogResult result, object data = null)
        {
            Result = result;
            // Data defaults to null, so handlers must check it before casting.
            Data = data;
        }

        public ModalDialogResult Result { get; }

        public object Data { get; }
    }
}
