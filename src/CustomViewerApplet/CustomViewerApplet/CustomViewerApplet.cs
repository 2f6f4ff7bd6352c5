/*
 * Shows a pop-up grid of parcels, addresses, property records or assets chosen by a moniker and a
 * list of numeric keys. A caller invokes InitView, which validates the keys and builds an "in (…)"
 * filter. It registers the matching collection component, stores the page settings in applet
 * state, loads the component and opens CustomViewerPage. When that page loads, InitialLoad reads
 * the stored settings back to configure the grid columns and the browser title.
 * CleanUpStateSettings removes both state values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Property;
using Welririx.AssetManagement;

namespace Welririx.Core
{
    public partial class CustomViewerApplet : ChildVisualApplet
    {
        #region Members

        /// <summary>
        /// Control ID of the grid that InitialLoad looks up and configures.
        /// </summary>
        private string m_GRID = "gViewer";
       
        /// <summary>
        /// Each moniker is both a switch label in InitView and, with "Collection" appended, the
        /// component name passed to NewComponent (e.g. "Welririx.Property.ParcelCollection").
        /// </summary>
        private const string m_PARCELMONIKER = "Welririx.Property.Parcel";
        private const string m_ADDRESSMONIKER = "Welririx.Property.Address";
        private const string m_PROPERTYMONIKER = "Welririx.Property.PropertyInformation";
        private const string m_ASSETMONIKER = "Welririx.AssetManagement.Asset";
        
        /// <summary>
        /// Name under which the loaded collection is registered in CompList; the grid binds to the
        /// same name in AddGridSettings, so the two must match.
        /// </summary>
        private const string m_COMPONENT = "mainComp";
        private const string m_MONIKER = "moniker";
        private const string m_SETTINGS = "Settings";

        /// <summary>
        /// Kept in applet state rather than fields so values written during InitView are still
        /// available when InitialLoad runs for the opened page.
        /// </summary>
        private string Moniker { get { return (string)GetStateValue(m_MONIKER); } set { SaveStateValue(m_MONIKER, value); } }   
        private PageSettings Settings { get { return (PageSettings)GetStateValue(m_SETTINGS); } set { SaveStateValue(m_SETTINGS, value); } }
        
        #endregion

        #region Properties

        /// <summary>
        /// URL of the window that InitView opens after the component loads.
        /// </summary>
        protected override string PageUrl { get { return PagePath + "/CustomViewerPage.aspx"; } }

        #endregion

        #region Constructor 
        
        public CustomViewerApplet()
        {
        }

        #endregion

        #region Page Settings
        
        /// <summary>
        /// Holds everything needed to show one entity type: titles, the grid's key column, column
        /// definitions and the filter passed to the component's Load.
        /// </summary>
        public class PageSettings
        {
            public string pageTitle;
            public string gridTitle;
            public string keyColumn;
            public GridColumnCollection columns;
            public DBOperativeCollection oWhere;

            /// <summary>
            /// Adds numColumns blank columns for the subclass constructors to fill by index. For
            /// zero or negative counts the columns field is left untouched, but oWhere is reset in
            /// every case.
            /// </summary>
            public void InitColumns(int numColumns)
            {
                if (numColumns > 0)
                {
                    columns = new GridColumnCollection();

                    for (int i = 0; i < numColumns; i++)
                    {
                        GridColumn column = new GridColumn();
                        columns.Add(column);
                    }
                }
                oWhere = new DBOperativeCollection();
            }
        }
        
        /// <summary>
        /// In each subclass, column 0 is the always-hidden key column. Column 1 is the visible one,
        /// whose Zoom names a viewer applet and whose ZoomColumn points back at the key column's
        /// Bind.
        /// </summary>
        public class ParcelSettings : PageSettings
        {
            public ParcelSettings()
            {
                pageTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Parcel_PageTitle");
                InitColumns(2);
                keyColumn = "ParcelKey";

                gridTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Parcel_GridTitle");
                columns[0].DisplayName = "ParcelKey";
                columns[0].Bind = "ParcelKey";
                columns[0].DataType = DataType.Text;
                columns[0].HideAlways = true;

                columns[1].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Parcel_ParcelID");
                columns[1].Bind = "ParcelID";
                columns[1].DataType = DataType.Text;
                columns[1].Zoom = "Welririx.Property.ParcelViewerApplet";
                columns[1].ZoomColumn = columns[0].Bind; 
            }
        }

        /// <summary>
        /// Asset rows bind to "ID", and the constructor also sets a fixed width of 150 on that
        /// column.
        /// </summary>
        public class AssetSettings : PageSettings
        {
            public AssetSettings()
            {
                pageTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_PageTitle");
                InitColumns(2);
                keyColumn = "AssetKey";

                gridTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_GridTitle");
                columns[0].DisplayName = "AssetKey";
                columns[0].Bind = "AssetKey";
                columns[0].DataType = DataType.Text;
                columns[0].HideAlways = true;

                columns[1].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_UnitID");
                columns[1].Bind = "ID";
                columns[1].DataType = DataType.Text;
                columns[1].Zoom = "Welririx.AssetManagement.AssetInfoViewerApplet";
                columns[1].ZoomColumn = columns[0].Bind;
                columns[1].Width = 150;
            }

            /// <summary>
            /// Relies on the constructor having already created exactly two columns, so the three
            /// added here land at indexes 2, 3 and 4; all three are List-typed.
            /// </summary>
            public void AddLinearAssetColumns()
            {
                columns.Add(new GridColumn());
                columns.Add(new GridColumn());
                columns.Add(new GridColumn());

                columns[2].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_UnitIDType");
                columns[2].Bind = "UnitIDType.ComponentTypeCode";
                columns[2].DataType = DataType.List;
                columns[2].Width = 75;

                columns[3].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_UnitID2");
                columns[3].Bind = "ID2";
                columns[3].DataType = DataType.List;
                columns[3].Width = 150;

                columns[4].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Asset_UnitIDType2");
                columns[4].Bind = "UnitIDType2.ComponentTypeCode";
                columns[4].DataType = DataType.List;
                columns[4].Width = 75;
            }
        }

        public class PropertySettings : PageSettings
        {
            public PropertySettings()
            {
                pageTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Property_PageTitle");
                InitColumns(2);
                keyColumn = "PropertyKey";

                gridTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Property_GridTitle");
                columns[0].DisplayName = "PropertyKey";
                columns[0].Bind = "PropertyKey";
                columns[0].DataType = DataType.Text;
                columns[0].HideAlways = true;
                
                columns[1].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Property_ParcelID");
                columns[1].Bind = "PropertyID";
                columns[1].DataType = DataType.Text;
                columns[1].Zoom = "Welririx.Property.PropertyViewerApplet";
                columns[1].ZoomColumn = columns[0].Bind;    
            }
        }
 
        public class AddressSettings : PageSettings
         {
            public AddressSettings()
            {
                pageTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Address_PageTitle");
                InitColumns(2);
                keyColumn = "AddressKey";
                
                gridTitle = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Address_GridTitle");
                columns[0].DisplayName = "AddressKey";
                columns[0].Bind = "AddressKey";
                columns[0].DataType = DataType.Text;
                columns[0].HideAlways = true;
                 
                columns[1].DisplayName = ServerApplication.Strings.LoadLocalString("CustomViewerApplet_Address_Address");
                columns[1].Bind = "StringRepresentation";
                columns[1].DataType = DataType.Text;
                columns[1].Zoom = "Welririx.Property.AddressViewerApplet";
                columns[1].ZoomColumn = columns[0].Bind;
            }
        }
        
        #endregion

        #region Implementation

        protected override Result SetDefaultValues()
        {
            return base.SetDefaultValues();
        }

        /// <summary>
        /// Runs the base load first and configures the grid only on success. Settings must already
        /// have been stored by InitView, since it supplies the grid setup and the title pushed to
        /// the browser as a script command.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            
            result = base.InitialLoad();

            if (result.IsSuccess)
            {
                Grid grid = (Grid)this.FindControl(m_GRID);
                result = AddGridSettings(grid, Settings);
                //Set the viewer's title
                Page.AddCommand(new CmdRenderScript("document.title='" + Settings.pageTitle + "'"));
            }

            return result;
        }

        /// <summary>
        /// Drops this applet's own state entries before letting the base class clean up the rest.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(m_MONIKER);
            ClearStateValue(m_SETTINGS);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Parses a single "moniker,key,key…" string. For example, "Welririx.Property.Parcel, 12,
        /// 7" gives the moniker "Welririx.Property.Parcel" and the keys " 12" and " 7". A string
        /// with no comma makes Substring throw, which the catch turns into an error Result.
        /// </summary>
        public Result InitView(string vals)
        {
            Result result = Result.Success;
            try
            {
                string moniker = vals.Substring(0, vals.IndexOf(",")).Trim();
                string allKeys = vals.Remove(0, vals.IndexOf(",") + 1);
                string[] keys = allKeys.Split(',');
                result = InitView(moniker, keys);
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);

            }
            return result;
        }

        /// <summary>
        /// Rebuilds the keys into a parenthesized list, e.g. {" 12"," 7"} becomes "(12,7)".
        /// NumberStyles.Integer accepts surrounding whitespace, but any key that is not a valid
        /// long, including an empty one, aborts with an error. Because each key is re-emitted from
        /// a parsed long, only digits, a minus sign and commas reach the filter text.
        /// </summary>
        public Result InitView( string moniker, string[] keys) 
        {
          Result result = Result.Success;
          string sWhere="";
          // The moniker is saved to state before validation, so it stays stored even when the
          // switch rejects it.
          Moniker = moniker;
          
          sWhere ="(";

            for (int i = 0; i < keys.Length; i++)
            {
                long key;
                if (!long.TryParse(keys[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out key))
                {
                    return new Result(-1, ResultSeverity.Error, new ArgumentException("Invalid key value.", "keys"));
                }
                sWhere += key.ToString(CultureInfo.InvariantCulture);
                if (i < (keys.Length - 1))
                {
                    sWhere +=",";
                }
            }
            sWhere +=")";
            switch (Moniker)
            {
                case m_ADDRESSMONIKER:
                    result = InitAddressSettings(sWhere);
                    break;
                case m_PARCELMONIKER:
                    result = InitParcelSettings(sWhere);
                    break;
                case m_PROPERTYMONIKER:
                    result = InitPropertySettings(sWhere);
                    break;
                case m_ASSETMONIKER:
                    result = InitAssetSettings(sWhere);
                    break;
                default:
                    // Unknown monikers return a Retry-severity result with a localized message
                    // instead of an exception.
                    result = new Result(-1, ResultSeverity.Retry, LoadLocalString("CustomViewerApplet_InvalidMoniker"));
                    break;
            }

            if (result.IsSuccess)
            {
                // Retrieves the collection the chosen Init*Settings method registered under
                // m_COMPONENT and loads it with the filter it built.
                IComponent selectedComponent = CompList.GetByID(m_COMPONENT);
                result = selectedComponent.Load(Settings.oWhere);
            }

            if (result.IsSuccess)
            {
                // The window opens only after the data has loaded successfully; 570 and 336 are
                // the dimensions passed to OpenWindow.
                result = OpenWindow(PageUrl, 570, 336);
            }

            return result;
        }

        /// <summary>
        /// When IsBrowser is true nothing is initialized and Success is returned.
        /// </summary>
        public Result InitView(string moniker, string[] keys, bool IsBrowser)
        {
            Result result = Result.Success;
            if (!IsBrowser) result = InitView(moniker, keys);
            return result;
        }

        /// <summary>
        /// Binds the grid to the registered component and adds only the columns whose DisplayName
        /// is non-empty. Any exception, such as a null DisplayName, becomes an error Result instead
        /// of propagating.
        /// </summary>
        private Result AddGridSettings(Grid grid, PageSettings settings)
        {
            Result result = Result.Success;

            try
            {
                grid.Title          = settings.gridTitle;
                grid.Bind           = m_COMPONENT;
                grid.KeyColumn      = settings.keyColumn;

                foreach (GridColumn column in settings.columns)
                {
                    if (column.DisplayName.Length > 0)
                    {
                        grid.Columns.Add(column);
                    }
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }
         
        /// <summary>
        /// Creates the parcel collection, registers it, and stores ParcelSettings whose filter
        /// restricts prclkey to the parsed key list.
        /// </summary>
        private Result InitParcelSettings( string sWhere)
        {
            Result result = Result.Success;
            IParcelCollection parcelCollection = (IParcelCollection)NewComponent(Moniker + "Collection",this.CurrentUser);

            if (parcelCollection != null && result.IsSuccess)
            { 
                //Add the component to the component list
                this.CompList.Add( m_COMPONENT, parcelCollection );

                    try
                    {
                        ParcelSettings settings = new ParcelSettings();
                        settings.oWhere.Add(new IDOpFreeForm("prclkey in " + sWhere));
                      
                        Settings = settings;
                    }
                    catch (Exception e)
                    {
                        result = new Result(-1, ResultSeverity.Error, e);
                    }
                 }
            return result;
            }

        /// <summary>
        /// Same sequence as for parcels, filtering on propkey.
        /// </summary>
        private Result InitPropertySettings( string sWhere)
        {
            Result result = Result.Success;
            IPropertyInformationCollection propCollection = (IPropertyInformationCollection)NewComponent(Moniker + "Collection", this.CurrentUser);

            if (propCollection != null && result.IsSuccess)
            {
                //Add the component to the component list
                this.CompList.Add(m_COMPONENT, propCollection);

                try
                {
                    PropertySettings settings = new PropertySettings();
                    settings.oWhere.Add(new IDOpFreeForm("propkey in " + sWhere));
               
                    Settings = settings;
                }
                catch (Exception e)
                {
                    result = new Result(-1, ResultSeverity.Error, e);
                }
            }
            return result;
        }
    
        /// <summary>
        /// Same sequence as for parcels, filtering on addrkey.
        /// </summary>
        private Result InitAddressSettings( string sWhere)
        {
            Result result = Result.Success;
            IAddressCollection addrCollection = (IAddressCollection)NewComponent(Moniker + "Collection", this.CurrentUser);

            if (addrCollection != null && result.IsSuccess)
            {
                //Add the component to the component list
                this.CompList.Add(m_COMPONENT, addrCollection);

                try
                {
                    AddressSettings settings = new AddressSettings();
                    settings.oWhere.Add(new IDOpFreeForm("addrkey in " + sWhere));
              
                    Settings = settings;
                }
                catch (Exception e)
                {
                    result = new Result(-1, ResultSeverity.Error, e);
                }
            }
            return result;
        }

        /// <summary>
        /// Same sequence as for parcels, but it also adds the three extra asset columns before
        /// filtering on assetkey.
        /// </summary>
        private Result InitAssetSettings(string sWhere)
        {
            Result result = Result.Success;
            IAssetCollection assetCollection = (IAssetCollection)NewComponent(Moniker + "Collection", this.CurrentUser);

            if (assetCollection != null && result.IsSuccess)
            {
                //Add the component to the component list
                this.CompList.Add(m_COMPONENT, assetCollection);

                try
                {
                    AssetSettings settings = new AssetSettings();
                    settings.AddLinearAssetColumns();
                    settings.oWhere.Add(new IDOpFreeForm("assetkey in " + sWhere));

                    Settings = settings;
                }
                catch (Exception e)
                {
                    result = new Result(-1, ResultSeverity.Error, e);
                }
            }
            return result;
        }
   
        #endregion
    }
}
