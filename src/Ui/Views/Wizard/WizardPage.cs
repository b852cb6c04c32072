/*
 * The wizard's data types: a route is a list of pages, and a page pairs a factory for its view
 * with navigation options, an optional error tag and a condition on the session state.
 */
using System;
using System.Collections.Generic;
using DalreTix.Ui.Views.Models;

namespace DalreTix.Ui.Views.Wizard
{
    public enum PageTags
    {
        NONE,
        ERROR_SOMETHING_WRONG,
        ERROR_NO_INTERNET_CONNECTION,
        ERROR_NO_SUBSCRIPTIONS,
    }

    public class NavOptions
    {
        public bool TitleBackVisible { get; set; }
        public bool CloseButtonEnabled { get; set; } = true;
    }

    public class WizardRoute
    {
        public IList<WizardPage> Steps { get; set; }
    }

    public class WizardPage
    {
        public Func<object> Create { get; set; }
        public NavOptions NavOptions { get; set; } = new NavOptions();
        public Func<SessionState, bool> IsApplicable { get; set; } = session => true;
        public PageTags Tag { get; set; }

        public static bool IsSupervised(SessionState session) => session.SelectedDevice.IsSuperVised;

        public static bool IsNotSupervised(SessionState session) => !session.SelectedDevice.IsSuperVised;

        public static bool IsNotSupervisedAndBackupPathSupported(SessionState session) =>
            IsNotSupervised(session) && session.SelectedDevice.CanBeSupervisedUsingBackup;

        public static bool IsNotSupervisedAndBackupPathNotSupported(SessionState session) =>
            IsNotSupervised(session) && !session.SelectedDevice.CanBeSupervisedUsingBackup;
    }
}
