/*
 * The texts, titles and feature states that LicenseScreenViewModel and TrialRunningScreenViewModel
 * derive from the days left are checked. Each is compared with the Language translation of the
 * expected key, formatted with the same day count, so the tests hold whatever the wording of the
 * language is.
 */
using AbLanguage;
using AlbeLix.Models;
using MinoDor.Model.Enums;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.TrialScreen;
using MinoDor.ViewModel.ViewModels;
using Xunit;

namespace HackCheck.Tests.MinoDor
{
    /// <summary>
    /// The screens' texts by the days left. An override price keeps the screens from asking the
    /// pricing server.
    /// </summary>
    public class ScreenViewModelTests
    {
        private static readonly AppInformation _hackCheck = new AppInformation { AppId = 42, AppName = "HackCheck", Title = "HackCheck", PromoTag = "hackcheck" };

        /// <summary>
        /// At 0 days the license counts as expired and has its own day text. At 1 day the singular
        /// text is used and at 7 days the plural, both under the expires-soon title.
        /// </summary>
        [Theory]
        [InlineData(0, "MinoDor.LicenseScreen.NoRemainingDays", "MinoDor.LicenseScreen.LicenseExpired")]
        [InlineData(1, "MinoDor.LicenseScreen.RemainingDay", "MinoDor.LicenseScreen.LicenseExpiresSoon")]
        [InlineData(7, "MinoDor.LicenseScreen.RemainingDays", "MinoDor.LicenseScreen.LicenseExpiresSoon")]
        public void LicenseScreenTextsFollowTheDaysLeft(int daysLeft, string daysLeftKey, string titleKey)
        {
            var language = new Language();
            var viewModel = new LicenseScreenViewModel(new LicenseScreenParameter { AppInformation = _hackCheck, Language = language, OverridePrice = 19.95, DaysLeft = daysLeft });

            // The expected text is the translation with the day count filled in by string.Format,
            // just as the view model is expected to build it.
            Assert.Equal(string.Format(language.GetTranslation(daysLeftKey), daysLeft), viewModel.DaysLeftText);
            Assert.Equal(language.GetTranslation(titleKey), viewModel.Title);
        }

        /// <summary>
        /// With 15 of 30 days left, the features stay active and the template text is shown. At 0
        /// they become inactive and the expired text is shown.
        /// </summary>
        [Theory]
        [InlineData(15, "MinoDor.TrialScreen.RemainingDaysTemplate", TrialFeatureState.Active)]
        [InlineData(0, "MinoDor.TrialScreen.Expired", TrialFeatureState.Inactive)]
        public void TrialScreenTextsFollowTheDaysLeft(int daysLeft, string daysLeftKey, TrialFeatureState featureState)
        {
            var language = new Language();
            var viewModel = new TrialRunningScreenViewModel(new TrialScreenParameter { AppInformation = _hackCheck, Language = language, OverridePrice = 19.95, MaxDays = 30, DaysLeft = daysLeft });

            // string.Format ignores the extra day count when the expired text has no placeholder,
            // so one check serves both cases.
            Assert.Equal(string.Format(language.GetTranslation(daysLeftKey), daysLeft), viewModel.DaysLeftText);
            Assert.Equal(featureState, viewModel.FeatureState);
        }
    }
}
