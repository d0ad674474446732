/*
 * Runs an application inside a new shadow-copying AppDomain after a brief check on a named mutex,
 * then blocks until a shared event is set. The four arguments are the app path, mutex name, wait
 * timeout and data slot name; the event is stored in the new domain under that slot so code there
 * can end the wait.
 */
using System;
using System.IO;
using System.Threading;

namespace Shell
{
    class Program
    {
        static void Main(string[] args)
        {
            // If any of the four arguments is missing, the process exits silently.
            if (args.Length < 4)
            {
                return;
            }

            string mainAppPath = args[0];
            string mutexName = args[1];
            int waitMax;
            if (!int.TryParse(args[2], out waitMax))
            {
                return;
            }
            string dataName = args[3];

            var singleInstanceMutex = new Mutex(false, mutexName);
            bool lockAcquired;
            try
            {
                lockAcquired = singleInstanceMutex.WaitOne(waitMax);
            }
            catch (AbandonedMutexException)
            {
                // The last owner ended without releasing the lock, which is now held here.
                lockAcquired = true;
            }
            if (lockAcquired)
            {
                // Releasing at once means the mutex is only tested for availability within the
                // timeout, not held while the app runs.
                singleInstanceMutex.ReleaseMutex();
            }

            if (!lockAcquired)
            {
                return;
            }

            AppDomainSetup domSetup = AppDomain.CurrentDomain.SetupInformation;
            // With shadow copying, assemblies load from copies, so files under the application
            // base stay replaceable while it runs.
            domSetup.ShadowCopyFiles = "TRUE";

            string mainDirPath = Path.GetDirectoryName(mainAppPath);
            domSetup.ApplicationBase = mainDirPath;

            var newDomain = AppDomain.CreateDomain("MAIN_APP_DOMAIN", AppDomain.CurrentDomain.Evidence, domSetup);

            var shutdownEvent = new ManualResetEvent(false);
            newDomain.SetData(dataName, shutdownEvent);
            var thread = new Thread(() =>
            {
                newDomain.ExecuteAssembly(mainAppPath);
            });
            thread.Start();

            // Main returns once the event is set, but the thread running the app is a foreground
            // thread, so the process lasts until it ends too.
            shutdownEvent.WaitOne();
        }
    }
}
