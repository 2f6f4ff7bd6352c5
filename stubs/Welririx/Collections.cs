// Stand-in of the Welririx business components that the Custom Viewer applet loads:
// each collection reads its table from Data.xml in place of the database.
using System;
using System.Data;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public abstract class BusinessCollection : IComponent
    {
        private readonly string m_Table;

        public DataRow[] Rows { get; private set; }

        protected BusinessCollection(string table) { m_Table = table; }

        // Keeps the rows of the table that match all the where fragments.
        public Result Load(DBOperativeCollection where)
        {
            Result result = Result.Success;
            try
            {
                DataSet data = new DataSet();
                data.ReadXml(Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "Data.xml"));
                Rows = data.Tables[m_Table].Select(string.Join(" AND ", where.Select(w => w.Where)));
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }
            return result;
        }
    }
}

namespace Welririx.Property
{
    using Welririx.Core.Business;

    public interface IParcelCollection : IComponent { }
    public interface IPropertyInformationCollection : IComponent { }
    public interface IAddressCollection : IComponent { }

    public class ParcelCollection : BusinessCollection, IParcelCollection { public ParcelCollection() : base("Parcel") { } }
    public class PropertyInformationCollection : BusinessCollection, IPropertyInformationCollection { public PropertyInformationCollection() : base("PropertyInformation") { } }
    public class AddressCollection : BusinessCollection, IAddressCollection { public AddressCollection() : base("Address") { } }
}

namespace Welririx.AssetManagement
{
    using Welririx.Core.Business;

    public interface IAssetCollection : IComponent { }

    public class AssetCollection : BusinessCollection, IAssetCollection { public AssetCollection() : base("Asset") { } }
}
