/*
 * Flag options for showing a dialog; BlurWindow is an alias with the same value as BlurBackground.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    [Flags]
    public enum DialogDisplayOptions
    {
        None = 0,
        BlurBackground = 1,
        BlurWindow = BlurBackground,
    }
}
