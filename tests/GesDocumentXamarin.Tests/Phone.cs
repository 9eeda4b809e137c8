using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace GesDocumentXamarin.Tests
{
    /// <summary>
    /// Each test starts on a fresh phone: the stand-ins keep their files under XDG_DATA_HOME, which
    /// the phone started by a test inherits.
    /// </summary>
    public abstract class FreshPhone
    {
        protected FreshPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }
    }

    /// <summary>
    /// The phone stand-in as a child process: Do sends it a command and returns the screen that it
    /// prints next.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly Process process;

        public string Screen { get; private set; }

        public Phone(string lang = "C.UTF-8", string rooted = "0")
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["LANG"] = lang, ["PHONE_ROOTED"] = rooted },
            };
            process = Process.Start(start);
            Screen = Read();
        }

        public string Do(string command)
        {
            process.StandardInput.WriteLine(command);
            return Screen = Read();
        }

        public string SignIn(string company, string user, string password)
        {
            Do("type companyEntry " + company);
            Do("type usernameEntry " + user);
            Do("type passwordEntry " + password);
            return Do("tap btnLogin");
        }

        string Read()
        {
            var screen = new StringBuilder();
            string line;
            while (!string.IsNullOrEmpty(line = process.StandardOutput.ReadLine()))
                screen.AppendLine(line);
            return screen.ToString();
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// The server stand-in on localhost:5080, started and waited for; disposing stops it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly Process process = Process.Start(new ProcessStartInfo("dotnet", "AuthServer.dll") { WorkingDirectory = AppContext.BaseDirectory });

        public Server()
        {
            using var client = new HttpClient();
            for (var tries = 0; tries < 100; tries++, Thread.Sleep(100))
            {
                try
                {
                    if (client.GetAsync("http://localhost:5080/check").Result.IsSuccessStatusCode)
                        return;
                }
                catch (AggregateException)
                {
                }
            }
            throw new TimeoutException("The server did not start.");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
