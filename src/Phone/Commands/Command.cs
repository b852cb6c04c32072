/*
 * Base for the phone commands: each runs one job and hands back its result, reporting progress as a
 * percentage to whoever set Progress.
 */
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands
{
    abstract class Command<T>
    {
        public IProgress<Tuple<int, string>> Progress { get; set; }

        public abstract Task<T> Run();

        protected void ReportProgress(int percent)
        {
            Progress?.Report(new Tuple<int, string>(percent, ""));
        }
    }
}
