using System;
using System.Collections;
using System.Data;

namespace SolriVex.Common;

/// <summary>
/// Table of a typed DataSet: string columns, rows of type TRow, enumerable as its rows.
/// </summary>
public abstract class TypedTable<TRow> : DataTable where TRow : DataRow
{
    protected TypedTable(string tableName, params string[] columnNames) : base(tableName)
    {
        foreach (string columnName in columnNames)
        {
            Columns.Add(columnName, typeof(string));
        }
    }

    public IEnumerator GetEnumerator()
    {
        return Rows.GetEnumerator();
    }

    protected override Type GetRowType()
    {
        return typeof(TRow);
    }

    protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
    {
        return (DataRow)Activator.CreateInstance(typeof(TRow), builder);
    }
}
