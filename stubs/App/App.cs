// A stand-in for the app that Shell hosts: it says where it runs, then sets the event Shell waits on.
using System;
using System.Threading;

class App
{
    static void Main()
    {
        Console.WriteLine("App runs in " + AppDomain.CurrentDomain.FriendlyName + " from " + typeof(App).Assembly.Location);
        ((ManualResetEvent)AppDomain.CurrentDomain.GetData("ShutdownEvent")).Set();
    }
}
