/*
 * Code-behind for a MainContentControl-derived view; its constructor only loads the markup-defined
 * content through InitializeComponent.
 */
namespace Dalrotia.Spotlight.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using UI.Styles.Controls;

    /// <summary>
    /// Interaction logic for MainContentView.xaml
    /// </summary>
    public partial class MainContentView : MainContentControl
    {
        public MainContentView()
        {
            this.InitializeComponent();
        }
    }
}
