/*
 * Lists the accounts on an Android device by parsing adb dumpsys account output on a worker
 * thread. Only lines containing Account { are used. Each becomes an Account when it splits into
 * exactly two comma-separated parts, and is logged as it is found.
 */
using DalreTix.Os;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    struct Account
    {
        public string Name, Type;
        public override string ToString()
        {
            return $"{Name} ({Type})";
        }
    }
    class GetAccountsCommand : Command<List<Account>>
    {
        private readonly string deviceId;

        public GetAccountsCommand(string deviceId)
        {
            this.deviceId = deviceId;
        }

        public override async Task<List<Account>> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                ReportProgress(40);
                List<Account> accountList = new List<Account>();
                Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell dumpsys account", true, (line) =>
                {
                    if (!line.Contains("Account {") || line.Length == 0)
                        return;

                    // Example: "Account {name=user1, type=local}" becomes parts "name=user1" and "
                    // type=local", giving user1 and local; text before Account { stays in the
                    // name, and a name with a comma gives three parts and is skipped.
                    line = line.Replace("Account {", "").Replace("}", "");
                    var parts = line.Split(',');
                    if(parts.Length == 2)
                    {
                        var name = parts[0].Replace("name=", "");
                        var type = parts[1].Replace(" type=", "");
                        Logger.Info("Account found: " +  name + " "+type);
                        accountList.Add(new Account() { Name = name, Type = type });
                    }

                });
                ReportProgress(100);
                return accountList;
            });
        }
    }
}
