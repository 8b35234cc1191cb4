/*
 * Beta information tab with two commands, each built once in the constructor, that open fixed
 * Facebook pages through IProductUrlManager.OpenCustom: a beta group page and the policies center.
 */
#nullable disable
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

using System.Windows.Input;

using ViewModels.Helper;
using UI.ViewModels.Helper;
using Prism.Commands;

using System;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

[ExportEx]
public sealed class BetaInformationTabViewModel : ViewModel
{
    public ICommand OpenFacebookGroupCmd { get; }

    public ICommand OpenFacebookTermsCmd { get; }

    public BetaInformationTabViewModel(IProductUrlManager urlManager)
    {
        this.OpenFacebookGroupCmd = new DelegateCommand(() => urlManager.OpenCustom(new Uri("https://www.facebook.com/groups/example.windows.beta")));
        this.OpenFacebookTermsCmd = new DelegateCommand(() => urlManager.OpenCustom(new Uri("https://www.facebook.com/policies_center/")));
    }
}
