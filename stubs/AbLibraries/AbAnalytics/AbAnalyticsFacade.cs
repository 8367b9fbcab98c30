// Stand-in for the maker's AbAnalytics library (not available). There is no analytics service: it writes
// what it was given to the log.
using AbLanguage;
using AbLog.Commons.Interfaces;
using AlbeLix.Models;
using System.Threading.Tasks;

namespace AbAnalytics
{
    public static class AbAnalyticsFacade
    {
        private static AppInformation _appInformation;
        private static string _email;
        private static string _userId;
        private static Language _language;
        private static IAbLog _log;

        public static void Compose(AppInformation appInformation, string email, string userId, Language language, IAbLog log)
        {
            _appInformation = appInformation;
            _email = email;
            _userId = userId;
            _language = language;
            _log = log;
        }

        /// <summary>
        /// Logs the application's promo tag with the user it was composed with.
        /// </summary>
        public static Task TrackPromoTag()
        {
            _log?.Info($"Analytics: promo tag '{_appInformation?.PromoTag}' of {_appInformation?.AppName} for user {_userId} ({_email}), language {_language?.SelectedLanguage?.LanguageName}");
            return Task.CompletedTask;
        }
    }
}
