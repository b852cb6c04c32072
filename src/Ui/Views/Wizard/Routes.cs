/*
 * Declares the wizard's page sequences as static data: a one-page sign-in route, the iOS setup
 * route, and a separate set of error pages found by tag. Each WizardPage pairs a factory that
 * builds a web view with its view model and bundled HTML page, optional navigation options, and
 * usually a condition on the session state. WizardRouter walks a route in array order and shows a
 * page only when its condition holds. That lets one list cover supervised and unsupervised devices
 * and both backup paths.
 */
using System.Windows.Controls;

using DalreTix.Ui.Views.Base;
using DalreTix.Ui.Views.Models;
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Models.iOS;
using DalreTix.Os;

namespace DalreTix.Ui.Views.Wizard
{
    /// <summary>
    /// Holds no state beyond these fields. WizardRouter starts on Common and searches ErrorPages by
    /// tag, and the sign-in view model moves the router to Ios.
    /// </summary>
    public static class Routes
    {
        /// <summary>
        /// The router's starting route. Its only page is the sign-in view, which is not a web view,
        /// and LoginViewModel switches to Ios once the token check returns a result.
        /// </summary>
        public static WizardRoute Common = new WizardRoute()
        {
            Steps = new WizardPage[]
            {
                new WizardPage {
                    // Pages store a factory, not a view, so nothing is built while the static
                    // fields initialize. Each call to Create yields a new view and view model, so
                    // a page created twice starts from fresh state.
                    Create = () => new LoginView()
                },
            }
        };

        /// <summary>
        /// Conditions are tested in array order and split this list into paths. Every unsupervised
        /// device gets the turn-off-settings and who-uses pages, plus turn-off-Find-My when it is
        /// on. Without backup path support it also gets before-we-begin, contacts, backup, erase,
        /// the ios27 progress page and finish-setup. With support it gets disable-encryption when
        /// encrypted, the ios26 progress page and follow-the-instructions. A supervised device gets
        /// only already-supervised. The first two and last three pages set no condition, and both
        /// progress pages hide back and disable close.
        /// </summary>
        public static WizardRoute Ios = new WizardRoute()
        {
            Steps = new WizardPage[]
            {
                new WizardPage
                {
                    // This first step downloads the device tools, shows progress and moves on by
                    // itself. Worked example for an unsupervised device whose backup path is not
                    // supported, with Find My off: getting ready, device list, before we begin,
                    // contacts, backup, turn off two settings, who uses, erase, ios27 progress,
                    // finish setup, then download, install and setup complete. In the &&
                    // conditions the device flags are read only after the session check passes, so
                    // SelectedDevice is not touched for a supervised device.
                    Create = () => new DefaultWebView(new GettingSupervisorReadyViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("getting_app_ready"),
                        ContinueTitle = ""
                    }))
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new DeviceListViewModelIOS(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_device_list")
                    }))
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_before_we_begin"),
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_where_are_your_contacts_kept"),
                        ContinueTitle = "Ready to back up",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_backup_the_device"),
                        ContinueTitle = "The backup is done",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_turn_off_two_more_settings"),
                        ContinueTitle = "Next",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervised(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DisableBackupEncryptionViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_disable_encryption"),
                        ContinueTitle = "Disable encryption",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathSupported(session) && session.SelectedDevice.IsEncrypted
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DisableFindMyIPhoneViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_turn_off_find_my"),
                        ContinueTitle = "Find My Is Disabled",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervised(session) && session.SelectedDevice.IsFindMyEnabled,
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new WhoUsesDeviceViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_who_uses_this_device"),
                        ContinueTitle = "Register device",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervised(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = true },
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_this_will_erase_the_device"),
                        ContinueTitle = "Erase and supervise",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session),
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = false, CloseButtonEnabled = false },
                    Create = () => new DefaultWebView(new SupervisingIos27ProgressViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios27_supervising_progress"),
                        ContinueTitle = "",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session)
                },
                new WizardPage
                {
                    NavOptions = new NavOptions { TitleBackVisible = false, CloseButtonEnabled = false },
                    Create = () => new DefaultWebView(new SupervisingIos26ProgressViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios26_supervising_progress"),
                        ContinueTitle = "",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathSupported(session)
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_finish_setup_your_device"),
                        ContinueTitle = "The device is set up",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathNotSupported(session)
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_follow_the_instructions_on_the_phone"),
                        ContinueTitle = "Next",
                    })),
                    IsApplicable = session => WizardPage.IsNotSupervisedAndBackupPathSupported(session)
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new AlreadySupervisedViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_already_supervised"),
                        ContinueTitle = "Install the filtering profile",
                    })),
                    IsApplicable = session => WizardPage.IsSupervised(session),
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_download_filtering_profile"),
                        ContinueTitle = "The profile has downloaded",
                    })),
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new DefaultWebViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_install_filtering_profile"),
                        ContinueTitle = "The profile is installed",
                    })),
                },
                new WizardPage
                {
                    Create = () => new DefaultWebView(new SummaryViewModel(new WebViewModelConfig {
                        PageSource = AppEnvironment.GetHtmlPath("ios_setup_complete"),
                        ContinueTitle = "Supervise another device",
                        BackButtonVisible = true,
                    })),
                },
            }
        };


        /// <summary>
        /// Kept outside any route, so NextPage and PreviousPage never step onto them.
        /// WizardRouter.ErrorPage returns the first entry whose Tag matches, and view models pass
        /// these same PageTags values to MainWindow.ShowErrorPage.
        /// </summary>
        public static WizardPage[] ErrorPages = new WizardPage[]
        {
            new WizardPage
            {
                // Each tag appears once, which matters because lookup takes the first match. Only
                // this page shows text from the session (MessageText and ErrorDetails); the other
                // two offer a retry or the My Filters page.
                Tag = PageTags.ERROR_SOMETHING_WRONG,
                Create = () => new DefaultWebView(new SomethingWentWrongViewModel(new WebViewModelConfig {
                    PageSource = AppEnvironment.GetHtmlPath("error_something_went_wrong"),
                    ContinueTitle = "Try again"
                })),
            },
            new WizardPage
            {
                Tag = PageTags.ERROR_NO_INTERNET_CONNECTION,
                Create = () => new DefaultWebView(new NoInternetConnectionViewModel(new WebViewModelConfig {
                    PageSource = AppEnvironment.GetHtmlPath("error_no_internet_connection"),
                    ContinueTitle = "Try again"
                })),
            },
            new WizardPage
            {
                Tag = PageTags.ERROR_NO_SUBSCRIPTIONS,
                Create = () => new DefaultWebView(new NoSubscriptionsViewModel(new WebViewModelConfig {
                    PageSource = AppEnvironment.GetHtmlPath("error_no_subscriptions"),
                    ContinueTitle = "Open My Filters"
                })),
            }
        };
    }
}
