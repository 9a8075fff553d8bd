using System.Collections.Generic;

// The request file (data.json) that Load Planning writes and reads back, as System.Text.Json
// reads and writes it: every public property under its own name.
namespace LPtoPF.Coms
{
    public class PowerFabRoot
    {
        public PowerFab root { get; set; }
    }

    public class PowerFab
    {
        /// <summary>"" after a successful connection, else the error text.</summary>
        public string ConnectionMessage { get; set; }
        public Settings Settings { get; set; }
        public List<ProductionControlJob> ProductionControlJobs { get; set; }
        public string ProductionControlID { get; set; }
        public List<PowerFabLoad> Loads { get; set; }
        public List<string> DeletedPowerFabLoads { get; set; }
        public List<LoadableGroup> PowerFabData { get; set; }
    }

    /// <summary>Where PowerFab is; User and Password are encrypted with LPtoPF.Security.</summary>
    public class Settings
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }

    public class ProductionControlJob
    {
        public ProductionControlJob(string JobNumber, string ProductionControlID)
        {
            this.JobNumber = JobNumber;
            this.ProductionControlID = ProductionControlID;
        }

        public string JobNumber { get; set; }
        public string ProductionControlID { get; set; }
    }

    public class PowerFabLoad
    {
        public string Name { get; set; }
        /// <summary>"" until the load is inserted into PowerFab.</summary>
        public string ProductionControlLoadID { get; set; }
        public List<LoadableGroup> Load { get; set; }
    }

    /// <summary>A quantity of one piece, identified by piecemark and sequence as displayed.</summary>
    public class LoadableGroup
    {
        public string Piecemark { get; set; }
        public string SequenceID { get; set; }
        public int Quantity { get; set; }
        public string LotNumberDisplay { get; set; }
        public string ApprovalStatus { get; set; }
        public string ShippingRoute { get; set; }
    }
}
