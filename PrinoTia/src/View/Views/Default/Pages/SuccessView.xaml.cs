/*
 * Code-behind for the success page: binds to the ISuccessViewModel held by PrinoTiaVMContainer and
 * switches DataContext to each one the container later reports as added.
 */
using System.Windows.Controls;

using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.View.Views.Default.Pages;

/// <summary>
/// Interaction logic for SuccessView.xaml
/// </summary>
public partial class SuccessView : UserControl
{
#region Constructor
	public SuccessView()
	{
		InitializeComponent();

		this.DataContext = PrinoTiaVMContainer.Get<ISuccessViewModel>();

		// Later additions replace the context set above; removals leave it unchanged.
		PrinoTiaVMContainer.RegisterForChanges<ISuccessViewModel>(ViewModelChanged);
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
