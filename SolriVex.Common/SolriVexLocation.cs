using System.Data;

namespace SolriVex.Common;

/// <summary>
/// Typed DataSet of SolriVex.Location.Config: where the Admin Service is and which group to ask it for.
/// </summary>
public class SolriVexLocation : DataSet
{
    public SolriVexLocation()
    {
        DataSetName = "SolriVexLocation";
        Tables.Add(new ClientRecordDataTable());
    }

    public ClientRecordDataTable ClientRecord => (ClientRecordDataTable)Tables["ClientRecord"];

    public class ClientRecordDataTable : TypedTable<ClientRecordRow>
    {
        public ClientRecordDataTable() : base("ClientRecord", "ConfigFileLocation", "SolriVexListConfigFileName")
        {
        }
    }

    public class ClientRecordRow : DataRow
    {
        public ClientRecordRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string ConfigFileLocation => (string)this["ConfigFileLocation"];

        public string SolriVexListConfigFileName => (string)this["SolriVexListConfigFileName"];
    }
}
