/*
 * Code-behind for the page shown while waiting for activation; it binds to the
 * IWaitingForActivationViewModel from PrinoTiaVMContainer and rebinds whenever the container
 * reports a new one added.
 */
using System.Windows.Controls;

using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.View.Views.Default.Pages;

/// <summary>
/// Interaction logic for WaitingForActivationView.xaml
/// </summary>
public partial class WaitingForActivationView : UserControl
{
#region Constructor
	public WaitingForActivationView()
	{
		InitializeComponent();

		this.DataContext = PrinoTiaVMContainer.Get<IWaitingForActivationViewModel>();

		// Subscribed after the initial Get; on Removed the handler leaves DataContext as it was.
		PrinoTiaVMContainer.RegisterForChanges<IWaitingForActivationViewModel>(ViewModelChanged);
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
}
