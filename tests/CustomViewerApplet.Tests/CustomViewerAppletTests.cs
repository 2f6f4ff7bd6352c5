/*
 * xUnit tests of CustomViewerApplet, which are run in two ways. Most call InitView directly and
 * then check four things: the rows loaded into the component registered as "mainComp", the popup
 * window's URL and size, the "Settings" state, and the result's severity. The Example tests
 * instead start ViewerHost.exe under mono as a separate process and search the HTML it writes to
 * standard output. Both paths read their records through the collection classes, so the expected
 * keys, titles and cell texts depend on that data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welririx.Core.Business;
using Xunit;

namespace Welririx.Core.Tests
{
    public class CustomViewerAppletTests
    {
        /// <summary>
        /// Casts the "mainComp" component to BusinessCollection and parses each row's key column
        /// from string to int. The cast to string holds because a DataSet that infers its schema
        /// from XML gives text columns. Keys come back in the order the rows were selected.
        /// </summary>
        private static int[] LoadedKeys(CustomViewerApplet applet, string keyColumn)
        {
            BusinessCollection component = (BusinessCollection)applet.CompList.GetByID("mainComp");
            return component.Rows.Select(row => int.Parse((string)row[keyColumn])).ToArray();
        }

        /// <summary>
        /// Each case gives a moniker, its key column and the visible column headers in order. Asset
        /// has four headers, which the params array takes. Asking for keys "1" and "3" must yield
        /// exactly {1, 3}, so a loader that also returned key 2 would fail.
        /// </summary>
        [Theory]
        [InlineData("Welririx.Property.Parcel", "ParcelKey", "Parcel ID")]
        [InlineData("Welririx.Property.PropertyInformation", "PropertyKey", "Property ID")]
        [InlineData("Welririx.Property.Address", "AddressKey", "Address")]
        [InlineData("Welririx.AssetManagement.Asset", "AssetKey", "Unit ID", "Unit ID Type", "Unit ID 2", "Unit ID Type 2")]
        public void InitView_LoadsExactlyTheGivenKeysAndOpensThePopup(string moniker, string keyColumn, params string[] headers)
        {
            CustomViewerApplet applet = new CustomViewerApplet();
            Result result = applet.InitView(moniker, new[] { "1", "3" });

            Assert.True(result.IsSuccess, result.Message);
            Assert.Equal(new[] { 1, 3 }, LoadedKeys(applet, keyColumn));
            Assert.Equal("~/CustomViewerPage.aspx", applet.WindowUrl);
            Assert.Equal(570, applet.WindowWidth);
            Assert.Equal(336, applet.WindowHeight);
            // Columns marked HideAlways are dropped before the comparison, so hidden key columns
            // may be added freely without breaking the test.
            CustomViewerApplet.PageSettings settings = (CustomViewerApplet.PageSettings)applet.GetStateValue("Settings");
            Assert.Equal(headers, settings.columns.Where(column => !column.HideAlways).Select(column => column.DisplayName));
        }

        private static string RunExample(string argument)
        {
            // The project root is five directories above the test output folder, and the example's
            // path is built from it. The argument is quoted so that it reaches Main as a single
            // args[0].
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../..");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "src/CustomViewerApplet/CustomViewerApplet/bin/ViewerHost.exe") + "\" \"" + argument + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            Process process = Process.Start(start);
            // Standard output is read to its end before WaitForExit; waiting first could stall if
            // the child fills the pipe. Exit code 0 means Run reached Close without a failed
            // InitView.
            string html = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.Equal(0, process.ExitCode);
            return html;
        }

        [Fact]
        public void Example_RendersTheChosenParcelsInThePopupPage()
        {
            // Checks the title script, the caption with the single visible header, and a zoom link
            // per chosen key. The parcel text of key 2 must be absent.
            string html = RunExample("Welririx.Property.Parcel,1,3");
            Assert.Contains("document.title='Parcels'", html);
            Assert.Contains("<caption>Selected parcels</caption><tr><th>Parcel ID</th></tr>", html);
            Assert.Contains("<a href=\"?zoom=Welririx.Property.ParcelViewerApplet&amp;key=1\">010-120-001</a>", html);
            Assert.Contains("<a href=\"?zoom=Welririx.Property.ParcelViewerApplet&amp;key=3\">010-125-017</a>", html);
            Assert.DoesNotContain("010-120-002", html);
        }

        [Fact]
        public void Example_ShowsEachAssetUnitIDWithItsOwnType()
        {
            string html = RunExample("Welririx.AssetManagement.Asset,1");
            // The first unit ID is a zoom link. Each ID is followed directly by its own type cell,
            // and the second ID is plain text.
            Assert.Contains(">WM-1001</a></td><td>WM</td><td>WM-1002</td><td>SN</td></tr>", html);
        }

        [Fact]
        public void InitView_OneString_OpensTheViewerOrFailsWithoutAComma()
        {
            CustomViewerApplet applet = new CustomViewerApplet();
            // The space after the comma is tolerated, so key 2 still loads. A string with no comma
            // fails with Error.
            Assert.True(applet.InitView("Welririx.Property.Parcel, 2").IsSuccess);
            Assert.Equal(new[] { 2 }, LoadedKeys(applet, "ParcelKey"));

            Result result = new CustomViewerApplet().InitView("Welririx.Property.Parcel");
            Assert.Equal(ResultSeverity.Error, result.Severity);
        }

        [Fact]
        public void InitView_IsBrowser_OpensTheViewerOnlyWhenFalse()
        {
            CustomViewerApplet browser = new CustomViewerApplet();
            // With the browser flag set, InitView succeeds without opening a window or registering
            // "mainComp".
            Assert.True(browser.InitView("Welririx.Property.Parcel", new[] { "1" }, true).IsSuccess);
            Assert.Null(browser.WindowUrl);
            Assert.Null(browser.CompList.GetByID("mainComp"));

            CustomViewerApplet client = new CustomViewerApplet();
            Assert.True(client.InitView("Welririx.Property.Parcel", new[] { "1" }, false).IsSuccess);
            Assert.Equal("~/CustomViewerPage.aspx", client.WindowUrl);
        }

        [Fact]
        public void InitView_Refuses_AKeyThatIsNotAWholeNumberAndAnUnknownMoniker()
        {
            CustomViewerApplet applet = new CustomViewerApplet();
            // A key that is not a whole number fails with Error before any component is added or
            // any window is opened. An unknown moniker instead gives Retry with a fixed message.
            Result result = applet.InitView("Welririx.Property.Parcel", new[] { "1", "x" });
            Assert.Equal(ResultSeverity.Error, result.Severity);
            Assert.Null(applet.CompList.GetByID("mainComp"));
            Assert.Null(applet.WindowUrl);

            result = new CustomViewerApplet().InitView("Welririx.Property.Lot", new[] { "1" });
            Assert.Equal(ResultSeverity.Retry, result.Severity);
            Assert.Equal("The viewer cannot show this kind of record.", result.Message);
        }

        [Fact]
        public void Close_ClearsTheMonikerAndSettingsState()
        {
            CustomViewerApplet applet = new CustomViewerApplet();
            Assert.True(applet.InitView("Welririx.Property.Address", new[] { "2" }).IsSuccess);
            Assert.NotNull(applet.GetStateValue("Settings"));

            // After Close, both the "moniker" and "Settings" keys read back as null.
            Assert.True(applet.Close().IsSuccess);
            Assert.Null(applet.GetStateValue("moniker"));
            Assert.Null(applet.GetStateValue("Settings"));
        }
    }
}
