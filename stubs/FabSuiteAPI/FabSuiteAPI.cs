// Stand-in for FabSuiteAPI.dll, the FabSuite XML API of Tekla PowerFab, which no package registry
// serves. PowerFab itself is not rebuilt: this class keeps PowerFab's data in the XML file named by
// the environment variable POWERFAB_DATA (a sample is stubs/powerfab.xml), answers each request from
// it and saves each change back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FabSuite.FabSuiteAPI
{
    public interface IFabSuiteAPI
    {
        string FabSuiteXML(string XML);
    }

    public class FabSuiteAPI : IFabSuiteAPI
    {
        /// <summary>The ConnectionGUIDs handed out by Connect; Close ends them all.</summary>
        private readonly HashSet<string> connections = new HashSet<string>();

        /// <summary>
        /// Runs every command of one FabSuiteXMLRequest and answers one element per command. A fatal
        /// error (bad XML, unreadable data file, unknown ConnectionGUID) answers XMLError instead.
        /// </summary>
        public string FabSuiteXML(string XML)
        {
            XElement response = new XElement("FabSuiteXMLResponse");
            try
            {
                XElement request = XElement.Parse(XML);
                string path = Environment.GetEnvironmentVariable("POWERFAB_DATA") ?? throw new InvalidOperationException("POWERFAB_DATA names no PowerFab data file.");
                XDocument document = XDocument.Load(path);
                XElement data = document.Root;
                foreach (XElement command in request.Elements().Where(x => x.Name != "ConnectionGUID"))
                {
                    if (command.Name != "Connect" && command.Name != "Close" && !connections.Contains((string)request.Element("ConnectionGUID")))
                    {
                        throw new InvalidOperationException("Invalid ConnectionGUID.");
                    }
                    XElement result = new XElement(command.Name);
                    string error = Run(command, data, result);
                    result.AddFirst(new XElement("Successful", error == ""), new XElement("ErrorMessage", error));
                    response.Add(result);
                }
                document.Save(path);
            }
            catch (Exception e)
            {
                response.Add(new XElement("XMLError", e.Message));
            }
            return response.ToString();
        }

        /// <summary>Runs one command on the data, adds its answer to result and returns "" or the error text.</summary>
        private string Run(XElement command, XElement data, XElement result)
        {
            XElement job = data.Elements("Job").FirstOrDefault(x => Matches(x, command, "ProductionControlID"));
            XElement load = data.Descendants("Load").FirstOrDefault(x => Matches(x, command, "ProductionControlLoadID"));
            if (job == null && command.Element("ProductionControlID") != null)
            {
                return "No production control job has the ID " + (string)command.Element("ProductionControlID");
            }
            if (load == null && command.Element("ProductionControlLoadID") != null)
            {
                return "No load has the ID " + (string)command.Element("ProductionControlLoadID");
            }
            switch (command.Name.LocalName)
            {
                case "Connect":
                    if (!data.Elements("User").Any(x => Matches(x, command, "Username", "Password")))
                    {
                        return "Invalid username or password";
                    }
                    string guid = Guid.NewGuid().ToString();
                    connections.Add(guid);
                    result.Add(new XElement("ConnectionGUID", guid));
                    return "";
                case "Close":
                    connections.Clear();
                    return "";
                case "GetProductionControlJobs":
                    result.Add(data.Elements("Job").Select(x => new XElement("ProductionControlJob", AsElements(x))));
                    return "";
                case "ProductionControlLoad_Insert":
                    int id = (int)data.Attribute("NextLoadID");
                    data.SetAttributeValue("NextLoadID", id + 1);
                    job.Add(new XElement("Load", new XAttribute("ProductionControlLoadID", id), new XAttribute("LoadNumber", (string)command.Element("LoadNumber"))));
                    result.Add(new XElement("ResultData", new XElement("ProductionControlLoad", new XElement("ProductionControlLoadID", id))));
                    return "";
                case "ProductionControlLoad_Delete":
                    load.Remove();
                    return "";
                case "ProductionControlLoad_Get":
                    result.Add(new XElement("ResultData", job.Elements("Load").Select(x => new XElement("ProductionControlLoad", AsElements(x)))));
                    return "";
                case "ProductionControlLoad_InputOptions_Get":
                    result.Add(new XElement("ResultData", new XElement("InputOptions", data.Elements("ShippingDestinationGroup").Select(x => new XElement("ShippingDestinationGroup", new XElement("ShippingDestinationGroup", AsElements(x)))))));
                    return "";
                case "ProductionControlLoadRemaining_Get":
                    // "" asks for the items that are in no shipping destination group.
                    IEnumerable<XElement> items = job.Elements("Item").Where(x => ((string)x.Attribute("ShippingDestinationGroupID") ?? "") == (string)command.Element("ShippingDestinationGroupID") && Remaining(x) > 0);
                    result.Add(new XElement("ResultData", items.Select(x => new XElement("ProductionControlLoadRemaining", AsElements(x), new XElement("QuantityRemaining", Remaining(x))))));
                    return "";
                case "ProductionControlLoadMaterial_Add":
                    XElement add = command.Element("AddItem");
                    XElement item = load.Parent.Elements("Item").FirstOrDefault(x => Matches(x, add, "ProductionControlItemID", "SequenceID"));
                    if (item == null)
                    {
                        return "The load's job has no such item";
                    }
                    if ((int)add.Element("Quantity") > Remaining(item))
                    {
                        return String.Format("Only {0} of {1} remain to be loaded, {2} asked", Remaining(item), (string)item.Attribute("MainMarkDisplay"), (int)add.Element("Quantity"));
                    }
                    load.Add(new XElement("Material", add.Elements().Select(x => new XAttribute(x.Name, x.Value))));
                    return "";
            }
            return "Unknown command " + command.Name;
        }

        /// <summary>The item's total quantity less what the loads hold of it.</summary>
        private static int Remaining(XElement item)
        {
            IEnumerable<XElement> material = item.Parent.Descendants("Material").Where(x => (string)x.Attribute("ProductionControlItemID") == (string)item.Attribute("ProductionControlItemID") && (string)x.Attribute("SequenceID") == (string)item.Attribute("SequenceID"));
            return (int)item.Attribute("Quantity") - material.Sum(x => (int)x.Attribute("Quantity"));
        }

        /// <summary>Whether the record of the data file has the request's values of these names.</summary>
        private static bool Matches(XElement record, XElement request, params string[] names)
        {
            return names.All(x => (string)record.Attribute(x) == (string)request.Element(x));
        }

        /// <summary>A record of the data file as the response elements of the same names.</summary>
        private static IEnumerable<XElement> AsElements(XElement record)
        {
            return record.Attributes().Select(x => new XElement(x.Name, x.Value));
        }
    }
}
