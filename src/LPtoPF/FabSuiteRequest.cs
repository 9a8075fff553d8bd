using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using fsResponse;

namespace LPtoPF
{
    /// <summary>
    /// Sends one command to PowerFab through the FabSuite XML API and reads its answer.
    /// </summary>
    internal static class FabSuiteRequest
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(FabSuiteXMLResponse));

        /// <summary>
        /// Resets err to "", then returns the command's answer picked from the response, or null
        /// with err set to the server's error text when the request or the command failed.
        /// </summary>
        internal static T Send<T>(ref FabSuite.FabSuiteAPI.IFabSuiteAPI fsAPI, string ConnectionGUID, XElement command, Func<FabSuiteXMLResponse, T> answer, ref string err) where T : fsresCommand
        {
            err = "";
            XElement request = new XElement("FabSuiteXMLRequest", new XElement("ConnectionGUID", ConnectionGUID), command);
            FabSuiteXMLResponse response = (FabSuiteXMLResponse)serializer.Deserialize(new StringReader(fsAPI.FabSuiteXML(request.ToString())));
            if (response.XMLError.Count > 0)
            {
                err = String.Join(" ", response.XMLError);
                return null;
            }
            T result = answer(response);
            if (!result.Successful)
            {
                err = result.ErrorMessage;
                return null;
            }
            return result;
        }
    }
}
