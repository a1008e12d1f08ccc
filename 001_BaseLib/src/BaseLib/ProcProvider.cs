/*
 * Opens SQL Server readers for code generation: one lists procedure names from sysobjects filtered
 * by type and category, and the other runs the sp_sproc_columns system procedure to get one
 * procedure's parameter rows. Both methods create a fresh connection from the stored connection
 * string and return an open reader that closes its connection when the reader is closed. The
 * caller owns each reader and must close it.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

namespace BaseLib
{
    public class ProcProvider
    {
        #region Private field declare

        /// <summary>
        /// Get stored procedure name for Database
        /// </summary>
        private const string GetProcNameSql = "SELECT name FROM sysobjects WHERE type = 'p' and category = '0'";

        private string _connString;
        /// <summary>
        /// Write-only; a new value affects only readers opened afterwards.
        /// </summary>
        public string connString
        {
            set { _connString = value; }
        }

        #endregion

        #region Constructor

        public ProcProvider( string connectionString )
        {
            _connString = connectionString;
        }

        #endregion

        #region Interface Method

        /// <summary>
        /// Get database user defined stored procedures' name
        /// </summary>
        /// <returns></returns>
        public IDataReader GetUserDefineProcName()
        {
            SqlConnection conn = new SqlConnection( _connString );
            SqlCommand selectCommand = new SqlCommand();
            selectCommand.CommandText = ProcProvider.GetProcNameSql;
            selectCommand.Connection = conn;

            try
            {
                conn.Open();
                // CloseConnection ties the connection's lifetime to the returned reader, because
                // this method returns before any rows are read.
                return selectCommand.ExecuteReader( CommandBehavior.CloseConnection );
            }
            catch ( SqlException ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get stored procedure's parameters' name and data type for specified stored procedure
        /// </summary>
        /// <param name="procName"></param>
        /// <returns></returns>
        public IDataReader GetProcParameterInfo( string procName )
        {
            // The system procedure is called by name, so CommandType must be set to
            // StoredProcedure below.
            string strProcInfoSql = "sp_sproc_columns";
            SqlConnection conn = new SqlConnection( _connString );
            SqlCommand selectCommand = new SqlCommand();
            selectCommand.CommandText = strProcInfoSql;
            selectCommand.CommandType = CommandType.StoredProcedure;
            // When the name is null, no @procedure_name argument is sent.
            if ( procName != null )
            {
                selectCommand.Parameters.AddWithValue( "@procedure_name", procName );
            }
            selectCommand.Connection = conn;

            try
            {
                conn.Open();
                return selectCommand.ExecuteReader( CommandBehavior.CloseConnection );
            }
            catch ( SqlException ex )
            {
                throw ex;
            }
        }

        #endregion
    }
}
