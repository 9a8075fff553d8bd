/*
 * Each test gets its own temporary folder, copies the two sample files into it and points
 * XDG_DATA_HOME and POWERFAB_DATA there. Run then invokes the entry point with one action and
 * captures its log. Request and Change read and rewrite the "root" object of the request file
 * between runs. Assertions check the log, the request file and the PowerFab XML data file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Runs the program's entry point on copies of stubs/data.json and stubs/powerfab.xml. The tests
/// share environment variables, so they stay in this one class and run one at a time.
/// </summary>
public class ProgramTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with a fresh directory and
    /// untouched copies of the files.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private string RequestPath => folder + @"\DesignData\nortavan\data.json";
    private string DataPath => Path.Combine(folder, "powerfab.xml");

    public ProgramTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        Environment.SetEnvironmentVariable("POWERFAB_DATA", DataPath);
        File.Copy("data.json", RequestPath);
        File.Copy("powerfab.xml", DataPath);
    }

    private string Run(string action)
    {
        StringWriter log = new StringWriter();
        // Log.Write uses Console.WriteLine, so redirecting standard output here captures the whole
        // run's log.
        Console.SetOut(log);
        // Main takes a string array, so that array is wrapped in the object array that Invoke
        // expects.
        typeof(LPtoPF.Coms.PowerFab).Assembly.EntryPoint.Invoke(null, new object[] { new[] { action } });
        // Every run must end with the "Ok done." line, even when a sync logs failures.
        Assert.EndsWith("Ok done." + Environment.NewLine, log.ToString());
        return log.ToString();
    }

    private JsonNode Request()
    {
        return JsonNode.Parse(File.ReadAllText(RequestPath))["root"];
    }

    private void Change(Action<JsonNode> change)
    {
        JsonNode file = JsonNode.Parse(File.ReadAllText(RequestPath));
        change(file["root"]);
        File.WriteAllText(RequestPath, file.ToJsonString());
    }

    [Fact]
    public void TestConnectionReportsSuccessAndWrongPassword()
    {
        Assert.Contains("Connection Succeeded.", Run("TestConnection"));
        Assert.Equal("", (string)Request()["ConnectionMessage"]);

        // The password is stored encrypted, and the same XOR call encrypts it. The server then
        // finds no user matching "wrong" and reports its error text.
        Change(root => root["Settings"]["Password"] = LPtoPF.Security.Security.EncryptOrDecrypt("wrong"));
        Run("TestConnection");
        Assert.Equal("Invalid username or password", (string)Request()["ConnectionMessage"]);
    }

    [Fact]
    public void GetProductionControlIDsListsEveryJob()
    {
        string log = Run("GetProductionControlIDs");
        // Jobs come back in the data file's order, so the sample must hold exactly these two jobs
        // in this order.
        Assert.Equal(new[] { "2401:101", "2402:102" }, Request()["ProductionControlJobs"].AsArray().Select(x => x["JobNumber"] + ":" + x["ProductionControlID"]));
        Assert.Contains("  Job: 2402", log);
    }

    [Fact]
    public void SyncWithPowerFabRebuildsLoadsAndFillsPieces()
    {
        Run("SyncWithPowerFab");
        JsonNode request = Request();
        Assert.Equal(new[] { "1", "2" }, request["Loads"].AsArray().Select(x => (string)x["ProductionControlLoadID"]));
        Assert.Equal("LOT-B For Fabrication Rail", request["PowerFabData"][2]["LotNumberDisplay"] + " " + request["PowerFabData"][2]["ApprovalStatus"] + " " + request["PowerFabData"][2]["ShippingRoute"]);

        // The second run deletes the loads of the first and makes them anew.
        Run("SyncWithPowerFab");
        // Insert takes NextLoadID and increments it, so after 1 and 2 from the first run the
        // rebuilt loads get 3 and 4.
        Assert.Equal(new[] { "3", "4" }, Request()["Loads"].AsArray().Select(x => (string)x["ProductionControlLoadID"]));
        XElement[] loads = XElement.Load(DataPath).Descendants("Load").ToArray();
        // Each load reads as "loadID:itemID=quantity", one pair per Material element.
        Assert.Equal(new[] { "3:1=2 2=2", "4:1=2 3=3" }, loads.Select(x => x.Attribute("ProductionControlLoadID").Value + ":" + String.Join(" ", x.Elements().Select(y => y.Attribute("ProductionControlItemID").Value + "=" + y.Attribute("Quantity").Value))));
    }

    [Fact]
    public void SyncWithPowerFabLogsFailuresAndGoesOn()
    {
        Change(root =>
        {
            // No load has the ID 99, so its delete fails and the run logs that and goes on.
            root["DeletedPowerFabLoads"] = new JsonArray("99");
            // Asking for 5 pieces where only 2 remain makes ProductionControlLoadMaterial_Add fail
            // for that item.
            root["Loads"][0]["Load"][1]["Quantity"] = 5;
        });
        string log = Run("SyncWithPowerFab");
        Assert.Contains("Attempt to delete 99 failed: No load has the ID 99.", log);
        Assert.Contains("Unable to add load material: Only 2 of C1 remain to be loaded, 5 asked", log);
        // The other material additions still go through, leaving three Material elements.
        Assert.Equal(3, XElement.Load(DataPath).Descendants("Material").Count());
    }
}
