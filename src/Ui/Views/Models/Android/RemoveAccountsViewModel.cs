/*
 * Checks, when the view loads, whether the selected Android device still has accounts signed in,
 * and shows either a ready message or the accounts to remove.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalreTix.Phone.Commands.Android;

namespace DalreTix.Ui.Views.Models.Android
{
    class RemoveAccountsViewModel : BaseModel
    {
        /// <summary>
        /// Result of the last check, also returned by CheckActiveAccounts.
        /// </summary>
        private bool hasActiveAccounts;
        private string status = "";
        public string Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        private string details = "";
        public string Details
        {
            get => details;
            set
            {
                details = value;
                OnPropertyChanged("Details");
            }
        }


        protected override void OnViewLoadedInternal()
        {
            CheckActiveAccounts();
        }

        /// <summary>
        /// Returns true when accounts remain; a null list counts as none. Two accounts a and b show
        /// as "a," and "b" on separate lines, each from the account's ToString.
        /// </summary>
        public async Task<bool> CheckActiveAccounts()
        {
            Status = "Checking active device accounts. Please wait...";
            Details = "";

            List<Account> accounts = await new GetAccountsCommand(MainWindow.SessionState.SelectedDevice.Id).Run();
            if (accounts == null || accounts.Count == 0)
            {
                hasActiveAccounts = false;
                Status = "Success! You're ready to start supervising process.";
            }
            else
            {
                hasActiveAccounts = true;
                string accountsString = string.Join(",\n", accounts.ToArray());

                Status = "Please sign out of these accounts to proceed.";
                Details = accountsString;
            }
            return hasActiveAccounts;
        }


    }
}
