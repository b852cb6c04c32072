/*
 * The sign-in page, backed by LoginViewModel.
 */
using System.Windows.Controls;
using DalreTix.Ui.Views.Models;

namespace DalreTix.Ui.Views.Base
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
            var model = new LoginViewModel();
            DataContext = model;
            Loaded += model.OnViewLoaded;
            Unloaded += model.OnViewUnLoaded;
        }
    }
}
