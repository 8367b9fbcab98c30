/*
 * Builds the registration view model and the online registration view model for a PrinoTiaTypeEnum
 * edition, constructing a new instance on each call and handing every argument straight to the
 * chosen constructor. The two methods treat MelvaLio differently: it gets its own Dorvalor
 * registration view model but the default online registration view model. Unlisted values fall
 * back to the default types in both.
 */
using System.Globalization;

using AlbeLix.Models;

using AbLanguage.Interface;

using AbLog.Commons.Interfaces;

using PrinoTia.Model.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers.Interfaces;

using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;

using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.Default;
using PrinoTia.ViewModel.ViewModels.Default.Pages;
using PrinoTia.ViewModel.ViewModels.License;
using PrinoTia.ViewModel.ViewModels.License.Pages;
using PrinoTia.ViewModel.ViewModels.MelvaLio;

namespace PrinoTia.ViewModel.Factories;

public static class RegistrationViewModelFactory
{
    /// <summary>
    /// Arguments reach every constructor in the order appInformation, log, mediator, registration,
    /// which differs from the order the online method takes, so a signature change has to be
    /// checked in each case.
    /// </summary>
    public static IRegistrationViewModel GetNewRegistrationViewModel(PrinoTiaTypeEnum registrationType, AppInformation appInformation, IAbLog log, IMediator mediator, IRegistrationManager registration)
    {
        switch (registrationType)
        {
            case PrinoTiaTypeEnum.Default:
                return new RegistrationViewModel(appInformation, log, mediator, registration);
            case PrinoTiaTypeEnum.License:
                return new LicenseRegistrationViewModel(appInformation, log, mediator, registration);
            // MelvaLio pairs with DorvalorRegistrationViewModel here, as the window factory pairs
            // it with DorvalorRegistrationWindowViewModel.
            case PrinoTiaTypeEnum.MelvaLio:
                return new DorvalorRegistrationViewModel(appInformation, log, mediator, registration);
            // Unlisted values behave like Default.
            default:
                return new RegistrationViewModel(appInformation, log, mediator, registration);
        }
    }
    /// <summary>
    /// Only Default and License have a matching case. MelvaLio and every other value fall through to
    /// the line after the switch.
    /// </summary>
    public static IOnlineRegistrationViewModel GetNewOnlineRegistrationViewModel(PrinoTiaTypeEnum registrationType, IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider, IMediator mediator, IAbLog log, AppInformation appInformation, CultureInfo cultureInfo, ILanguage language)
    {
        // Only the online view models receive cultureInfo and language.
        switch (registrationType)
        {
            case PrinoTiaTypeEnum.Default:
                return new OnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, cultureInfo, language);
            case PrinoTiaTypeEnum.License:
                return new LicenseOnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, cultureInfo, language);
        }
        // Reached for MelvaLio and any unlisted value, so each of these editions gets the default
        // online registration view model.
        return new OnlineRegistrationViewModel(registrationManager, emailValidationProvider, mediator, log, appInformation, cultureInfo, language);
    }
}
