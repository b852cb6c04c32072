/*
 * Stand-in for the MahApps.Metro package, which the registry here does not serve: a plain window
 * type and the dialog calls the app makes, shown as ordinary WPF windows and message boxes.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult { Canceled = -1, Negative = 0, Affirmative = 1 }

    public enum MessageDialogStyle { Affirmative, AffirmativeAndNegative }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";
        public string NegativeButtonText { get; set; } = "Cancel";
    }

    public class LoginDialogSettings : MetroDialogSettings
    {
        public bool ShouldHideUsername { get; set; }
    }

    public class LoginDialogData
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.YesNo;
            var answer = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(answer == MessageBoxResult.No ? MessageDialogResult.Negative : MessageDialogResult.Affirmative);
        }

        public static Task<LoginDialogData> ShowLoginAsync(this MetroWindow window, string title, string message, LoginDialogSettings settings = null)
        {
            settings = settings ?? new LoginDialogSettings();
            var user = new TextBox { Visibility = settings.ShouldHideUsername ? Visibility.Collapsed : Visibility.Visible };
            var password = new PasswordBox();
            var ok = new Button { Content = settings.AffirmativeButtonText, IsDefault = true };
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message });
            panel.Children.Add(user);
            panel.Children.Add(password);
            panel.Children.Add(ok);
            var dialog = new Window { Title = title, Owner = window, Content = panel, SizeToContent = SizeToContent.WidthAndHeight };
            ok.Click += (s, e) => dialog.DialogResult = true;
            var result = dialog.ShowDialog() == true ? new LoginDialogData { Username = user.Text, Password = password.Password } : null;
            return Task.FromResult(result);
        }
    }
}
