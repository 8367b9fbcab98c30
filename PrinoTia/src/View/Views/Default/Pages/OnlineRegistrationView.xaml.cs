/*
 * Code-behind for the default online registration page: it binds to the
 * IOnlineRegistrationViewModel from PrinoTiaVMContainer, rebinds when a new one is added, and puts
 * focus on the first-name box once loaded.
 */
using System.Windows;
using System.Windows.Controls;

using AlbeLix.Helper;

using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.View.Views.Default.Pages;

/// <summary>
/// Interaction logic for OnlineRegistrationView.xaml
/// </summary>
public partial class OnlineRegistrationView : UserControl
{
#region Constructor
	public OnlineRegistrationView()
	{
		InitializeComponent();

		// In the designer the constructor returns before touching the container, so DataContext
		// stays unset.
		if(DebugHelper.IsDesignTime())
		{
			return;
		}

		this.DataContext = PrinoTiaVMContainer.Get<IOnlineRegistrationViewModel>();

		PrinoTiaVMContainer.RegisterForChanges<IOnlineRegistrationViewModel>(ViewModelChanged);
	}
#endregion Constructor

#region ViewModelChanged()
	private void ViewModelChanged(ViewModelEventEnum viewModelEvent, object viewModel)
	{
		switch(viewModelEvent)
		{
			case ViewModelEventEnum.Added:
				this.DataContext = viewModel;
				break;
			case ViewModelEventEnum.Removed:
				break;
		}
	}
#endregion ViewModelChanged()

#region UserControl_Loaded()
	private void UserControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Any exception from Focus is discarded so it never leaves the handler.
		try
		{
			FirstNameTextBox.Focus();
		}
		catch
		{ }
	}
#endregion UserControl_Loaded()
}
