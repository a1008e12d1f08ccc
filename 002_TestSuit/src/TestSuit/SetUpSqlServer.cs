/*
 * Once before the tests in this namespace, starts the SqlServer listener loaded with
 * bugcrasher.sql.
 */
using NUnit.Framework;

namespace TestSuit
{
	[SetUpFixture]
	public class SetUpSqlServer
	{
		[OneTimeSetUp]
		public void StartSqlServer()
		{
			SqlServer.Program.Start(new string[]{TestContext.CurrentContext.TestDirectory+"/bugcrasher.sql"});
		}
	}
}
