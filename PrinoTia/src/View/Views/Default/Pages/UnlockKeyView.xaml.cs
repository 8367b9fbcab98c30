/*
 * Code-behind for the unlock key page, which takes its IUnlockKeyViewModel from
 * PrinoTiaVMContainer at construction and rebinds to any one the container later reports as added.
 */
using System.Windows.Controls;

using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.View.Views.Default.Pages;

/// <summary>
/// Interaction logic for UnlockKeyView.xaml
/// </summary>
public partial class UnlockKeyView : UserControl
{
#region Constructor
	public UnlockKeyView()
	{
		InitializeComponent();

		this.DataContext = PrinoTiaVMContainer.Get<IUnlockKeyViewModel>();

		PrinoTiaVMContainer.RegisterForChanges<IUnlockKeyViewModel>(ViewModelChanged);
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
				// Removal leaves the last bound view model as DataContext.
				break;
		}
	}
#endregion ViewModelChanged()
}
