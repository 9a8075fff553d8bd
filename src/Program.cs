/*
 * Runs one command, named by the first argument, against a remote production-control API and
 * exchanges data with the caller through a JSON file in the local application data folder. Main
 * reads that file into a root object and connects using settings taken from it. It then tests the
 * connection, lists production-control jobs, or replaces the server's loads and attaches material
 * to them. The API object and connection GUID are static fields shared by ConnectToPowerFab and
 * every command helper. After the switch, the updated root is written back to the same file and a
 * disconnect is attempted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using fsResponse;

namespace Communicator
{
    class Program
    {
        /// <summary>
        /// One API client object is passed by ref to every command helper, so all calls go through
        /// this same instance.
        /// </summary>
        private static FabSuite.FabSuiteAPI.IFabSuiteAPI fsAPI = new FabSuite.FabSuiteAPI.FabSuiteAPI();
        /// <summary>
        /// ConnectToPowerFab assigns this through its ref argument, and every later command reads
        /// it; it is null until a connect call assigns it.
        /// </summary>
        private static string ConnectionGUID;

        static void Main(string[] args)
        {
            // Without a command name there is nothing to do, so it returns before reading or
            // rewriting the JSON file and without connecting.
            if (args.Length == 0)
            {
                LPtoPF.Logging.Log.Write("Please supply at least one argument.");
                return;
            }
            LPtoPF.Logging.Log.Write("Reading request information from SDS2 Load Planning.");
            // The same file is both the request and the response: it is read here and overwritten
            // at the end with the updated object.
            string request_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DesignData\nortavan\data.json";
            // The file holds a wrapper whose root property carries the settings, loads and
            // planning data, and pfr is the object serialized back at the end.
            LPtoPF.Coms.PowerFabRoot pfr = (LPtoPF.Coms.PowerFabRoot)JsonSerializer.Deserialize(File.ReadAllText(request_path), typeof(LPtoPF.Coms.PowerFabRoot));
            LPtoPF.Coms.PowerFab pf = pfr.root;
            // Shared error slot that every command helper writes through ref; the checks below
            // treat the empty string as no error.
            string err = "";

            // A command name that matches no case does no work, but the file is still rewritten
            // and a disconnect is still attempted.
            switch (args[0])
            {
                case "TestConnection":
                    LPtoPF.Logging.Log.Write("Testing connection.");
                    // The message is stored in the root so the caller reads it from the file; an
                    // empty string means the connection succeeded.
                    pf.ConnectionMessage = ConnectToPowerFab(ref pf);
                    LPtoPF.Logging.Log.Write("Test Connection Message: " + pf.ConnectionMessage);
                    break;

                case "GetProductionControlIDs":
                    LPtoPF.Logging.Log.Write("Connecting to PowerFab.");
                    pf.ConnectionMessage = ConnectToPowerFab(ref pf);
                    if (pf.ConnectionMessage == "")
                    {
                        LPtoPF.Logging.Log.Write("Getting ProductionControlJobs from PowerFab.");
                        List<fsresGetProductionControlJobs_ProductionControlJob> pj = LPtoPF.Commands.ProductionControlJobs.Get(ref fsAPI, ConnectionGUID, ref err);
                        if (err == "")
                        {
                            LPtoPF.Logging.Log.Write("ProductionControlJobs Found:");
                            foreach (fsresGetProductionControlJobs_ProductionControlJob job in pj)
                            {
                                // Each job is appended as a job number and ID pair to the list
                                // already in the root; entries that came in from the input file
                                // are not cleared.
                                pf.ProductionControlJobs.Add(new LPtoPF.Coms.ProductionControlJob(job.JobNumber, job.ProductionControlID));
                                LPtoPF.Logging.Log.Write("  Job: " + job.JobNumber);
                            }
                        }
                        else
                        {
                            LPtoPF.Logging.Log.Write("Error retrieving ProductionControlJobs: " + err);
                        }
                    }
                    else
                    {
                        LPtoPF.Logging.Log.Write("Connection Failed: " + pf.ConnectionMessage);
                    }
                    break;

                case "SyncWithPowerFab":
                    LPtoPF.Logging.Log.Write("Connecting to PowerFab.");
                    pf.ConnectionMessage = ConnectToPowerFab(ref pf);
                    if (pf.ConnectionMessage == "")
                    {
                        LPtoPF.Logging.Log.Write("Syncing data with PowerFab.");
                        LPtoPF.Logging.Log.Write("  Cleaning out previously created loads.");
                        // Loads that already have a server ID from an earlier run are deleted with
                        // their material first, so the inserts below recreate them instead of
                        // duplicating them. A failed delete is only logged, and the sync
                        // continues.
                        foreach (LPtoPF.Coms.PowerFabLoad load in pf.Loads)
                        {
                            if (load.ProductionControlLoadID != "")
                            {
                                if (!LPtoPF.Commands.ProductionControlLoad.DeleteLoadAndMaterial(ref fsAPI, ConnectionGUID, pf.ProductionControlID, load.ProductionControlLoadID, ref err))
                                {
                                    LPtoPF.Logging.Log.Write("    Attempt to delete " + load.Name + " failed: " + err + ".");
                                }
                            }
                        }
                        LPtoPF.Logging.Log.Write("  Removing loads deleted in Load Planning.");
                        // IDs of loads removed on the planning side are deleted from the server as
                        // well.
                        foreach (String id in pf.DeletedPowerFabLoads)
                        {
                            if (!LPtoPF.Commands.ProductionControlLoad.DeleteLoadAndMaterial(ref fsAPI, ConnectionGUID, pf.ProductionControlID, id, ref err))
                            {
                                LPtoPF.Logging.Log.Write("    Attempt to delete " + id + " failed: " + err + ".");
                            }
                        }
                        LPtoPF.Logging.Log.Write("  Creating loads from Load Planning.");
                        // Each load is inserted again and its new ID is written back into the
                        // load, so the next run can delete it; an empty ID marks a failed insert
                        // and is stored as well.
                        foreach (LPtoPF.Coms.PowerFabLoad load in pf.Loads)
                        {
                            LPtoPF.Logging.Log.Write("    Adding load " + load.Name);
                            String id = LPtoPF.Commands.ProductionControlLoad.Insert(ref fsAPI, ConnectionGUID, pf.ProductionControlID, load, ref err);
                            load.ProductionControlLoadID = id;
                            if (id == "")
                            {
                                LPtoPF.Logging.Log.Write("    Adding " + load.Name + " failed: " + err + ".");
                            }
                        }
                        LPtoPF.Logging.Log.Write("  Refresh ProductionControlLoads from PowerFab.");
                        // This maps load name to PowerFab load ID. It is looked up by pcl.Name
                        // when material is added, so load names must be unique and must match what
                        // the server returns. A load whose name is missing, after a failed insert
                        // or a failed refresh, gets no material and is logged.
                        Dictionary<string, string> pcloads = LPtoPF.Commands.ProductionControlLoad.GetDict(ref fsAPI, ConnectionGUID, pf.ProductionControlID, ref err);
                        if (err != "")
                        {
                            LPtoPF.Logging.Log.Write("  Attempt at getting ProductionControlLoads failed: " + err);
                        }
                        // The input options supply the shipping destination groups, and the
                        // remaining-material query below runs once per group.
                        List<fsresProductionControlLoadInputOptionsShippingDestinationGroup> ioShippingDestinationGroups = LPtoPF.Commands.ProductionControlLoad.InputOptions.Get(ref fsAPI, ConnectionGUID, pf.ProductionControlID, ref err);
                        List<Tuple<string, string>> shippingDestinationGroups = new List<Tuple<string, string>>();
                        // A "Default" entry with an empty group ID is always queried first, even
                        // when fetching the groups fails.
                        shippingDestinationGroups.Add(new Tuple<string, string>("Default", ""));
                        if (err != "")
                        {
                            LPtoPF.Logging.Log.Write("  Attempt at getting Shipping Destination Group IDs failed: " + err);
                        }
                        else
                        {
                            foreach (fsresProductionControlLoadInputOptionsShippingDestinationGroup group in ioShippingDestinationGroups)
                            {
                                // Item1 is the group name, used only in the log; Item2 is the ID
                                // passed to the remaining-material query.
                                Tuple<string, string> group_tuple = new Tuple<string, string>(group.ShippingDestinationGroup.DestinationGroup, group.ShippingDestinationGroup.ShippingDestinationGroupID);
                                shippingDestinationGroups.Add(group_tuple);
                            }
                        }
                        foreach (Tuple<string, string> group_tuple in shippingDestinationGroups)
                        {
                            LPtoPF.Logging.Log.Write("  Get ProductionControlLoadRemaining for shipping group ID " + group_tuple.Item1);
                            // Material still open for loading in this group; its rows are matched
                            // to the planning data by piecemark and sequence.
                            fsresProductionControlLoadRemainingGet_ResultData pclr_results = LPtoPF.Commands.ProductionControlLoadRemaining.Get(ref fsAPI, ConnectionGUID, pf.ProductionControlID, group_tuple.Item2, ref err);
                            if (pclr_results != null && pclr_results.ProductionControlLoadRemaining != null)
                            {
                                List<fsresProductionControlLoadRemaining> pclr = pclr_results.ProductionControlLoadRemaining;
                                foreach (LPtoPF.Coms.LoadableGroup pfd in pf.PowerFabData)
                                {
                                    // Only the first row with the same main mark and sequence is
                                    // used, e.g. piecemark B12 in sequence 3 matches the row whose
                                    // MainMarkDisplay is B12 and SequenceDisplay is 3.
                                    fsresProductionControlLoadRemaining matched_pcl = pclr.Find(x => x.MainMarkDisplay == pfd.Piecemark && x.SequenceDisplay == pfd.SequenceID);
                                    if (matched_pcl != null)
                                    {
                                        // Lot, approval and route values are copied back into the
                                        // planning data so the caller sees them in the file; null
                                        // values become empty strings.
                                        pfd.LotNumberDisplay = matched_pcl.LotNumberDisplay != null ? matched_pcl.LotNumberDisplay : "";
                                        pfd.ApprovalStatus = matched_pcl.ApprovalStatus.Value != null ? matched_pcl.ApprovalStatus.Value : "";
                                        pfd.ShippingRoute = matched_pcl.ShippingRoute.Value != null ? matched_pcl.ShippingRoute.Value : "";
                                        // Every load that contains this piecemark and sequence
                                        // gets its own material add, so a piece split across two
                                        // loads produces two calls, each with that load's
                                        // quantity.
                                        List<LPtoPF.Coms.PowerFabLoad> matched_to_load_list = pf.Loads.FindAll(x => x.Load.Find(y => (y.Piecemark == pfd.Piecemark && y.SequenceID == pfd.SequenceID)) != null);
                                        if (matched_to_load_list.Count > 0)
                                        {
                                            foreach (LPtoPF.Coms.PowerFabLoad pcl in matched_to_load_list)
                                            {
                                                LPtoPF.Coms.LoadableGroup lg = pcl.Load.Find(x => (x.Piecemark == pfd.Piecemark && x.SequenceID == pfd.SequenceID));
                                                LPtoPF.Logging.Log.Write(String.Format("    Adding {0} loadables with pcmk {1} sequence {2} to {3}.", lg.Quantity, lg.Piecemark, lg.SequenceID, pcl.Name));
                                                string pcload_id;
                                                // Material is attached using the server ID from the
                                                // refreshed name map, not the ID stored on the load
                                                // during insert.
                                                if (!pcloads.TryGetValue(pcl.Name, out pcload_id))
                                                {
                                                    LPtoPF.Logging.Log.Write("      Unable to add load material: " + pcl.Name + " is not in PowerFab.");
                                                    continue;
                                                }
                                                // The item and sequence IDs come from the matched
                                                // remaining row, while the quantity comes from this
                                                // load's own group, sent as text.
                                                bool success = LPtoPF.Commands.ProductionControlLoadMaterial.Add(ref fsAPI, ConnectionGUID, pcload_id, matched_pcl.ProductionControlItemID, matched_pcl.SequenceID, lg.Quantity.ToString(), ref err);
                                                if (!success)
                                                {
                                                    LPtoPF.Logging.Log.Write("      Unable to add load material: " + err);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When no remaining row matches, a warning is logged only
                                        // if some load actually needs this piece; pieces in no
                                        // load are skipped silently.
                                        List<LPtoPF.Coms.PowerFabLoad> matched_to_load_list = pf.Loads.FindAll(x => x.Load.Find(y => (y.Piecemark == pfd.Piecemark && y.SequenceID == pfd.SequenceID)) != null);
                                        if (matched_to_load_list.Count > 0)
                                        {
                                            LPtoPF.Logging.Log.Write("    Unable to find loadables with pcmk " + pfd.Piecemark + " seqquence " + pfd.SequenceID + " in ProductionControlLoadRemaining.");
                                        }
                                    }
                                }
                            }
                            else if (err != "")
                            {
                                // A missing result is logged only when the error slot holds text.
                                LPtoPF.Logging.Log.Write("    Attempt to get material from job failed: " + err + ".");
                            }
                        }
                    }
                    else
                    {
                        LPtoPF.Logging.Log.Write("Connection Failed: " + pf.ConnectionMessage);
                    }
                    break;
            }

            LPtoPF.Logging.Log.Write("Writing data out for Load Planning...");
            // The serialized root carries back the connection message, job list, new load IDs and
            // the copied lot, approval and route values.
            string json_file = JsonSerializer.Serialize(pfr);
            File.WriteAllText(request_path, json_file);

            LPtoPF.Logging.Log.Write("Attempting to disconnect from PowerFab...");
            // Disconnect runs for every command that reached the switch, including after a failed
            // connection, and its failure is only logged.
            bool success_flg = LPtoPF.Disconnect.DisconnectFromPowerFab(ref fsAPI, ref err);
            if (!success_flg)
            {
                LPtoPF.Logging.Log.Write("Unable to disconnect from PowerFab: " + err);
            }
            LPtoPF.Logging.Log.Write("Ok done.");
        }

        /// <summary>
        /// Returns an empty string on success or the connect error text on failure, and as a side
        /// effect fills ConnectionGUID.
        /// </summary>
        private static string ConnectToPowerFab(ref LPtoPF.Coms.PowerFab pf_from_lp)
        {
            LPtoPF.Logging.Log.Write("Attempting to connect to PowerFab...");
            string err = "";
            // The user and password from the settings pass through EncryptOrDecrypt before they
            // are sent, rather than being used as read from the file; the port is sent as text.
            bool success_flg = LPtoPF.Connect.ConnectToPowerFab(
                                            ref fsAPI,
                                            pf_from_lp.Settings.IP,
                                            pf_from_lp.Settings.Port.ToString(),
                                            LPtoPF.Security.Security.EncryptOrDecrypt(pf_from_lp.Settings.User),
                                            LPtoPF.Security.Security.EncryptOrDecrypt(pf_from_lp.Settings.Password),
                                            ref ConnectionGUID,
                                            ref err);
            if (!success_flg)
            {
                LPtoPF.Logging.Log.Write("Unable to connect to PowerFab: " + err);
                return err;
            }
            else
            {
                LPtoPF.Logging.Log.Write("Connection Succeeded.");
                return "";
            }
        }
    }
}
