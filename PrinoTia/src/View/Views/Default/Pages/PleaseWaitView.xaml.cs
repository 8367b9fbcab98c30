/*
 * Code-behind for a wait page that only loads its XAML and sets no data context of its own.
 */
using PrinoTia.ViewModel.ViewModels.Default.Pages;
using System.Windows.Controls;

namespace PrinoTia.View.Views.Default.Pages;

/// <summary>
/// Interaction logic for PleaseWaitView.xaml
/// </summary>
public partial class PleaseWaitView : UserControl
{
#region Constructor
    public PleaseWaitView()
    {
        InitializeComponent();
    }
#endregion Constructor
}
