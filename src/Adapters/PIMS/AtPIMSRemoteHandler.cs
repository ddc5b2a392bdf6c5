/*
 * Exposes a remotable object that reads inventory quantities from an ODBC database and writes them
 * into a model table, taking its inputs as XML strings. Init must succeed first, because it stores
 * the connection string that Connect needs, and every later call opens its own connection from it.
 * Failures are written to the event log and returned as -1, while 0 means success.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using System.Xml;

namespace Belnelia.EnterpriseConnect.AtAdapter.PIMS
{
    public class AtPIMSRemoteHandler : MarshalByRefObject
    {
        const string LogSource = "PimsAdapter";

        string pimsResultsDb;

        /// <summary>
        /// Returning null gives the remoted instance an unlimited lease, so the server never
        /// disconnects it for being idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public int Init(string id, string config)
        {
            try
            {
                // The config root needs a PimsResultsDb child holding an ODBC connection string;
                // if it is missing, the indexer yields null and the resulting exception is caught
                // below.
                string db = Variables(config)["PimsResultsDb"].InnerText;
                // Opening once checks the string before it is stored, so a failed Init leaves any
                // earlier value in place.
                using (OdbcConnection connection = new OdbcConnection(db))
                {
                    connection.Open();
                }
                pimsResultsDb = db;
                return 0;
            }
            catch (Exception e)
            {
                return Fail("Init: " + e.Message);
            }
        }

        public int ImportOpeningInventories(string id, string variables)
        {
            try
            {
                XmlElement request = Variables(variables);
                // The request date is month/day/year without required leading zeros and is
                // rewritten as year-month-day text to match INVDATE.
                string date = DateTime.ParseExact(request["InventoryDateRequested"].InnerText, "M/d/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                string model = request["MODELID"].InnerText;
                string location = request["LOCATION"].InnerText;
                using (OdbcConnection connection = Connect())
                {
                    // ODBC binds ? placeholders by position, so parameters must be added in
                    // placeholder order; their names do not drive binding.
                    OdbcCommand read = new OdbcCommand("SELECT MATERIAL, QUANTITY FROM INVENTORY WHERE LOCATION = ? AND INVDATE = ?", connection);
                    read.Parameters.AddWithValue("LOCATION", location);
                    read.Parameters.AddWithValue("INVDATE", date);
                    DataTable inventories = new DataTable();
                    new OdbcDataAdapter(read).Fill(inventories);
                    // A location with no rows on that date counts as an error rather than nothing
                    // to do.
                    if (inventories.Rows.Count == 0)
                    {
                        return Fail("ImportOpeningInventories: no inventory for location " + location + " on " + date);
                    }

                    // A result of 1 means partial success: at least one material was skipped, but
                    // the loop continues updating the rest.
                    int ret = 0;
                    foreach (DataRow inventory in inventories.Rows)
                    {
                        OdbcCommand write = new OdbcCommand("UPDATE PINV SET OPEN = ? WHERE MODELID = ? AND LOCATION = ? AND MATERIAL = ?", connection);
                        write.Parameters.AddWithValue("OPEN", inventory["QUANTITY"]);
                        write.Parameters.AddWithValue("MODELID", model);
                        write.Parameters.AddWithValue("LOCATION", location);
                        write.Parameters.AddWithValue("MATERIAL", inventory["MATERIAL"]);
                        // Zero affected rows means PINV has no row for this model, location and
                        // material combination.
                        if (write.ExecuteNonQuery() == 0)
                        {
                            EventLog.WriteEntry(LogSource, "ImportOpeningInventories: material " + inventory["MATERIAL"] + " has no place in model " + model + " at " + location + ", skipped", EventLogEntryType.Warning);
                            ret = 1;
                        }
                    }
                    return ret;
                }
            }
            catch (Exception e)
            {
                return Fail("ImportOpeningInventories: " + e.Message);
            }
        }

        public int GetLocations(string id, string variables, ref string locations)
        {
            try
            {
                string xml = "<?xml version='1.0'?> <Variables>";
                using (OdbcConnection connection = Connect())
                using (OdbcDataReader reader = new OdbcCommand("SELECT DISTINCT LOCATION FROM INVENTORY ORDER BY LOCATION", connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Escaping keeps values such as A&B from breaking the XML, producing
                        // A&amp;B.
                        xml += "<LOCATION>" + SecurityElement.Escape(reader.GetString(0)) + "</LOCATION>";
                    }
                }
                // The ref argument is assigned only on success, so on failure the caller keeps its
                // old value.
                locations = xml + "</Variables>";
                return 0;
            }
            catch (Exception e)
            {
                return Fail("GetLocations: " + e.Message);
            }
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it.
        /// </summary>
        OdbcConnection Connect()
        {
            if (pimsResultsDb == null)
            {
                throw new InvalidOperationException("Init has not succeeded");
            }
            OdbcConnection connection = new OdbcConnection(pimsResultsDb);
            connection.Open();
            return connection;
        }

        static XmlElement Variables(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        static int Fail(string message)
        {
            EventLog.WriteEntry(LogSource, message, EventLogEntryType.Error);
            return -1;
        }
    }
}
