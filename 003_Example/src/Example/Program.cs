/*
 * Uses the connection string in args[0] to list the user-defined procedures. For each one, a fresh
 * MethodCreator is given the database name from that same string. It turns the procedure's
 * parameter reader into code, and the procedure name and the built text are printed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseLib;

namespace Example
{
    public class Program
    {
        public static void Main( string[] args )
        {
            ProcProvider procProvider = new ProcProvider( args[0] );
            string strDatabaseName = new SqlConnectionStringBuilder( args[0] ).InitialCatalog;
            using ( IDataReader drProcName = procProvider.GetUserDefineProcName() )
            {
                while ( drProcName.Read() )
                {
                    string strProcName = drProcName.GetString( 0 );
                    MethodCreator methodCreator = new MethodCreator( strDatabaseName );
                    // Opening the reader inside the using disposes it as soon as CreateCode
                    // returns, before the next procedure's parameter reader is opened.
                    using ( methodCreator.drParameter = procProvider.GetProcParameterInfo( strProcName ) )
                    {
                        methodCreator.CreateCode( strProcName );
                    }
                    Console.WriteLine( strProcName );
                    Console.WriteLine( methodCreator.sb );
                }
            }
        }
    }
}
