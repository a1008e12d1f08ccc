// Stand-in for Microsoft SQL Server: TDS on 127.0.0.1:1433, a database per .sql script named on the command line (its
// CREATE TABLE and CREATE PROC[EDURE]s). Answers the login, SELECT ... FROM sysobjects [WHERE ...] and sp_sproc_columns; else a SQL error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SqlServer
{
	public class Program
	{
		// SQL type, ODBC DATA_TYPE, PRECISION when none is declared
		static string[] typeTable=("bit -7 1 tinyint -6 3 smallint 5 5 int 4 10 bigint -5 19 decimal 3 18 numeric 2 18 money 3 19 float 6 15 real 7 7 "
			+"datetime 11 23 char 1 1 varchar 12 1 nchar -8 1 nvarchar -9 1 binary -2 1 varbinary -3 1 text -1 2147483647 ntext -10 1073741823 "
			+"image -4 2147483647 uniqueidentifier -11 36").Split(' ');
		static string[] sprocColumns="PROCEDURE_QUALIFIER PROCEDURE_OWNER PROCEDURE_NAME COLUMN_NAME COLUMN_TYPE DATA_TYPE TYPE_NAME PRECISION".Split(' ');
		static byte[] collation={9,4,0xD0,0,0x34};
		static StringComparer ignoreCase=StringComparer.OrdinalIgnoreCase;
		static Dictionary<string,List<Dictionary<string,string>>> sysobjects=new Dictionary<string,List<Dictionary<string,string>>>(ignoreCase);
		static Dictionary<string,List<object[]>> sprocRows=new Dictionary<string,List<object[]>>(ignoreCase);

		public static void Main(string[] args)
		{
			Start(args);
			Task.Delay(-1).Wait();
		}

		public static void Start(string[] scripts)
		{
			foreach(string script in scripts)
				Load(Path.GetFileNameWithoutExtension(script),File.ReadAllText(script));
			TcpListener listener=new TcpListener(IPAddress.Loopback,1433);
			listener.Start();
			Task.Run(()=>
			{
				while(true)
				{
					Stream stream=listener.AcceptTcpClient().GetStream();
					Task.Run(()=>Serve(stream));
				}
			});
		}

		static void Load(string dbName,string sql)
		{
			sysobjects[dbName]=new List<Dictionary<string,string>>();
			sprocRows[dbName]=new List<object[]>();
			foreach(Match m in Regex.Matches(sql,@"CREATE\s+(?:TABLE\s+(\w+)|PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\b)",RegexOptions.IgnoreCase|RegexOptions.Singleline))
			{
				string name=m.Groups[1].Value+m.Groups[2].Value;
				// Each object gets only name, type and category, with category always 0. SQL
				// Server's sysobjects has many more columns; selecting any other column here fails
				// the query.
				sysobjects[dbName].Add(new Dictionary<string,string>(ignoreCase){{"name",name},{"type",m.Groups[1].Success?"U":"P"},{"category","0"}});
				if(m.Groups[2].Success)
					sprocRows[dbName].Add(SprocRow(dbName,name,"@RETURN_VALUE",5,"int",""));
				foreach(Match p in Regex.Matches(m.Groups[3].Value,@"(@\w+)\s+(\w+)\s*(?:\(\s*(\d+)[^)]*\))?([^,]*)"))
				{
					int columnType=Regex.IsMatch(p.Groups[4].Value,@"\bOUT(PUT)?\b",RegexOptions.IgnoreCase)?2:1;
					sprocRows[dbName].Add(SprocRow(dbName,name,p.Groups[1].Value,columnType,p.Groups[2].Value.ToLower(),p.Groups[3].Value));
				}
			}
		}

		static object[] SprocRow(string dbName,string procName,string parmName,int columnType,string typeName,string length)
		{
			int i=Array.IndexOf(typeTable,typeName);
			return new object[]{dbName,"dbo",procName,parmName,(short)columnType,short.Parse(typeTable[i+1]),typeName,int.Parse(length!=""?length:typeTable[i+2])};
		}

		static void Serve(Stream stream)
		{
			string dbName=null;
			using(stream)
			{
				while(true)
				{
					// a message is packets of an 8-byte header and data, the last one with status bit 1
					MemoryStream message=new MemoryStream();
					byte[] header=new byte[8];
					do
					{
						stream.ReadExactly(header);
						byte[] data=new byte[(header[2]<<8|header[3])-8];
						stream.ReadExactly(data);
						message.Write(data);
					} while((header[1]&1)==0);
					byte[] reply;
					try
					{
						reply=Answer(header[0],message.ToArray(),ref dbName);
					}
					catch(Exception ex)
					{
						reply=Bytes((byte)0xAA,(short)(14+ex.Message.Length*2),50000,(byte)1,(byte)16,(short)ex.Message.Length,ex.Message,new byte[6],Done(0xFD,2,0));
					}
					stream.Write(Bytes(new byte[]{4,1,(byte)((reply.Length+8)>>8),(byte)(reply.Length+8),0,0,1,0},reply));
				}
			}
		}

		static byte[] Answer(int type,byte[] data,ref string dbName)
		{
			int at=type==0x12?0:BitConverter.ToInt32(data,0);
			switch(type)
			{
				case 0x12: // PRELOGIN: VERSION, ENCRYPTION 2 (not supported)
					return new byte[]{0,0,11,0,6,1,0,17,0,1,0xFF,16,0,0,0,0,0,2};
				case 0x10: // LOGIN7, its database name at 68: ENVCHANGE SQL collation, LOGINACK TDS 7.4
					string name=Encoding.Unicode.GetString(data,BitConverter.ToUInt16(data,68),BitConverter.ToUInt16(data,70)*2);
					// Any user name and password are accepted, and only the database name is
					// checked against the loaded script names. SQL Server also checks the
					// credentials.
					dbName=sysobjects.ContainsKey(name)?name:throw new Exception("Cannot open database \""+name+"\" requested by the login.");
					return Bytes(new byte[]{0xE3,8,0,7,5},collation,new byte[]{0,0xAD,10,0,1,0x74,0,0,4,0,16,0,0,0},Done(0xFD,0,0));
				case 0x01: // SQL batch after ALL_HEADERS
					return Select(dbName,Encoding.Unicode.GetString(data,at,data.Length-at));
				case 0x03: // RPC after ALL_HEADERS: its name, 2 option bytes, then nvarchar parameters
					at+=2;
					string procName=ReadString(data,ref at,BitConverter.ToUInt16(data,at-2));
					// Only sp_sproc_columns can be called by RPC. Any other name gives an error,
					// including procedures from the loaded script, which SQL Server would run.
					string wanted=ignoreCase.Equals(procName,"sp_sproc_columns")?null:throw new Exception("Could not find stored procedure '"+procName+"'.");
					for(at+=3;at<data.Length;at++)
					{
						string parmName=ReadString(data,ref at,data[at-1]);
						at+=11;
						string value=ReadString(data,ref at,BitConverter.ToUInt16(data,at-2)/2);
						wanted=ignoreCase.Equals(parmName,"@procedure_name")?value:wanted;
					}
					// The result has just these eight columns, while SQL Server's sp_sproc_columns
					// also returns LENGTH, SCALE, NULLABLE and others.
					object[] sample={"","","","",(short)0,(short)0,"",0};
					return Result(sprocColumns,sample,sprocRows[dbName].Where(r=>wanted==null||ignoreCase.Equals(r[2],wanted)),0xFE);
			}
			throw new Exception("Message type "+type+" is not supported.");
		}

		static byte[] Select(string dbName,string sql)
		{
			Match m=Regex.Match(sql,@"^\s*SELECT\s+(?<s>\w+)(?:\s*,\s*(?<s>\w+))*\s+FROM\s+sysobjects"
				+@"(?:\s+WHERE\s+(?<c>\w+)\s*=\s*'(?<v>[^']*)'(?:\s+and\s+(?<c>\w+)\s*=\s*'(?<v>[^']*)')*)?\s*$",RegexOptions.IgnoreCase);
			string[] columns=m.Success?m.Groups["s"].Captures.Select(c=>c.Value).ToArray():throw new Exception("Incorrect syntax: "+sql);
			IEnumerable<Dictionary<string,string>> rows=sysobjects[dbName].Where(r=>m.Groups["c"].Captures.Select((c,k)=>ignoreCase.Equals(r[c.Value],m.Groups["v"].Captures[k].Value)).All(b=>b));
			return Result(columns,columns.Select(c=>(object)"").ToArray(),rows.Select(r=>columns.Select(c=>(object)r[c]).ToArray()),0xFD);
		}

		static string ReadString(byte[] data,ref int at,int length)
		{
			at+=length*2;
			return Encoding.Unicode.GetString(data,at-length*2,length*2);
		}

		// COLMETADATA with nvarchar, smallint or int columns as the sample's values are, a ROW each row, then DONE or DONEPROC
		static byte[] Result(string[] columns,object[] sample,IEnumerable<object[]> rows,byte doneToken)
		{
			List<object> parts=new List<object>{(byte)0x81,(short)columns.Length};
			for(int i=0;i<columns.Length;i++)
			{
				object type=sample[i] is string?Bytes((byte)0xE7,(short)256,collation):(byte)(sample[i] is short?0x34:0x38);
				parts.AddRange(new object[]{new byte[6],type,(byte)columns[i].Length,columns[i]});
			}
			long count=0;
			foreach(object[] row in rows)
			{
				parts.Add((byte)0xD1);
				parts.AddRange(row.Select(v=>v is string s?Bytes((short)(s.Length*2),s):v));
				count++;
			}
			parts.Add(Done(doneToken,0x10,count));
			return Bytes(parts.ToArray());
		}

		static byte[] Done(byte token,short status,long count)
		{
			return Bytes(token,status,(short)0,count);
		}

		// little-endian bytes of each byte, short, int, long, UTF-16LE string or byte array
		static byte[] Bytes(params object[] parts)
		{
			MemoryStream buffer=new MemoryStream();
			foreach(object part in parts)
				buffer.Write(part is byte b?new byte[]{b}:part is short n?BitConverter.GetBytes(n):part is int i?BitConverter.GetBytes(i)
					:part is long l?BitConverter.GetBytes(l):part is string s?Encoding.Unicode.GetBytes(s):(byte[])part);
			return buffer.ToArray();
		}
	}
}
