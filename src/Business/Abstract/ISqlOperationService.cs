/*
 * Runs a named stored procedure into a DataSet, or a query into a DataTable, with parameters
 * passed by name.
 */
namespace AlvoDex.Business.Abstract
{
    using System.Collections.Generic;
    using System.Data;

    public interface ISqlOperationService
    {
        DataSet ExecuteProcedure(string ProcedureName, Dictionary<string, object> Params);
        DataTable ExecuteQuery(string QueryString, Dictionary<string, object> Params);
    }
}
