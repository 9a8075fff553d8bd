// Stand-in for the fsResponse classes that are made from the FabSuite XML response schema (shipped
// with FabSuiteAPI.dll, which no package registry serves). Only the elements that Communicator
// reads are declared; XmlSerializer skips the rest.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace fsResponse
{
    /// <summary>
    /// The whole answer to one FabSuiteXMLRequest: XMLError texts on a fatal error, else one
    /// element per command, named as the command.
    /// </summary>
    [XmlRoot("FabSuiteXMLResponse")]
    public class FabSuiteXMLResponse
    {
        [XmlElement("XMLError")]
        public List<string> XMLError;
        public fsresConnect Connect;
        public fsresCommand Close;
        public fsresGetProductionControlJobs GetProductionControlJobs;
        public fsresProductionControlLoadResult ProductionControlLoad_Insert;
        public fsresCommand ProductionControlLoad_Delete;
        public fsresProductionControlLoadResult ProductionControlLoad_Get;
        public fsresProductionControlLoadInputOptionsGet ProductionControlLoad_InputOptions_Get;
        public fsresProductionControlLoadRemainingGet ProductionControlLoadRemaining_Get;
        public fsresCommand ProductionControlLoadMaterial_Add;
    }

    public class fsresCommand
    {
        public bool Successful;
        public string ErrorMessage;
    }

    public class fsresConnect : fsresCommand
    {
        public string ConnectionGUID;
    }

    public class fsresGetProductionControlJobs : fsresCommand
    {
        [XmlElement("ProductionControlJob")]
        public List<fsresGetProductionControlJobs_ProductionControlJob> ProductionControlJob;
    }

    public class fsresGetProductionControlJobs_ProductionControlJob
    {
        public string ProductionControlID;
        public string JobNumber;
    }

    /// <summary>ProductionControlLoad_Insert and ProductionControlLoad_Get answer the same ResultData.</summary>
    public class fsresProductionControlLoadResult : fsresCommand
    {
        public fsresProductionControlLoad_ResultData ResultData;
    }

    public class fsresProductionControlLoad_ResultData
    {
        [XmlElement("ProductionControlLoad")]
        public List<fsresProductionControlLoad> ProductionControlLoad;
    }

    public class fsresProductionControlLoad
    {
        public string ProductionControlLoadID;
        public string LoadNumber;
    }

    public class fsresProductionControlLoadInputOptionsGet : fsresCommand
    {
        public fsresProductionControlLoadInputOptionsGet_ResultData ResultData;
    }

    public class fsresProductionControlLoadInputOptionsGet_ResultData
    {
        public fsresProductionControlLoadInputOptions InputOptions;
    }

    public class fsresProductionControlLoadInputOptions
    {
        [XmlElement("ShippingDestinationGroup")]
        public List<fsresProductionControlLoadInputOptionsShippingDestinationGroup> ShippingDestinationGroup;
    }

    public class fsresProductionControlLoadInputOptionsShippingDestinationGroup
    {
        public fsresShippingDestinationGroup ShippingDestinationGroup;
    }

    public class fsresShippingDestinationGroup
    {
        public string ShippingDestinationGroupID;
        public string DestinationGroup;
    }

    public class fsresProductionControlLoadRemainingGet : fsresCommand
    {
        public fsresProductionControlLoadRemainingGet_ResultData ResultData;
    }

    public class fsresProductionControlLoadRemainingGet_ResultData
    {
        [XmlElement("ProductionControlLoadRemaining")]
        public List<fsresProductionControlLoadRemaining> ProductionControlLoadRemaining;
    }

    public class fsresProductionControlLoadRemaining
    {
        public string ProductionControlItemID;
        public string SequenceID;
        public string MainMarkDisplay;
        public string SequenceDisplay;
        public string LotNumberDisplay;
        public fsresDisplayValue ApprovalStatus;
        public fsresDisplayValue ShippingRoute;
    }

    public class fsresDisplayValue
    {
        [XmlText]
        public string Value;
    }
}
