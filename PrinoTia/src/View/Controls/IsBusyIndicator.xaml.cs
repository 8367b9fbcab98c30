using System.Windows.Controls;

namespace PrinoTia.View.Controls;

/// <summary>
/// Interaction logic for IsBusyIndicator.xaml
/// </summary>
public partial class IsBusyIndicator : UserControl
{
#region Constructor
    /// <summary>
    /// A markup-only control; the constructor only loads its XAML.
    /// </summary>
    public IsBusyIndicator()
    {
        InitializeComponent();
    }
#endregion Constructor
}
