/*
 * Shared base for the view models. It turns the view's Loaded and Unloaded events into overridable
 * hooks, exposes the application's main window, and wraps the MahApps dialogs. It also gives the
 * next-page click a default that shows an error message when HasErrors reports one. Subclasses
 * override the Internal hooks and the error methods rather than the event handlers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;

using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models
{
    public class BaseModel: ObservableObject
    {
        public void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when a view is re-added to the tree. This flag limits
            // OnViewLoadedInternal to one run per model, while Unloaded runs its hook every time.
            if (loaded) {
                return;
            }
            loaded = true;
            OnViewLoadedInternal();
        }
        protected virtual void OnViewLoadedInternal()
        {
        }

        public void OnViewUnLoaded(object sender, RoutedEventArgs e)
        {
            OnViewUnLoadedInternal();
        }
        protected virtual void OnViewUnLoadedInternal()
        {
        }

        bool loaded = false;

        public MainWindow MainWindow
        {
            get
            {
                // Null if the application's main window is not a MainWindow.
                return Application.Current.MainWindow as MainWindow;
            }
        }

        virtual public async Task<bool> HasErrors() {
            return false;
        }
        virtual public void ShowErrorMessage()
        {
        }

        protected async Task<MessageDialogResult> ShowAlert(string message, string title) {
            return await DialogManager.ShowMessageAsync((MetroWindow)MainWindow, title, message);
        }
        protected async Task<MessageDialogResult> ShowYesNoDialog(string message, string title)
        {
            var dialogSettings = new MetroDialogSettings();
            dialogSettings.AffirmativeButtonText = "Yes";
            dialogSettings.NegativeButtonText = "No";
            return await DialogManager.ShowMessageAsync((MetroWindow)MainWindow, title, message, MessageDialogStyle.AffirmativeAndNegative, dialogSettings);
        }
        protected async Task<string> ShowInputPasswordDialog(string message, string title)
        {
            var settings = new LoginDialogSettings();
            settings.ShouldHideUsername = true;
            settings.AffirmativeButtonText = "Ok";

            var loginResult = await DialogManager.ShowLoginAsync((MetroWindow)MainWindow, title, message, settings);
            return loginResult?.Password;
        }

        // call options:
        virtual public async Task<bool> OnNextPageClicked()
        {
            // Returns true when errors were found and shown, false when there were none; the base
            // HasErrors always returns false.
            if (await HasErrors())
            {
                ShowErrorMessage();
                return true;
            }
            return false;
        }

    }
}
