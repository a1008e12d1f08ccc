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
			SqlDataReader dr=myProcProvider.GetUserDefineProcName() as SqlDataReader;
			if(dr!=null)
			{
				while(dr.Read())
					Console.WriteLine(dr.GetString(0));
			}
		}

		[Test]
		public void TestGetProcParameterInfo()
		{
			string connStr="user id=sa;password=<password>;data source=(local);database=bugcrasher";
			ProcProvider myProcProvider=new ProcProvider(connStr);
			SqlDataReader dr=myProcProvider.GetProcParameterInfo("prApp_bugs_insert") as SqlDataReader;
			if(dr!=null)
			{
				while(dr.Read())
					Console.WriteLine("{0},{1},{2},{3}",dr.GetString(3),dr.GetValue(4),dr.GetValue(5),dr.GetValue(7));	
			}	
		}

		[Test]
		public void TestCreateInsertMethod()
		{
			string connStr="user id=sa;password=<password>;data source=(local);database=bugcrasher";
			ProcProvider myProcProvider=new ProcProvider(connStr);
			MethodCreator myMethodCreator=new MethodCreator("BugCrasher");
			using(SqlDataReader dr=myProcProvider.GetProcParameterInfo("prApp_bugs_insert") as SqlDataReader)
			{
				myMethodCreator.drParameter=dr;
				myMethodCreator.CreateCode("prApp_bugs_insert");	
			}
			Console.WriteLine(myMethodCreator.sb);
		}
	}
}
