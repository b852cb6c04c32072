/*
 * Keeps one Windows job object for the whole process, created once by the static field
 * initializer, and lets other code put child processes into it with Add. Create sets LimitFlags in
 * the extended limit structure and copies the structure into unmanaged memory. It then hands that
 * buffer to SetInformationJobObject and frees it. Add only assigns a process, and exceptions there
 * are logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DalreTix.Os
{
    static class ChildProcessAttacher
    {
        private static readonly IntPtr job = Create();

        /// <summary>
        /// These structures mirror the Win32 layouts field for field; order and types must stay as
        /// they are, since the size of JOBOBJECT_EXTENDED_LIMIT_INFORMATION is passed as the buffer
        /// length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct JOBOBJECT_BASIC_LIMIT_INFORMATION
        {
             public Int64 PerProcessUserTimeLimit, PerJobUserTimeLimit;  
             public uint LimitFlags;    
             public UIntPtr MinimumWorkingSetSize;    
             public UIntPtr MaximumWorkingSetSize;   
             public uint ActiveProcessLimit;   
             public UIntPtr Affinity;   
             public uint PriorityClass;    
             public uint SchedulingClass;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct IO_COUNTERS
        {
             public UInt64 ReadOperationCount, WriteOperationCount, OtherOperationCount, ReadTransferCount, WriteTransferCount, OtherTransferCount; 
        }

        [StructLayout(LayoutKind.Sequential)]
        struct JOBOBJECT_EXTENDED_LIMIT_INFORMATION
        {
             public JOBOBJECT_BASIC_LIMIT_INFORMATION Basic;  
             public IO_COUNTERS Io;   
             public UIntPtr ProcessMemoryLimit, JobMemoryLimit, PeakProcessMemoryUsed, PeakJobMemoryUsed;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateJobObject(IntPtr attributes, string name);

        [DllImport("kernel32.dll")]
        private static extern bool SetInformationJobObject(IntPtr job, int cls, IntPtr info, uint len);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AssignProcessToJobObject(IntPtr job, IntPtr process);

        private static IntPtr Create()
        {
            var job = CreateJobObject(IntPtr.Zero, null);
            var info = new JOBOBJECT_EXTENDED_LIMIT_INFORMATION();
            // Only LimitFlags is set; all other fields stay zero.
            info.Basic.LimitFlags = 0x2000;

            var length = Marshal.SizeOf(typeof(JOBOBJECT_EXTENDED_LIMIT_INFORMATION));
            var extendedInfoPtr = Marshal.AllocHGlobal(length);
            // false because the fresh AllocHGlobal buffer holds no earlier structure to free.
            Marshal.StructureToPtr(info, extendedInfoPtr, false);

            SetInformationJobObject(job, 9, extendedInfoPtr, (uint)length);
            Marshal.FreeHGlobal(extendedInfoPtr);

            return job;
        }

        public static void Add(Process p)
        {
            try
            {
                AssignProcessToJobObject(job, p.Handle);
            }
            catch (Exception e)
            {
                Logger.Error("Job assign failed: " + e.Message);
            }
        }
    }
}
