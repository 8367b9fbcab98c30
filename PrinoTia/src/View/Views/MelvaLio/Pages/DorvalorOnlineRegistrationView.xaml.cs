/*
 * Code-behind for the MelvaLio edition's online registration page; it binds to the
 * IOnlineRegistrationViewModel from PrinoTiaVMContainer, rebinds when a new one is added and puts
 * focus on the first-name box after loading.
 */
using System.Windows;
using System.Windows.Controls;

using AlbeLix.Helper;

using PrinoTia.View.Views.Default.Pages;
using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.View.Views.MelvaLio.Pages;

/// <summary>
/// Interaction logic for DorvalorOnlineRegistrationView.xaml
/// </summary>
public partial class DorvalorOnlineRegistrationView : UserControl
{
#region Constructor
	public DorvalorOnlineRegistrationView()
	{
		InitializeComponent();

		// Design-time instances skip the container, leaving DataContext unset.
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
		// Exceptions from Focus are swallowed so the Loaded handler never throws.
		try
		{
			FirstNameTextBox.Focus();
		}
		catch
		{ }
	}
#endregion UserControl_Loaded()
}
