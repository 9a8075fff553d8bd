using System.Xml.Linq;

namespace LPtoPF
{
    public static class Disconnect
    {
        /// <summary>Closes the connection to PowerFab. Returns false with err set when that fails.</summary>
        public static bool DisconnectFromPowerFab(ref FabSuite.FabSuiteAPI.IFabSuiteAPI fsAPI, ref string err)
        {
            return FabSuiteRequest.Send(ref fsAPI, null, new XElement("Close"), x => x.Close, ref err) != null;
        }
    }
}
