/*
 * Maps a PrinoTiaTypeEnum edition to a new registration window and, separately, to the window view
 * model that goes with it. Both methods switch on the same value and construct a fresh instance on
 * every call, so nothing is cached or shared between calls. A caller that pairs a window with its
 * view model has to pass the same edition to both methods to get matching types.
 */
using System.Windows;

using PrinoTia.Model.Enums;

using PrinoTia.View.Windows;
using PrinoTia.View.Windows.MelvaLio;

using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.Default;
using PrinoTia.ViewModel.ViewModels.MelvaLio;

namespace PrinoTia.View.Factories;

public static class RegistrationWindowFactory
{
    public static Window GetNewRegistrationWindowInstance(PrinoTiaTypeEnum registrationType)
    {
        switch (registrationType)
        {
            case PrinoTiaTypeEnum.Default:
                return new DefaultRegistrationWindow();
            // License has its own window even though its view model is the same type as Default's.
            case PrinoTiaTypeEnum.License:
                return new LicenseRegistrationWindow();
            // MelvaLio maps to the Dorvalor window type.
            case PrinoTiaTypeEnum.MelvaLio:
                return new DorvalorRegistrationWindow();
            // Any unlisted value falls back to the Default window.
            default:
                return new DefaultRegistrationWindow();
        }
    }
    /// <summary>
    /// Default and License share one window view model type; only MelvaLio gets its own, and
    /// unlisted values get the default.
    /// </summary>
    public static IRegistrationWindowViewModel GetNewRegistrationWindowViewModel(PrinoTiaTypeEnum registrationType, IMediator mediator)
    {
        switch (registrationType)
        {
            case PrinoTiaTypeEnum.Default:
                return new RegistrationWindowViewModel(mediator);
            case PrinoTiaTypeEnum.License:
                return new RegistrationWindowViewModel(mediator);
            case PrinoTiaTypeEnum.MelvaLio:
                return new DorvalorRegistrationWindowViewModel(mediator);
            default:
                return new RegistrationWindowViewModel(mediator);
        }
    }
}
