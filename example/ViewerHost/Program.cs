// The start: does the host application's part for the Custom Viewer applet.
// Usage: ViewerHost.exe "moniker,key,key"
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Welririx.Core;

namespace ViewerHost
{
    /// <summary>
    /// CreateApplicationHost returns a proxy into a new web app domain, so the host class must be a
    /// MarshalByRefObject.
    /// </summary>
    public class Program : MarshalByRefObject
    {
        public static int Main(string[] args)
        {
            // The exe runs from the web root's bin folder, where the new app domain loads this
            // type from.
            string webRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Program host = (Program)ApplicationHost.CreateApplicationHost(typeof(Program), "/", webRoot);
            return host.Run(args[0]);
        }

        /// <summary>
        /// A null lease never expires, so the proxy stays usable.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        // Runs inside the web application: opens the viewer, writes its page and closes it.
        public int Run(string vals)
        {
            CustomViewerApplet applet = new CustomViewerApplet();
            Result result = applet.InitView(vals);
            if (!result.IsSuccess)
            {
                Console.WriteLine(result.Message);
                return 1;
            }
            Console.WriteLine("Window: " + applet.WindowUrl + " (" + applet.WindowWidth + " x " + applet.WindowHeight + ")");
            // Substring(2) drops the "~/" prefix: "~/CustomViewerPage.aspx" is requested as
            // "CustomViewerPage.aspx", with the page written to standard output.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(applet.WindowUrl.Substring(2), "", Console.Out));
            Console.Out.Flush();
            applet.Close();
            return 0;
        }
    }
}
