/*
 * Patches a device backup so that the phone restored from it comes up supervised or not: the cloud
 * configuration file is found in the backup by its file id (the SHA-1 of its domain and path, as
 * backups name their files), and its IsSupervised key is set in the plist. Returns false when the
 * backup holds no such file.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DalreTix.Phone.Commands.iOS
{
    class PatchBackupCommand : Command<bool>
    {
        public const string CLOUD_CONFIGURATION_FILE = "SysSharedContainerDomain-systemgroup.com.apple.configurationprofiles-Library/ConfigurationProfiles/CloudConfigurationDetails.plist";
        private readonly string backupPath;
        private readonly bool supervised;

        public PatchBackupCommand(string backupPath, bool supervised)
        {
            this.backupPath = backupPath;
            this.supervised = supervised;
        }

        public static string FileId(string domainAndPath)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(domainAndPath)).Select(b => b.ToString("x2")));
        }

        public override async Task<bool> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                var file = Directory.GetFiles(backupPath, FileId(CLOUD_CONFIGURATION_FILE), SearchOption.AllDirectories).FirstOrDefault();
                if (file == null)
                    return false;
                var plist = XDocument.Load(file);
                var dict = plist.Root.Element("dict");
                var key = dict.Elements("key").FirstOrDefault(k => k.Value == "IsSupervised");
                if (key == null)
                {
                    key = new XElement("key", "IsSupervised");
                    dict.Add(key, new XElement("false"));
                }
                ((XElement)key.NextNode).ReplaceWith(new XElement(supervised ? "true" : "false"));
                plist.Save(file);
                ReportProgress(100);
                return true;
            });
        }
    }
}
