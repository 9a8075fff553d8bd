using System.Xml.Linq;
using fsResponse;

namespace LPtoPF
{
    public static class Connect
    {
        /// <summary>
        /// Connects directly to the PowerFab server and hands back the ConnectionGUID that every
        /// later request is sent with. Returns false with err set when the server refuses.
        /// </summary>
        public static bool ConnectToPowerFab(ref FabSuite.FabSuiteAPI.IFabSuiteAPI fsAPI, string IPAddress, string PortNumber, string Username, string Password, ref string ConnectionGUID, ref string err)
        {
            XElement command = new XElement("Connect", new XElement("IPAddress", IPAddress), new XElement("PortNumber", PortNumber), new XElement("Username", Username), new XElement("Password", Password));
            fsresConnect result = FabSuiteRequest.Send(ref fsAPI, null, command, x => x.Connect, ref err);
            if (result == null)
            {
                return false;
            }
            ConnectionGUID = result.ConnectionGUID;
            return true;
        }
    }
}
