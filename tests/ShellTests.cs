using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class ShellTests
{
    // Mono shares a named mutex only within one process, so Shell runs here, on a thread of its own.
    static bool ShellEnds(string appName, string mutexName, string waitMax)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string[] args = { Path.Combine(dir, appName), mutexName, waitMax, "ShutdownEvent" };
        return Task.Run(() => AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "Shell.exe"), args)).Wait(10000);
    }

    [Fact]
    public void HostsTheAppUntilItSetsTheEvent()
    {
        Assert.True(ShellEnds("App.exe", "ShellTestsFree", "1000"));
    }

    [Fact]
    public void HeldLockEndsWithoutStartingTheApp()
    {
        using (new Mutex(true, "ShellTestsHeld"))
        {
            // Started, Shell would wait for ever on an app that does not exist.
            Assert.True(ShellEnds("NoSuchApp.exe", "ShellTestsHeld", "100"));
        }
    }

    [Fact]
    public void AbandonedLockIsTakenAndTheAppHosted()
    {
        using (var mutex = new Mutex(false, "ShellTestsAbandoned"))
        {
            var owner = new Thread(() => mutex.WaitOne());
            owner.Start();
            owner.Join();
            Assert.True(ShellEnds("App.exe", "ShellTestsAbandoned", "1000"));
        }
    }
}
