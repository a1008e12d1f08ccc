using System;
using System.Text;
using System.Data.Common;
using System.Data;

namespace BaseLib
{
    public class MethodCreator
    {
        private string databaseName = "";
        public IDataReader drParameter;
        public StringBuilder sb = new StringBuilder();

        public MethodCreator( string dbName )
        {
            databaseName = dbName;
        }

        public void CreateCode( string procName )
        {
            sb.Append( CreateDataBase( databaseName ) ).Append( "\n" )
                .Append( CreateCommand( procName ) ).Append( "\n" );

            while ( drParameter.Read() )
            {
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
            string strDatabaseInfo = "";
            strDatabaseInfo = "Database db = DatabaseFactory.CreateDatabase( \"" + dbName + "\" );";
            return strDatabaseInfo;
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
            string strCommand = "";
            strCommand = "DBCommandWrapper cmdWrapper = db.GetStoredProcCommandWrapper( \"" + procName + "\" );";
            return strCommand;
        }

        private string GetColumnDataType( int dataType )
        {
            string strColType = "";
            switch ( dataType )
            {
                case -7:
                    break;
                case -2:
                    break;
                case -5: //   SQLServer:bigint,  BigInt
                    break;
                case -4:
                    break;
                case -11:
                    break;
                case -3: //  SQLServer: varbinary,
                    break;
                case -10: //   SQLServer: ntext
                    break;
                case -8: //SQLServer: nchar,
                    break;
                case -9: //SQLServer: nvarchar,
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
                    break;
                case 3://SQLServer, decimal;
                    break;
                case 4://Int
                    strColType = "DbType.Int32";
                    break;
                case 5://  Smallint
                    break;
                case 6://     Float
                    break;
                case 7://     SQLServer:real
                    break;
                case 8:
                    break;
                case 9:
                    break;
                case 10:
                    break;
                case -6://    TinyInt
                    break;
                case -1://    SQLServer:Text
                    break;
            }

            return strColType;
        }
    }
}
