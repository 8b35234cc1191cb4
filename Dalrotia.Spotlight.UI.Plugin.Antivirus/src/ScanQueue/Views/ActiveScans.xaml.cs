using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Views
{
    [ExportEx]
    internal partial class ActiveScans
    {
        public ActiveScans(ActiveScansViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
