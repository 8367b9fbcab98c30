/*
 * Exposes three settings of App.Settings to the settings screen; each setter writes the value,
 * raises the change and saves the settings at once. The autostart setting also writes or deletes
 * the program's value under the user's Run key, and changes the stored setting only when that
 * succeeds.
 */
using AbLog.Commons.Interfaces;
using AlbeLix.ViewModels;
using Microsoft.Win32;
using MinoDor;
using System;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// The settings screen: what the user sets in App.Settings, saved on every change.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private const string AutoStartKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        private readonly IAbLog _log;

        public bool ShowStartNotification
        {
            get => App.Settings.ShowStartNotification;
            set
            {
                App.Settings.ShowStartNotification = value;
                InvokePropertyChanged(nameof(ShowStartNotification));
                App.Settings.Save();
            }
        }

        /// <summary>
        /// Starts the program with Windows, minimized (-autorun -minimized).
        /// </summary>
        public bool AddToAutoStart
        {
            get => App.Settings.AddToAutoStart;
            set
            {
                try
                {
                    using var key = Registry.CurrentUser.CreateSubKey(AutoStartKey);
                    // The process path is quoted so that a path with spaces stays one argument;
                    // deleting with false does not throw when the value is absent.
                    if (value)
                        key.SetValue(AbstractApplication.AppInformation.AppName, $"\"{Environment.ProcessPath}\" {AbstractApplication.AutorunParameter} {AbstractApplication.MinimizedParameter}");
                    else
                        key.DeleteValue(AbstractApplication.AppInformation.AppName, false);

                    // Stored only after the registry change worked, so that the setting and the
                    // Run key agree.
                    App.Settings.AddToAutoStart = value;
                    App.Settings.Save();
                }
                catch (Exception e)
                {
                    _log?.Error("Error while changing the autostart", e);
                }
                // Raised even after an error, so that a bound control reads back the unchanged
                // setting instead of keeping the rejected value.
                InvokePropertyChanged(nameof(AddToAutoStart));
            }
        }

        public bool IsAutomaticUpdateEnabled
        {
            get => App.Settings.IsAutomaticUpdateEnabled;
            set
            {
                App.Settings.IsAutomaticUpdateEnabled = value;
                InvokePropertyChanged(nameof(IsAutomaticUpdateEnabled));
                App.Settings.Save();
            }
        }

        public SettingsViewModel(IAbLog log, HackCheckBaseViewModel hackCheckBaseViewModel)
        {
            _log = log;
        }
    }
}
