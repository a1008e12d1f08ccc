/*
 * Generates C# source text that calls a stored procedure: a database-creation statement, a command
 * statement, and one add-parameter statement per row of a parameter reader, all appended to a
 * shared StringBuilder. CreateCode drives the work by reading the public drParameter reader row by
 * row. It passes each row's columns to CreateAddParameter, which turns the numeric type code into
 * a DbType name through GetColumnDataType. The reader must be assigned before CreateCode is
 * called, and the builder keeps growing across calls.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data;

namespace BaseLib
{
    public class MethodCreator
    {
        /// <summary>
        /// Set once by the constructor and written between quotes in the CreateDataBase output.
        /// </summary>
        private string databaseName = "";
        /// <summary>
        /// Must be assigned and positioned before its first row when CreateCode runs; columns 3, 4,
        /// 5 and 7 are read as string, Int16, Int16 and Int32, so the reader's column types must
        /// match.
        /// </summary>
        public IDataReader drParameter;
        /// <summary>
        /// Never cleared here, so each CreateCode call appends to the text of earlier calls.
        /// </summary>
        public StringBuilder sb = new StringBuilder();

        public MethodCreator( string dbName )
        {
            databaseName = dbName;
        }

        public void CreateCode( string procName )
        {
            // The header lines come first because the parameter statements that follow refer to
            // cmdWrapper.
            sb.Append( CreateDataBase( databaseName ) ).Append( "\n" )
                .Append( CreateCommand( procName ) ).Append( "\n" );

            // Reads the reader to its end, so a second call sees no rows unless drParameter is
            // replaced.
            while ( drParameter.Read() )
            {
                // Rows whose column 4 is 5 emit nothing; every other row adds a line ending in
                // ';', even when CreateAddParameter returns an empty string.
                if ( drParameter.GetInt16( 4 ) != 5 )
                {
                    sb.Append( this.CreateAddParameter( drParameter.GetString( 3 ),
                        drParameter.GetInt16( 4 ), drParameter.GetInt16( 5 ),
                        drParameter.GetInt32( 7 ) ) );
                    sb.Append( ";\n" );
                }
            }
        }

        public string CreateDataBase( string dbName )
        {
            return "Database db = DatabaseFactory.CreateDatabase( \"" + dbName + "\" );";
        }

        private string CreateAddParameter( string parmName, int columnType, int dataType, int length )
        {
            string strAddParameter = "";
            string strDataType = this.GetColumnDataType( dataType );
            string strInParameter = "cmdWrapper.AddInParameter( \"";
            string strOutParameter = "cmdWrapper.AddOutParameter( \"";

            switch ( columnType )
            {
                case 1://parameter is input parameter
                    strAddParameter = strInParameter + parmName + "\", " + strDataType + ", null )";
                    break;
                case 2://parameter is output parameter
                    strAddParameter = strOutParameter + parmName + "\", " + strDataType + ", " + length + " )";
                    break;
            }

            return strAddParameter;
        }

        private string CreateCommand( string procName )
        {
            return "DBCommandWrapper cmdWrapper = db.GetStoredProcCommandWrapper( \"" + procName + "\" );";
        }

        /// <summary>
        /// Maps a numeric type code to the text of a DbType member; several codes share one result,
        /// and unlisted codes return an empty string, which leaves a blank type argument in the
        /// generated call.
        /// </summary>
        private string GetColumnDataType( int dataType )
        {
            string strColType = "";
            switch ( dataType )
            {
                case -7:
                    strColType = "DbType.Boolean";
                    break;
                case -2:
                    strColType = "DbType.Binary";
                    break;
                case -5: //   SQLServer:bigint,  BigInt
                    strColType = "DbType.Int64";
                    break;
                case -4:
                    strColType = "DbType.Binary";
                    break;
                case -11:
                    strColType = "DbType.Guid";
                    break;
                case -3: //  SQLServer: varbinary,
                    strColType = "DbType.Binary";
                    break;
                case -10: //   SQLServer: ntext
                    strColType = "DbType.String";
                    break;
                case -8: //SQLServer: nchar,
                    strColType = "DbType.String";
                    break;
                case -9: //SQLServer: nvarchar,
                    strColType = "DbType.String";
                    break;
                case 1://   SQLServer:char,
                    strColType = "DbType.String";
                    break;
                case 12://SQLSERVER:varchar,
                    strColType = "DbType.String";
                    break;
                case 11:
                    strColType = "DbType.DateTime";
                    break;
                case 2:
                    strColType = "DbType.Decimal";
                    break;
                case 3://SQLServer, decimal;
                    strColType = "DbType.Decimal";
                    break;
                case 4://Int
                    strColType = "DbType.Int32";
                    break;
                case 5://  Smallint
                    strColType = "DbType.Int16";
                    break;
                case 6://     Float
                    strColType = "DbType.Double";
                    break;
                case 7://     SQLServer:real
                    strColType = "DbType.Single";
                    break;
                case 8:
                    strColType = "DbType.Double";
                    break;
                case 9:
                    strColType = "DbType.Date";
                    break;
                case 10:
                    strColType = "DbType.Time";
                    break;
                case -6://    TinyInt
                    strColType = "DbType.Byte";
                    break;
                case -1://    SQLServer:Text
                    strColType = "DbType.String";
                    break;
            }

            return strColType;
        }
    }
}
