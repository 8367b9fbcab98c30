using System.ComponentModel;
using System.Windows;

using PrinoTia.ViewModel.Interfaces;

namespace PrinoTia.View.Windows.MelvaLio;

/// <summary>
/// Interaction logic for DorvalorRegistrationWindow.xaml
/// </summary>
public partial class DorvalorRegistrationWindow : Window
{
#region Constructor
	public DorvalorRegistrationWindow()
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
