/*
 * Integration tests for two helpers, run against a live local SQL Server database. ProcProvider
 * lists the user stored procedures and returns their parameters as a data reader. MethodCreator
 * reads that reader and writes data-access code text into its sb buffer. Each test builds its own
 * provider, so no state is shared between tests. The expected strings depend on the exact
 * procedures, parameter order and column layout in the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NUnit.Framework;
using BaseLib;

namespace TestSuit
{
	[TestFixture]
	public class TestBaseLib
	{
		public TestBaseLib()
		{
		}
		[Test]
		public void TestGetUserDefineProcName()
		{
			string connStr="user id=sa;password=<password>;data source=(local);database=bugcrasher";
			ProcProvider myProcProvider=new ProcProvider(connStr);
			// If the result is not a SqlDataReader, dr becomes null and the loop is skipped.
			// myNames then stays empty and the assertion fails.
			SqlDataReader dr=myProcProvider.GetUserDefineProcName() as SqlDataReader;
			string myNames="";
			if(dr!=null)
			{
				while(dr.Read())
				{
					Console.WriteLine(dr.GetString(0));
					myNames+=dr.GetString(0)+";";
				}
			}
			// The names come back in alphabetical order, each followed by ';'.
			Assert.That(myNames,Is.EqualTo("prApp_bugs_insert;prApp_bugs_select;prApp_bugs_types;"));
		}

		[Test]
		public void TestGetProcParameterInfo()
		{
			string connStr="user id=sa;password=<password>;data source=(local);database=bugcrasher";
			ProcProvider myProcProvider=new ProcProvider(connStr);
			SqlDataReader dr=myProcProvider.GetProcParameterInfo("prApp_bugs_insert") as SqlDataReader;
			string myRows="";
			if(dr!=null)
			{
				while(dr.Read())
				{
					// Columns 3, 4, 5 and 7 are read by position. The expected string shows the
					// return-value row first, where column 4 is 5.
					Console.WriteLine("{0},{1},{2},{3}",dr.GetString(3),dr.GetValue(4),dr.GetValue(5),dr.GetValue(7));	
					myRows+=string.Format("{0},{1},{2},{3};",dr.GetString(3),dr.GetValue(4),dr.GetValue(5),dr.GetValue(7));
				}
			}	
			Assert.That(myRows,Is.EqualTo("@RETURN_VALUE,5,4,10;@title,1,12,100;@priority,1,4,10;@created,1,11,23;@bug_id,2,4,10;"));
		}

		[Test]
		public void TestGetEveryProcParameterInfo()
		{
			ProcProvider myProcProvider=new ProcProvider("user id=sa;password=<password>;data source=(local);database=bugcrasher");
			string myProcNames="";
			// Passing null returns parameter rows for every procedure rather than just one.
			using(IDataReader dr=myProcProvider.GetProcParameterInfo(null))
			{
				while(dr.Read())
					myProcNames+=dr.GetInt16(4)==5?dr.GetString(2)+";":"";
			}
			Assert.That(myProcNames,Is.EqualTo("prApp_bugs_insert;prApp_bugs_select;prApp_bugs_types;"));
		}

		[Test]
		public void TestUnknownDatabase()
		{
			ProcProvider myProcProvider=new ProcProvider("user id=sa;password=<password>;data source=(local);database=nosuchdb");
			// Creating the provider does not fail; the exception only comes when the query runs.
			Assert.Throws<SqlException>(()=>myProcProvider.GetUserDefineProcName());
		}

		[Test]
		public void TestCreateInsertMethod()
		{
			string connStr="user id=sa;password=<password>;data source=(local);database=bugcrasher";
			ProcProvider myProcProvider=new ProcProvider(connStr);
			MethodCreator myMethodCreator=new MethodCreator("BugCrasher");
			using(SqlDataReader dr=myProcProvider.GetProcParameterInfo("prApp_bugs_insert") as SqlDataReader)
			{
				// drParameter must be set before CreateCode, and CreateCode has to read it inside
				// the using block, since the reader is closed afterwards.
				myMethodCreator.drParameter=dr;
				myMethodCreator.CreateCode("prApp_bugs_insert");	
			}
			Console.WriteLine(myMethodCreator.sb);
			// The @RETURN_VALUE row produces no line. Input parameters get a null size, while the
			// output @bug_id gets 10, its column 7 value.
			Assert.That(myMethodCreator.sb.ToString(),Is.EqualTo("Database db = DatabaseFactory.CreateDatabase( \"BugCrasher\" );\n"
				+"DBCommandWrapper cmdWrapper = db.GetStoredProcCommandWrapper( \"prApp_bugs_insert\" );\n"
				+"cmdWrapper.AddInParameter( \"@title\", DbType.String, null );\n"
				+"cmdWrapper.AddInParameter( \"@priority\", DbType.Int32, null );\n"
				+"cmdWrapper.AddInParameter( \"@created\", DbType.DateTime, null );\n"
				+"cmdWrapper.AddOutParameter( \"@bug_id\", DbType.Int32, 10 );\n"));
		}

		[Test]
		public void TestCreateCodeDbTypes()
		{
			ProcProvider myProcProvider=new ProcProvider("user id=sa;password=<password>;data source=(local);database=bugcrasher");
			MethodCreator myMethodCreator=new MethodCreator("BugCrasher");
			using(IDataReader dr=myProcProvider.GetProcParameterInfo("prApp_bugs_types"))
			{
				myMethodCreator.drParameter=dr;
				myMethodCreator.CreateCode("prApp_bugs_types");
			}
			// Pairs of SQL type and expected DbType; each procedure parameter is named after its
			// SQL type.
			string[] myTypes=("bit Boolean tinyint Byte smallint Int16 bigint Int64 decimal Decimal numeric Decimal float Double real Single text String "
				+"nchar String nvarchar String ntext String binary Binary varbinary Binary image Binary uniqueidentifier Guid").Split(' ');
			string myLines="";
			// The loop steps by 2 to read each type and its DbType together.
			for(int i=0;i<myTypes.Length;i+=2)
				myLines+="cmdWrapper.AddInParameter( \"@"+myTypes[i]+"\", DbType."+myTypes[i+1]+", null );\n";
			// EndWith skips the Database line and checks only the command line and the parameter
			// lines, in order.
			Assert.That(myMethodCreator.sb.ToString(),Does.EndWith("( \"prApp_bugs_types\" );\n"+myLines));
		}
	}
}
