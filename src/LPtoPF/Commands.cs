using System.Collections.Generic;
using System.Xml.Linq;
using fsResponse;
using IFabSuiteAPI = FabSuite.FabSuiteAPI.IFabSuiteAPI;

// One class per PowerFab object that Communicator works on. Each command resets err to "" and sets
// it to the server's error text when the request fails.
namespace LPtoPF.Commands
{
    public static class ProductionControlJobs
    {
        /// <summary>Every production control job in PowerFab, or null on failure.</summary>
        public static List<fsresGetProductionControlJobs_ProductionControlJob> Get(ref IFabSuiteAPI fsAPI, string ConnectionGUID, ref string err)
        {
            return FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, new XElement("GetProductionControlJobs"), x => x.GetProductionControlJobs, ref err)?.ProductionControlJob;
        }
    }

    public static class ProductionControlLoad
    {
        /// <summary>Deletes the load together with the material it holds.</summary>
        public static bool DeleteLoadAndMaterial(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlID, string ProductionControlLoadID, ref string err)
        {
            XElement command = new XElement("ProductionControlLoad_Delete", new XElement("ProductionControlLoadID", ProductionControlLoadID));
            return FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoad_Delete, ref err) != null;
        }

        /// <summary>Creates the load under its name and returns its new ID, or "" on failure.</summary>
        public static string Insert(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlID, Coms.PowerFabLoad load, ref string err)
        {
            XElement command = new XElement("ProductionControlLoad_Insert", new XElement("ProductionControlID", ProductionControlID), new XElement("LoadNumber", load.Name));
            fsresProductionControlLoadResult result = FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoad_Insert, ref err);
            return result == null ? "" : result.ResultData.ProductionControlLoad[0].ProductionControlLoadID;
        }

        /// <summary>The job's loads, load number to ProductionControlLoadID; empty on failure.</summary>
        public static Dictionary<string, string> GetDict(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlID, ref string err)
        {
            Dictionary<string, string> loads = new Dictionary<string, string>();
            XElement command = new XElement("ProductionControlLoad_Get", new XElement("ProductionControlID", ProductionControlID));
            fsresProductionControlLoadResult result = FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoad_Get, ref err);
            if (result != null)
            {
                foreach (fsresProductionControlLoad load in result.ResultData.ProductionControlLoad)
                {
                    loads[load.LoadNumber] = load.ProductionControlLoadID;
                }
            }
            return loads;
        }

        public static class InputOptions
        {
            /// <summary>The shipping destination groups of the job's loads, or null on failure.</summary>
            public static List<fsresProductionControlLoadInputOptionsShippingDestinationGroup> Get(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlID, ref string err)
            {
                XElement command = new XElement("ProductionControlLoad_InputOptions_Get", new XElement("ProductionControlID", ProductionControlID));
                return FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoad_InputOptions_Get, ref err)?.ResultData.InputOptions.ShippingDestinationGroup;
            }
        }
    }

    public static class ProductionControlLoadRemaining
    {
        /// <summary>The job's items in the shipping destination group ("" for none) that have pieces left to load, or null on failure.</summary>
        public static fsresProductionControlLoadRemainingGet_ResultData Get(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlID, string ShippingDestinationGroupID, ref string err)
        {
            XElement command = new XElement("ProductionControlLoadRemaining_Get", new XElement("ProductionControlID", ProductionControlID), new XElement("ShippingDestinationGroupID", ShippingDestinationGroupID));
            return FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoadRemaining_Get, ref err)?.ResultData;
        }
    }

    public static class ProductionControlLoadMaterial
    {
        /// <summary>Adds the quantity of one item in one sequence to the load.</summary>
        public static bool Add(ref IFabSuiteAPI fsAPI, string ConnectionGUID, string ProductionControlLoadID, string ProductionControlItemID, string SequenceID, string Quantity, ref string err)
        {
            XElement item = new XElement("AddItem", new XElement("ProductionControlItemID", ProductionControlItemID), new XElement("SequenceID", SequenceID), new XElement("Quantity", Quantity));
            XElement command = new XElement("ProductionControlLoadMaterial_Add", new XElement("ProductionControlLoadID", ProductionControlLoadID), item);
            return FabSuiteRequest.Send(ref fsAPI, ConnectionGUID, command, x => x.ProductionControlLoadMaterial_Add, ref err) != null;
        }
    }
}
