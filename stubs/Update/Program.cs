// Stand-in for the updater Update.exe of the update library's maker, which cannot be had here.
//   Update.exe <process id> <update folder> <program>   (from the update library)
//   Update.exe <update folder>                          (from a server's SystemUpdate notice)
// It waits for the program's process to end (by default the process that started it, in whose
// working folder, the program's folder, it runs), copies the
// update folder's files (all but version.txt) into the program's folder and starts the program
// again. A relative update folder is taken from the program's folder.
using System;
using System.Diagnostics;
using System.IO;

namespace Update
{
    public static class Program
    {
        private static int parentProcessId()
        {
            string stat = File.ReadAllText("/proc/self/stat");
            return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        }

        public static int Main(string[] args)
        {
            bool full = args.Length >= 3;
            int pid = full ? int.Parse(args[0]) : parentProcessId();
            // started from a notice, it runs in the program's working folder, which is the program's folder
            string program = full ? args[2] : Path.Combine(Directory.GetCurrentDirectory(), "DCOM.exe");
            string programDir = Path.GetDirectoryName(Path.GetFullPath(program));
            string updateDir = Path.Combine(programDir, full ? args[1] : args[0]);
            // Mono does not wait for a process that is not its child, so /proc is watched (an ended
            // process that is not yet reaped shows state Z)
            string stat = "/proc/" + pid + "/stat";
            while (File.Exists(stat) && !File.ReadAllText(stat).Contains(") Z "))
            {
                System.Threading.Thread.Sleep(200);
            }
            foreach (string file in Directory.GetFiles(updateDir))
            {
                if (Path.GetFileName(file) != "version.txt")
                {
                    File.Copy(file, Path.Combine(programDir, Path.GetFileName(file)), true);
                }
            }
            Console.WriteLine("UPDATED " + updateDir + " -> " + programDir);
            // The program is started through a shell that first closes the descriptors this process
            // inherited (the old program's listening sockets among them), on one line, as the shell
            // reads its script file through one of them.
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "for fd in /proc/$$/fd/*; do n=${fd##*/}; [ \"$n\" -gt 2 ] && eval \"exec $n>&-\"; done; sleep 1; exec mono \"$1\"\n");
            Process.Start(new ProcessStartInfo("bash", script + " \"" + program + "\"") { WorkingDirectory = programDir, UseShellExecute = false });
            return 0;
        }
    }
}
