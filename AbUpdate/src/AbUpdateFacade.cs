/*
 * Resolves where update downloads go: a "Download" folder under the launcher path, or under the
 * application path when the launcher lookup returns null. It also exposes the update token and
 * remote host as static strings.
 */
using AlbeLix.Helper;
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using System.IO;

// ReSharper disable once CheckNamespace
namespace AbUpdate
{
    public static class AbUpdateFacade
    {
        public static string GetDownloadDirectory(
            AppInformation appInformation,
            IAbLog? log = null)
        {
            var path = ApplicationPathHelper.GetAbLauncherPath(appInformation, false, log);
            path ??= ApplicationPathHelper.GetApplicationPath();

            return Path.Combine(path, "Download");
        }

        public static string UpdateToken = "<UPDATE_TOKEN>";

        public static string RemoteUpdateHost = "https://updates.example/v1";
    }
}
