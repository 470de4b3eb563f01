using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace fenteLor.Tests
{
    /// <summary>
    /// Runs the example host as a user would, `mono Revit.exe [model]`, in the built add-in folder
    /// or in a copy of it, types the given lines and `quit`, and returns what it printed.
    /// </summary>
    static class HostSession
    {
        public static readonly string BuildFolder = AppDomain.CurrentDomain.BaseDirectory;

        public static string Run(string input, string model = null, string folder = null)
        {
            string arguments = "\"" + Path.Combine(folder ?? BuildFolder, "Revit.exe") + "\"" + (model == null ? "" : " \"" + model + "\"");
            var start = new ProcessStartInfo("mono", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process host = Process.Start(start))
            {
                var errors = host.StandardError.ReadToEndAsync();
                host.StandardInput.Write(input + "\nquit\n");
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output.Replace("\r", "") + errors.Result;
            }
        }

        /// <summary>The lines of the first block that starts with start, up to the first line that is not indented.</summary>
        public static string[] Block(string output, string start)
        {
            return output.Split('\n').SkipWhile(line => !line.StartsWith(start)).Skip(1).TakeWhile(line => line.StartsWith(" ")).ToArray();
        }

        public static string[] Tabs(string output)
        {
            return output.Split('\n').Where(line => line.StartsWith("tab ")).Select(line => line.Split(' ')[1]).ToArray();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fenteLor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A menu file of the given tabs followed by the three module tabs that the jump panels need.
        /// </summary>
        public static string Menu(string tabs)
        {
            return "<fenteLor>" + tabs + "<RibbonTab Title=\"基础建模\" /><RibbonTab Title=\"基础计算及结果输出\" /><RibbonTab Title=\"基础施工图\" /></fenteLor>";
        }
    }

    /// <summary>A copy of the built add-in folder with another menu file, removed on Dispose.</summary>
    sealed class AddInCopy : IDisposable
    {
        public readonly string Folder = HostSession.NewFolder();

        public AddInCopy(string menu)
        {
            foreach (string file in Directory.GetFiles(HostSession.BuildFolder))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(Folder, "fenteLor.CUI"), menu);
        }

        public string Run(string input)
        {
            return HostSession.Run(input, null, Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
