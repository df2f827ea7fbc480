using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Security;
using Sybenex.Licensing.BraneRix;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Session;

namespace Sybenex.Example
{
    /// <summary>
    /// Plays the workstation front end: reads the licence status, logs on to the product server,
    /// prints the user and the server status callbacks, and logs off.
    /// SybenexExample [--host H] [--port P] [--user U] [--password W]; defaults from App.config.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The agent's settings name their files relative to the application's folder, and the
            // licence engine keeps its files under SystemRoot.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Only when SystemRoot is unset: a folder under the application stands in for it, with
            // a System32 folder, so paths under SystemRoot\System32 exist.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SystemRoot")))
            {
                string strSystemRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "systemroot");
                Directory.CreateDirectory(Path.Combine(strSystemRoot, "System32"));
                Environment.SetEnvironmentVariable("SystemRoot", strSystemRoot);
            }

            // A setting missing from App.config is null. SecurityElement.Escape(null) gives null
            // and concatenation treats that as empty, so the element is sent empty.
            string strHost = ConfigurationManager.AppSettings["ServerHost"];
            string strPort = ConfigurationManager.AppSettings["ServerPort"];
            string strUser = ConfigurationManager.AppSettings["UserName"];
            string strPassword = ConfigurationManager.AppSettings["Password"];
            // Options come in pairs. A trailing option with no value is ignored, so "--host a
            // --port" keeps the configured port.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--host": strHost = args[i + 1]; break;
                    case "--port": strPort = args[i + 1]; break;
                    case "--user": strUser = args[i + 1]; break;
                    case "--password": strPassword = args[i + 1]; break;
                    // Exit code 2 is for a bad option. 1 is for a failed Initialize or Connect,
                    // and 0 is for success.
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }

            // The licence status is only printed; an unauthorised result does not stop the run.
            Console.WriteLine("Licence: " + new SELREVEXLicenseAdapter().IsAuthorized());

            IEnumRuntimeData runtimeData = new RuntimeDataCollection();
            SybenexSession session = new SybenexSession();
            TRESULT result = session.Initialize(ref runtimeData);
            if (result != TRESULT.TR_OK)
            {
                Console.Error.WriteLine("Initialize failed: " + result);
                return 1;
            }
            session.SubscribeForServerStatusCallback(status => Console.WriteLine("Server status: " + status));

            // Every value is escaped, so characters such as & or < in a password cannot break the
            // XML.
            result = session.Connect(
                "<SessionConnectInfo><ServerConnectInfo>" +
                "<IPAddress>" + SecurityElement.Escape(strHost) + "</IPAddress><PortNumber>" + SecurityElement.Escape(strPort) + "</PortNumber>" +
                "<UserName>" + SecurityElement.Escape(strUser) + "</UserName><Password>" + SecurityElement.Escape(strPassword) + "</Password>" +
                "<WorkstationName>" + SecurityElement.Escape(Environment.MachineName) + "</WorkstationName>" +
                "</ServerConnectInfo><ControllerConnectInfo><IPAddress>" + SecurityElement.Escape(strHost) + "</IPAddress><PortNumber>0</PortNumber></ControllerConnectInfo></SessionConnectInfo>");
            Console.WriteLine("Connect: " + result);
            if (result == TRESULT.TR_OK)
            {
                ISybenexSession user = session;
                Console.WriteLine("User " + user.UserID + " (" + user.UserClass + "), PIN " + user.PinNumber + ", monitor " + user.MonitorNumber + " " + user.MonitorName +
                    ", server " + user.ServerVersion + ", language " + user.LanguageID + ", workstation " + session.WorkstationID + ", video output " + session.VideoOutputID);
                DataSet privileges, layouts, smartParts;
                session.GetUserPrivileges(out privileges);
                session.GetLayoutSmartpartInfo(out layouts, out smartParts);
                Console.WriteLine("Privileges " + privileges.Tables[0].Rows.Count + ", layouts " + layouts.Tables[0].Rows.Count + ", smart parts " + smartParts.Tables[0].Rows.Count);
                Console.WriteLine("Disconnect: " + session.Disconnect());
            }
            // CleanUp runs whether or not Connect succeeded, while Disconnect runs only after a
            // successful connect.
            session.CleanUp();
            return result == TRESULT.TR_OK ? 0 : 1;
        }
    }
}
