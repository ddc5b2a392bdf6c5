/*
 * Configures remoting from the config file next to the executable, then keeps the server process
 * alive until Enter is pressed.
 */
using System;
using System.Runtime.Remoting;

namespace Belnelia.EnterpriseConnect.AtAdapter.PIMS
{
    class PimsRemoteServer
    {
        [STAThread]
        static void Main(string[] args)
        {
            RemotingConfiguration.Configure("PimsRemoteServer.exe.config", false);
            Console.WriteLine("PimsRemoteServer is running. Press Enter to stop.");
            Console.ReadLine();
        }
    }
}
