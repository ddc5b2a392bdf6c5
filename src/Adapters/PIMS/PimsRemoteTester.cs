/*
 * Runs an interactive console menu for exercising a PIMS handler. The program first loads remoting
 * settings from a config file and creates one handler that every menu action then uses. Each loop
 * pass reads a numeric choice, builds an XML Variables string from typed values, calls the
 * matching handler method and turns its integer return code into a status message. The loop
 * repeats until option 9 returns from Main.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using Microsoft.Win32;

namespace Belnelia.EnterpriseConnect.AtAdapter.PIMS
{
    class PimsRemoteTester
    {

        /// <summary>
        /// Set once in Main and reused by every menu action for the life of the process.
        /// </summary>
        static AtPIMSRemoteHandler handler;



        [STAThread]
        static void Main(string[] args)
        {

            // Runs before the handler is constructed, so that any type registrations in the file
            // apply to that construction; the false argument turns off remoting security
            // enforcement for the configured channels.
            RemotingConfiguration.Configure("PimsRemoteTester.exe.config", false);
            handler = new AtPIMSRemoteHandler();
            if (handler == null)
            {
                Console.WriteLine("Failed to connect to PimsRemoteServer");
            }


            // Holds the last handler return code and is overwritten by each call, so each case
            // reads only its own result.
            int ret = 0;
            while (true)
            {
                Console.WriteLine();
                Console.WriteLine(" 1) Test Init");
                Console.WriteLine(" 2) Test ImportOpeningInventories");
                Console.WriteLine(" 3) Test GetLocations");
                Console.WriteLine(" 4) Test GetPlanTypes");
                Console.WriteLine(" 5) Test PublishPlan");
                Console.WriteLine(" 9) End");
                Console.WriteLine();
                Console.WriteLine("Enter Command:");

                int option;
                // Input that is not a whole number, such as "abc", becomes 0, which no case
                // matches, so it falls to the default branch and prints "Invalid command".
                if (!int.TryParse(Console.ReadLine(), out option))
                {
                    option = 0;
                }

                switch (option)
                {

                    case 1:
                        try
                        {
                            Console.WriteLine("  Test Init is selected");
                            string pimsResultsDb = "";


                            Console.WriteLine("Enter pimsResultsDb: ");
                            pimsResultsDb = Console.ReadLine();

                            // Inserts the typed database value as the text of the PimsResultsDb
                            // element without escaping. For input "res1" the string reads
                            // <Variables> <PimsResultsDb>res1</PimsResultsDb> </Variables>.
                            string config = @"<?xml version='1.0'?> <Variables> <PimsResultsDb>" + pimsResultsDb + @"</PimsResultsDb> </Variables>";

                            ret = handler.Init("1", config);

                            // Init reports success only with 0; any other value is shown as a
                            // failure.
                            if (ret == 0)
                            {
                                Console.WriteLine("Initialized the PIMS Adapter ");
                            }
                            else
                            {
                                Console.WriteLine("Initialization Failed Please look at NT Log ");
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Exception raised: Init Failed " + e.ToString());
                        }
                        continue;

                    case 2:
                        try
                        {
                            Console.WriteLine("  Test ImportOpeningInventories is selected");
                            string invDateRequested = "";
                            string modelName = "";
                            string locationName = "";

                            Console.WriteLine("Enter PIMS ModelID: ");
                            modelName = Console.ReadLine();
                            Console.WriteLine("Enter location: ");
                            locationName = Console.ReadLine();
                            Console.WriteLine("Enter Inventory Request Date: MM/DD/YYYY");
                            invDateRequested = Console.ReadLine();

                            // Places the date, model and location as element text in that order.
                            // The date is passed as typed, so the MM/DD/YYYY prompt is the only
                            // check on its format.
                            string variables = @"<?xml version='1.0'?> <Variables>" +
                                @"<InventoryDateRequested>" + invDateRequested + @"</InventoryDateRequested>" +
                                @"<MODELID>" + modelName + @"</MODELID>" +
                                @"<LOCATION>" + locationName + @"</LOCATION>" +
                                @"</Variables>";

                            ret = handler.ImportOpeningInventories("1", variables);

                            // Reads three outcomes from the return code: 0 is success, -1 is
                            // failure, and any other value, for example 2, is shown as an import
                            // with warnings.
                            if (ret == 0)
                            {
                                Console.WriteLine("Imported Inventories into PIMSEE");
                            }
                            else if (ret == -1)
                            {
                                Console.WriteLine("Failed to Import Inventories Please look at NT Log ");
                            }

                            else
                            {
                                Console.WriteLine("Imported with Warnings");
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Exception raised: Failed to Import Inventories " + e.ToString());
                        }
                        continue;


                    case 3:
                        {
                            string variables = "";
                            Console.WriteLine("  Test GetLocations is selected");
                            // The variables string is passed by reference so the handler can fill
                            // it with the location data that is printed below.
                            ret = handler.GetLocations("1", "test", ref variables);
                            // Return codes 0 and 1 both count as success and differ only in the
                            // message. Every other value is reported as a failure.
                            if (ret == 0)
                            {
                                Console.WriteLine("Got Locations PIMS");
                                Console.WriteLine(variables);
                            }
                            else if (ret == 1)
                            {
                                Console.WriteLine("Got Locations");
                                Console.WriteLine(variables);
                            }
                            else
                            {
                                Console.WriteLine("GetLocations Failed Please look at NT Log ");
                            }
                        }
                        // Continue and the default branch's break both lead back to the menu. Only
                        // option 9 leaves the loop.
                        continue;

                    case 9:
                        Console.WriteLine("  Test Shutdown is selected");
                        // Returning ends Main and the program without any further call to the
                        // handler.
                        return;

                    default:
                        Console.WriteLine();
                        Console.WriteLine("Invalid command ");
                        Console.WriteLine();
                        break;
                }
            }
        }
    }

}
