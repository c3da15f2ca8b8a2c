/*
 * Holds a group's application services as one DataSet with a single BusinessLayer table, one row
 * per service, read through typed string properties of BusinessLayerRow. Both constructors run
 * InitClass to build that table, and the serialization constructor only then calls
 * GetSerializationData, so the table exists before the serialized rows are read back into it.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace SolriVex.Common;

/// <summary>
/// Typed DataSet of a group's application services, as the Admin Service hands it over .NET Remoting.
/// </summary>
[Serializable]
public class SolriVexClient : DataSet
{
    public SolriVexClient()
    {
        InitClass();
    }

    /// <summary>
    /// Passing false tells the DataSet base not to build the schema itself, which leaves the table
    /// to InitClass.
    /// </summary>
    protected SolriVexClient(SerializationInfo info, StreamingContext context) : base(info, context, false)
    {
        InitClass();
        GetSerializationData(info, context);
    }

    /// <summary>
    /// The cast holds because InitClass adds a BusinessLayerDataTable under exactly this name.
    /// </summary>
    public BusinessLayerDataTable BusinessLayer => (BusinessLayerDataTable)Tables["BusinessLayer"];

    private void InitClass()
    {
        DataSetName = "SolriVexClient";
        Tables.Add(new BusinessLayerDataTable());
    }

    public class BusinessLayerDataTable : TypedTable<BusinessLayerRow>
    {
        /// <summary>
        /// Every listed column is created as a string column, in this order.
        /// </summary>
        public BusinessLayerDataTable() : base("BusinessLayer", "UniqueName", "CommonName", "ProductName", "ClientVersionNo", "ClientExecutableName", "ClientURL", "ClientEmbeddedAssemblyName", "ClientEmbeddedFileName")
        {
        }
    }

    public class BusinessLayerRow : DataRow
    {
        public BusinessLayerRow(DataRowBuilder builder) : base(builder)
        {
        }

        /// <summary>
        /// Each property casts the cell to string, so reading a cell that holds DBNull throws
        /// instead of returning null.
        /// </summary>
        public string UniqueName => (string)this["UniqueName"];

        public string CommonName => (string)this["CommonName"];

        public string ProductName => (string)this["ProductName"];

        public string ClientVersionNo => (string)this["ClientVersionNo"];

        public string ClientExecutableName => (string)this["ClientExecutableName"];

        public string ClientURL => (string)this["ClientURL"];

        public string ClientEmbeddedAssemblyName => (string)this["ClientEmbeddedAssemblyName"];

        public string ClientEmbeddedFileName => (string)this["ClientEmbeddedFileName"];
    }
}
