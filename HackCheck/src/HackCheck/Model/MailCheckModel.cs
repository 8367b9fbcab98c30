/*
 * Describes one checked email address with its list of breach records and a download flag, raising
 * PropertyChanged when the address or the flag is set; AllBreachesIgnored tells whether every
 * stored breach is marked to be ignored.
 */
using HackCheck.Model.HaveIBeenPwned;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace HackCheck.Model
{
    [Obsolete]
    public class MailCheckModel : INotifyPropertyChanged
    {
        #region properties

        private bool _downloadDone;

        private string _eMail;

        public string EMail
        {
            get
            {
                return _eMail;
            }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _eMail = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Excluded from System.Text.Json serialization, so it is never stored and reads back as
        /// false after loading.
        /// </summary>
        [JsonIgnore]
        public bool DownloadDone
        {
            get
            {
                return _downloadDone;
            }

            set
            {
                _downloadDone = value;
                OnPropertyChanged();
            }
        }

        public List<HaveIBeenPwnedDto> Breaches { get; set; }

        #endregion properties

        #region constructors

        public MailCheckModel(string email)
        {
            EMail = email;
            Breaches = new List<HaveIBeenPwnedDto>();
        }

        #endregion constructors

        #region methods
        public bool AllBreachesIgnored()
        {
            // A null or empty list counts as all ignored, so an address with no breaches returns
            // true.
            if (Breaches == null || Breaches.Count == 0)
            {
                return true;
            }

            return Breaches.All(x => x.IgnoreEntry);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion methods

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
