/*
 * Answer of an update check: whether an update exists, its version, address and install type.
 */
using AbUpdate.Model.Enums;
using System;

namespace AbUpdate.Model.Models
{
    public class UpdateCheckResult
    {
        public bool IsUpdateAvailable { get; set; }

        public double UpdateVersion { get; set; }

        public Uri UpdateUri { get; set; }

        public UpdateType UpdateType { get; set; }
    }
}
