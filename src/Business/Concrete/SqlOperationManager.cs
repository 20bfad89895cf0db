/*
 * Runs SQL against the database whose connection string is read once at construction, and returns
 * the results as ADO.NET tables. ExecuteProcedure calls a stored procedure with parameter types
 * chosen from the values and returns a DataSet. ExecuteQuery runs command text with parameter
 * types inferred by AddWithValue and returns one DataTable. Both add "@" in front of each
 * dictionary key, open and dispose a new connection per call, and log failures through
 * LoggerManager.ErrorLog before rethrowing.
 */
namespace AlvoDex.Business.Concrete
{
    using Business.Abstract;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class SqlOperationManager : ISqlOperationService
    {
        private string ConnectionString;

        

        /// <summary>
        /// If getConnectionString throws, the error is logged and ConnectionString stays null.
        /// Every later call then fails when it opens a connection, and that error is logged and
        /// rethrown there.
        /// </summary>
        public SqlOperationManager()
        {
            try
            {
                this.ConnectionString = Services.AppOperationServices.getConnectionString();
            }
            catch (Exception ex)
            {
                LoggerManager.ErrorLog(ex.ToString());
              
            }



        }

     


        public DataSet ExecuteProcedure(string ProcedureName, Dictionary<string, object> Params)
        {
            DataSet dt = new DataSet();
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(ProcedureName, connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        // A null dictionary runs the procedure with no parameters.
                        if (Params == null)
                        {
                            Params = new Dictionary<string, object>();
                        }

                        foreach (KeyValuePair<string, object> item in Params)
                        {
                            // NVarChar is the fallback for every type not listed below. For
                            // example, 5 maps to Int, 2.5 (a double) to Decimal, true to Bit, and
                            // a long or a string to NVarChar.
                            SqlDbType DataType = SqlDbType.NVarChar;
                            object DataValue = item.Value;


                            // A null value is sent as an empty string, not as SQL NULL.
                            if (item.Value == null)
                            {
                                DataType = SqlDbType.NVarChar;
                                DataValue = "";
                            }
                            else if (item.Value.GetType() == typeof(int))
                            {
                                DataType = SqlDbType.Int;
                            }
                            else if (item.Value.GetType() == typeof(decimal) || item.Value.GetType() == typeof(double))
                            {
                                DataType = SqlDbType.Decimal;
                            }
                            else if (item.Value.GetType() == typeof(DateTime))
                            {
                                DataType = SqlDbType.DateTime;
                            }
                            else if (item.Value.GetType() == typeof(bool))
                            {
                                DataType = SqlDbType.Bit;
                            }

                            // Keys are given without "@", so a key "code" binds the procedure
                            // parameter @code.
                            cmd.Parameters.Add("@" + item.Key, DataType).Value = DataValue;
                        }


                        connection.Open();
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {

                            // Each result set the procedure returns becomes its own table in the
                            // DataSet.
                            sda.Fill(dt);
                        }


                    }
                }





            }
            catch (Exception ex)
            {
                LoggerManager.ErrorLog(ex.ToString());
                throw;
            }


            return dt;

        }

        public DataTable ExecuteQuery(string QueryString, Dictionary<string, object> Params)
        {

            DataTable dataTable = new DataTable();
            try
            {




                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {

                    connection.Open();


                    SqlCommand cmd = new SqlCommand(QueryString, connection);

                    if (Params == null)
                    {
                        Params = new Dictionary<string, object>();
                    }

                    foreach (KeyValuePair<string, object> item in Params)
                    {
                        // AddWithValue infers the SQL type from the value's runtime type.
                        cmd.Parameters.AddWithValue("@" + item.Key, item.Value);
                    }
                    // DataTable.Load takes the columns and rows of the reader's first result set.
                    dataTable.Load(cmd.ExecuteReader());




                }



            }
            catch (Exception ex)
            {

                LoggerManager.ErrorLog(ex.ToString());
                throw;
            }


            return dataTable;
        }
    }
}
