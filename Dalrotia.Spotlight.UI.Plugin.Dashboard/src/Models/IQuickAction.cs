/*
 * Describes a quick action: id, icon id, command and external flag are fixed, while title,
 * description, command label and error state arrive as feeds.
 */
using System;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    public interface IQuickAction
    {
        string Id { get; }

        IObservable<ILabel> TitleFeed { get; }

        IObservable<ILabel> DescriptionFeed { get; }

        IObservable<ILabel> CommandFeed { get; }

        string IconId { get; }

        ICommand Command { get; }

        bool IsExternal { get; }

        IObservable<bool> HasErrorFeed { get; }
    }
}
