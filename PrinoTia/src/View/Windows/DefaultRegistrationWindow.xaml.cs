using System.ComponentModel;
using System.Windows;

using PrinoTia.ViewModel.Interfaces;

namespace PrinoTia.View.Windows;

/// <summary>
/// Interaction logic for DefaultRegistrationWindow.xaml
/// </summary>
public partial class DefaultRegistrationWindow : Window
{
#region Constructor
	public DefaultRegistrationWindow()
	{
		InitializeComponent();

		// The host view model names the page to show in SelectedView.
		this.DataContext = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
	}
#endregion Constructor

#region Window_Closing()
	private void Window_Closing(object sender, CancelEventArgs e)
	{
		PrinoTiaVMContainer.Get<IRegistrationWindowViewModel>().Close();
	}
#endregion Window_Closing()
}
