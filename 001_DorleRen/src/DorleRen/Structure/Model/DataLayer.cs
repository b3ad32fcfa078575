/*
 * DataLayer is an abstract base class that runs stored procedures and paged queries for subclasses
 * through one IDataAccess. That IDataAccess is built on first use from attributes on the concrete
 * class. A caller fills Keys with input values and then calls Execute. Execute reads an XML config
 * file and finds the node whose path comes from the class's namespace, its name and its keys. From
 * that node it takes the procedure name and the parameter definitions, and builds
 * provider-specific parameters. It then runs the procedure and keeps the first table, the output
 * values and the return value. Transactions and PagePartition go through the same cached
 * IDataAccess.
 */
using System;
using System.Collections;

namespace DorleRen.Structure.Model
{
	/// <summary>
	/// A base class that can be used to access database.
	/// </summary>
	public abstract class DataLayer : DataModel
	{
		#region FIELDS
		/// <summary>
		/// Return value of the last Execute, taken from the final slot of the parameter array that
		/// SetParameters builds.
		/// </summary>
		int _ReturnValue;
		/// <summary>
		/// First result set of the last Execute, or null when the procedure returned no table.
		/// </summary>
		System.Data.DataTable _table;
		/// <summary>
		/// Output parameter values from the last Execute, keyed by parameter name without its first
		/// character. Execute clears it before refilling it.
		/// </summary>
		Hashtable _parameters = new Hashtable();
		/// <summary>
		/// Input values the caller sets before Execute. It is read by position in FullMetodName and
		/// by name in SetParameters, and it is cleared only after a successful Execute.
		/// </summary>
		UniversalList _parameterKeys = new UniversalList();
		/// <summary>
		/// Cached connection interface. Once built, it is reused for the life of the instance.
		/// </summary>
		DorleRen.Framework.QueryEngine.IDataAccess _IDA;
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Gets the database interface.
		/// </summary>
		public DorleRen.Framework.QueryEngine.IDataAccess DataAccess
		{
			get
			{
				// Built lazily, so the choice of database is made once per instance. TransBegin,
				// Execute and TransCommit on the same object therefore share one IDataAccess, and
				// with it one transaction.
				if (_IDA == null)
				{
					_IDA = BuildDatabaseAccess();
				}
				return _IDA;
			}
		}
			
		/// <summary>
		/// Gets the result of the stored procedure returns.
		/// </summary>
		public int ReturnValue
		{
			get
			{
				return _ReturnValue;
			}
		}

		/// <summary>
		/// Holds the table from the last Execute, or null when that call produced no result set.
		/// </summary>
		public System.Data.DataTable Table
		{
			get
			{
				return _table;
			}
		}

		/// <summary>
		/// Fill this before Execute. Its count and entries choose the XML node, and its named
		/// entries supply the input parameter values.
		/// </summary>
		public UniversalList Keys
		{
			get
			{
				return _parameterKeys;
			}
		}

		/// <summary>
		/// Reads an output parameter stored by the last Execute. A name that was not stored makes
		/// the Hashtable return null, so ToString throws NullReferenceException.
		/// </summary>
		public string this[string ParameterName]
		{
			get
			{
				return _parameters[ParameterName].ToString();
			}
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Every SQL fragment, XML name and type name in this class comes from the resource table
		/// through this numeric id.
		/// </summary>
		private static string LookupString(int id)
		{
			return Resources.ResourceStrings.qx67IuhTRW(id);
		}

		private DorleRen.Framework.QueryEngine.IDataAccess BuildDatabaseAccess()
		{
			DataSourceAttribute[] attribute;
			LoadBalance.DataSourceClusterAttribute[] clusterattribute;
			// GetCustomAttributes with an attribute type returns an array of that type, so the
			// as-casts succeed. Passing false ignores attributes declared on base classes, so only
			// the concrete subclass counts.
			clusterattribute = this.GetType().GetCustomAttributes(typeof(DorleRen.Structure.Model.LoadBalance.DataSourceClusterAttribute), false) as LoadBalance.DataSourceClusterAttribute[];
			attribute = this.GetType().GetCustomAttributes(typeof(DataSourceAttribute), false) as DataSourceAttribute[];
			// A cluster attribute takes priority over a DataSource attribute. When neither is
			// present, DataModel.PowerArea supplies its parameterless IDataAccess.
			if (clusterattribute.Length == 0)
			{
				if (attribute.Length == 0)
				{
					#region ERROR LOG
					System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(1368));
					#endregion
					return DataModel.PowerArea.GetIDataAccess();
				}
				else
				{
					System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(1412));
					string ConnectionString = attribute[0].ConnectionString;
					DorleRen.Framework.QueryEngine.DatabaseType DatabaseType = attribute[0].DatabaseType;
					return DataModel.PowerArea.GetIDataAccess(DatabaseType, ConnectionString);
				}
			}
			else
			{
				System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(1456));
				// Only the first cluster attribute is used. GetNextDatabase is called once here,
				// and the property caches the result, so one instance stays on one database.
				Databases.DatabaseEntry Database = new DatabaseSelection.DatabaseSelector(new DatabaseBalancing.DatabaseCluster(clusterattribute[0].Id)).GetNextDatabase();
				return DataModel.PowerArea.GetIDataAccess(Database.DatabaseType, Database.ConnectionString);
			}
		}
		
		private System.Data.DbType GetDbType(string sqldbType)
		{
			// The comparison uses the upper-cased name. The replacement names go through
			// Enum.Parse with ignoreCase set to true, so their case does not matter.
			string strtype = sqldbType.ToUpper();
			if (strtype == LookupString(1514))
			{
				sqldbType = LookupString(1618);
			}
			else if (strtype == LookupString(1536))
			{
				sqldbType = LookupString(1632);
			}
			else if (strtype == LookupString(1558) || strtype == LookupString(1578))
			{
				sqldbType = LookupString(1648);
			}
			else if (strtype == LookupString(1594))
			{
				sqldbType = LookupString(1664);
			}
			else
			{
				// Any unrecognized type name falls back to the DbType name with resource id 1648
				// instead of throwing.
				sqldbType = LookupString(1648);
			}
			return (System.Data.DbType)System.Enum.Parse(typeof(System.Data.DbType), sqldbType, true);
		}
		
		/// <summary>
		/// Builds the XPath that selects this procedure's node. The path comes from the namespace
		/// and class name, then one fragment per key carrying its 1-based position and the key
		/// entry. After the loop i is Count + 1, so i - 1 is the key count; two keys give i = 3 and
		/// a count of "2". The same class can therefore map to different nodes depending on how
		/// many keys were set and which ones.
		/// </summary>
		private string FullMetodName()
		{
			string space; string method; string fullName;
			space = this.GetType().Namespace;
			method = this.GetType().Name;
			fullName = space + LookupString(1684) + method;
			string ParameterNames = string.Empty;
			int i;
			for (i = 1; i <= _parameterKeys.Count; i++)
			{
				// The separator goes between fragments only, never before the first.
				if (i != 1)
				{
					ParameterNames += LookupString(1690);
				}
				ParameterNames += LookupString(1704) + i + LookupString(1720) + _parameterKeys[i - 1] + LookupString(1788);
			}
			return String.Concat(new string[] { LookupString(1796), fullName.Replace(LookupString(1684), LookupString(1860)), LookupString(1866), ParameterNames, LookupString(1878), (i - 1).ToString(), LookupString(1958) });
		}

		private string nodeSP()
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With a null XmlResolver, LoadXml resolves no external DTDs or entities.
			doc.XmlResolver = null;
			doc.LoadXml(PathUtilities.ConfigLoader.ReadCachedFile(PathUtilities.ConfigLoader.ResolveFilePath(LookupString(106))));

			// The procedure name is an attribute on the node. SelectSingleNode returns null when
			// no node matches the current keys, which makes this line throw
			// NullReferenceException.
			string result = doc.SelectSingleNode(FullMetodName()).Attributes[LookupString(1964)].Value.Trim();
			
			return result;
		}

		private System.Data.IDataParameter[] SetParameters(System.Collections.ArrayList outputParameterList)
		{
			string ParameterName = string.Empty;
			string ParameterType = string.Empty;
			string ParameterDirection = string.Empty;
			string ParameterSize = string.Empty;
			System.Data.IDataParameter[] dataParameter;
			#region xml결합
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(PathUtilities.ConfigLoader.ReadCachedFile(PathUtilities.ConfigLoader.ResolveFilePath(LookupString(106))));
			// The file is parsed again here. Keys must not change between nodeSP and this call, or
			// the two would select different nodes.
			System.Xml.XmlNodeList nodeLists = doc.SelectSingleNode(FullMetodName()).SelectNodes(LookupString(1976));

			// Arrays are covariant, so the element type must match the concrete parameter type
			// that DataAccess creates. Storing a different IDataParameter type into a typed array
			// throws ArrayTypeMismatchException.
			switch (this.DataAccess.DatabaseType)
			{
				case DorleRen.Framework.QueryEngine.DatabaseType.SQLServer:
					// Every branch allocates one extra slot beyond the XML parameters for the
					// return-value parameter. For example, three parameter nodes give an array of
					// four, with the return parameter at index 3.
					dataParameter = new System.Data.SqlClient.SqlParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.MySql:
					dataParameter = new MySqlConnector.MySqlParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.Oracle:
					dataParameter = new System.Data.OracleClient.OracleParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.OleDb:
					dataParameter = new System.Data.OleDb.OleDbParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.Odbc:
					dataParameter = new System.Data.Odbc.OdbcParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.SQLite:
					dataParameter = new System.Data.SQLite.SQLiteParameter[nodeLists.Count + 1];
					break;
				case DorleRen.Framework.QueryEngine.DatabaseType.PostgreSql:
					dataParameter = new Npgsql.NpgsqlParameter[nodeLists.Count + 1];
					break;
				default:
					dataParameter = new System.Data.IDataParameter[nodeLists.Count + 1];
					break;
			}

			for (int i = 0; i < nodeLists.Count; i++)
			{
				ParameterName = nodeLists.Item(i).Attributes[LookupString(1964)].Value.Trim();
				ParameterType = nodeLists.Item(i).Attributes[LookupString(1990)].Value.Trim();
				ParameterSize = nodeLists.Item(i).Attributes[LookupString(2002)].Value.Trim();
				ParameterDirection = nodeLists.Item(i).Attributes[LookupString(2014)].Value.Trim();
				// A node whose direction matches neither the input string nor the output string
				// gets no parameter, and its slot stays null.
				if (ParameterDirection.ToLower().Equals(LookupString(2036)))
				{
					// An empty size or the size string with id 2050 means the parameter is created
					// without a size. Any other size must parse as an int or int.Parse throws.
					if (ParameterSize.Equals(string.Empty) || ParameterSize.Equals(LookupString(2050)))
					{
						#region
						// The input value is looked up in Keys by the bare name from the XML. The
						// provider name gets the prefix string with id 2056.
						dataParameter[i] = this.DataAccess.CreateParameterInput(LookupString(2056) + ParameterName, this.GetDbType(ParameterType), this._parameterKeys[ParameterName]);
						#endregion
					}
					else
					{
						#region
						dataParameter[i] = this.DataAccess.CreateParameterInput(LookupString(2056) + ParameterName, this.GetDbType(ParameterType), int.Parse(ParameterSize), this._parameterKeys[ParameterName]);
						#endregion
					}
				}
				else if (ParameterDirection.ToLower().Equals(LookupString(2062)))
				{
					if (ParameterSize.Equals(string.Empty) || ParameterSize.Equals(LookupString(2050)))
					{
						#region
						dataParameter[i] = this.DataAccess.CreateParameterOutput(LookupString(2056) + ParameterName, this.GetDbType(ParameterType));
						#endregion
					}
					else
					{
						#region
						dataParameter[i] = this.DataAccess.CreateParameterOutput(LookupString(2056) + ParameterName, this.GetDbType(ParameterType), int.Parse(ParameterSize));
						#endregion
					}
					// Output parameters are also collected separately so that Execute can copy
					// their values after the call.
					outputParameterList.Add(dataParameter[i]);
				}
			}

			// The return-value parameter always occupies the last index, and Execute relies on
			// that position.
			dataParameter[nodeLists.Count] = this.DataAccess.CreateParameterReturn();
			#endregion

			return dataParameter;
		}
		/// <summary>
		/// Begins a database transaction.
		/// 트랜잭션을 시작합니다.
		/// </summary>
		public void TransBegin()
		{
			System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(2078));
			try
			{
				this.DataAccess.TransactionBegin();
			}
			catch (System.Exception lException)
			{
				// Failures are reported through Error.PrintError with a code from TracingDemoID.
				// They are then rethrown wrapped in a new Exception that keeps the original
				// message and inner exception.
				new DorleRen.Framework.ErrorManage.Error().PrintError(Convert.ToInt32(ErrorCodes.TracingDemoID.DemoE).ToString(), lException);
				throw new System.Exception(lException.Message, lException);
			}
		}

		/// <summary>
		/// Commits the database transaction.
		/// 현재 트랜잭션을 커밋합니다.
		/// </summary>
		public void TransCommit()
		{
			try
			{
				this.DataAccess.TransactionCommit();
			}
			catch (System.Exception lException)
			{
				new DorleRen.Framework.ErrorManage.Error().PrintError(Convert.ToInt32(ErrorCodes.TracingDemoID.DemoF).ToString(), lException);
				throw new System.Exception(lException.Message, lException);
			}
		}

		/// <summary>
		/// Rolls back the database transaction.
		/// 현재 트랜잭션을 롤백합니다.
		/// </summary>
		public void TransRollBack()
		{
			try
			{
				this.DataAccess.TransactionRollBack();
			}
			catch (System.Exception lException)
			{
				new DorleRen.Framework.ErrorManage.Error().PrintError(Convert.ToInt32(ErrorCodes.TracingDemoID.DemoG).ToString(), lException);
				throw new System.Exception(lException.Message, lException);
			}
		}

		/// <summary>
		/// Execute To Stored Procedure.
		/// (저장 프로시저 반환 결과를 조회)
		/// </summary>
		public void Execute()
		{
			System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(2102));
			try
			{
				System.Data.IDataParameter[] parameterArray;
				System.Collections.ArrayList outputParameterList = new System.Collections.ArrayList();
				// nodeSP and SetParameters must both run before the Keys are cleared, because both
				// rely on the same FullMetodName path.
				string sp = this.nodeSP();
				parameterArray = this.SetParameters(outputParameterList);
				System.Data.DataSet ds = new System.Data.DataSet();
				this.DataAccess.SpExecuteDataset(sp, ds, parameterArray);
				// Resetting the table first stops a previous call's table from surviving a call
				// that returns no result set.
				this._table = null;
				if (ds.Tables.Count != 0)
				{
					this._table = ds.Tables[0];
				}
				this._parameters.Clear();

				for (int parameterIndex = 0; parameterIndex < outputParameterList.Count; parameterIndex++)
				{
					var para = outputParameterList[parameterIndex] as System.Data.IDataParameter;
					// Remove(0, 1) drops the leading character of the provider name, which is
					// where the prefix from SetParameters sits. The indexer can then be read with
					// the bare XML name.
					this._parameters[para.ParameterName.Remove(0, 1)] = para.Value;
				}
				// GetLength(0) - 1 is the return-value slot added by SetParameters.
				this._ReturnValue = Convert.ToInt32(parameterArray[parameterArray.GetLength(0) - 1].Value);
				// Keys are cleared only on success. After an exception, the same keys are still in
				// place for a retry.
				this._parameterKeys.Clear();
			}
			catch (System.Exception lException)
			{
				new DorleRen.Framework.ErrorManage.Error().PrintError(Convert.ToInt32(ErrorCodes.TracingDemoID.DemoC).ToString(), lException);
				throw
					new System.Exception(lException.Message, lException);
			}
		}
		/// <summary>
		/// Paginatoin that uses the selected query statement.  
		/// 선택한 질의문을 이용한 페이지 네이션 용 객체입니다.
		/// </summary>
		public PagePiece PagePartition(string RecordSet, string Id, int PageSize, int PageIndex)
		{
			System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(2120));
			// Out-of-range inputs are corrected instead of rejected. For example, PageSize 0 and
			// PageIndex -3 become 20 and 1.
			if (PageSize < 1)
			{
				PageSize = 20;
			}
			if (PageIndex < 1)
			{
				PageIndex = 1;
			}
			string sql;
			// Only SQL Server is handled. Any other provider returns null before any SQL is built.
			if (this.DataAccess.DatabaseType != DorleRen.Framework.QueryEngine.DatabaseType.SQLServer)
			{
				return null;
			}
			// The wrapping applies only when the separator string with id 2166 appears after the
			// first character of the trimmed RecordSet.
			if (RecordSet.Trim().IndexOf(LookupString(2166)) > 0)
			{
				RecordSet = LookupString(2172) + RecordSet.Trim() + LookupString(2178);
			}
			sql = LookupString(2184);
			sql += LookupString(2218) + RecordSet.Trim() + LookupString(2306);
			sql += LookupString(2324) + PageSize + LookupString(2458);
			sql += LookupString(2466) + PageIndex + LookupString(2476);
			sql += LookupString(2542) + PageIndex + LookupString(2562);
			sql += LookupString(2688) + PageIndex + LookupString(2750);
			sql += LookupString(2756) + PageSize + LookupString(2858);
			sql += LookupString(2872) + PageSize + LookupString(3138);
			sql += LookupString(3152);
			sql += LookupString(3286);
			// PageSize and PageIndex are multiplied into the text. For example, 20 and 3 insert
			// 60.
			sql += LookupString(3432) + (PageSize * PageIndex) + LookupString(2166) + Id.Trim() + LookupString(3500) + RecordSet.Trim() + LookupString(2306);
			sql += LookupString(3516) + RecordSet.Trim() + LookupString(3752) + Id.Trim() + LookupString(2458);
			// Six Int32 output parameters receive the paging counts that the batch computes.
			System.Data.IDataParameter para1 = this.DataAccess.CreateParameterOutput(LookupString(3800), System.Data.DbType.Int32);
			System.Data.IDataParameter para2 = this.DataAccess.CreateParameterOutput(LookupString(3840), System.Data.DbType.Int32);
			System.Data.IDataParameter para3 = this.DataAccess.CreateParameterOutput(LookupString(3876), System.Data.DbType.Int32);
			System.Data.IDataParameter para4 = this.DataAccess.CreateParameterOutput(LookupString(3914), System.Data.DbType.Int32);
			System.Data.IDataParameter para5 = this.DataAccess.CreateParameterOutput(LookupString(3954), System.Data.DbType.Int32);
			System.Data.IDataParameter para6 = this.DataAccess.CreateParameterOutput(LookupString(3990), System.Data.DbType.Int32);
			System.Data.DataSet ds = new System.Data.DataSet();
			DataAccess.SqlExecuteDataset(sql, ds, new System.Data.IDataParameter[] { para1, para2, para3, para4, para5, para6 });
			// With no result set, every count is zero and the table is null. When para1 is zero,
			// the counts are zero but the first table is still returned.
			if (ds.Tables.Count == 0)
			{
				return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, null);
			}
			else if (Convert.ToInt32(para1.Value) == 0)
			{
				return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, ds.Tables[0]);
			}
			else
			{
				// The constructor receives the outputs in the order para2, para1, para4, para5,
				// para6, para3, not in the order they were declared. Keep this order when changing
				// either side.
				return new PagePiece(PageSize, Convert.ToInt32(para2.Value), Convert.ToInt32(para1.Value), Convert.ToInt32(para4.Value), Convert.ToInt32(para5.Value), Convert.ToInt32(para6.Value), Convert.ToInt32(para3.Value), ds.Tables[0]);
			}
		}

		/// <summary>
		/// Paginatoin that uses the selected query statement.  
		/// 선택한 질의문을 이용한 페이지 네이션 용 객체입니다.
		/// </summary>
		public PagePiece PagePartition(string RecordSet, int PageSize, int PageIndex)
		{
			System.Base.ApplicationContext.PlatformCulture(LookupString(1282), LookupString(1346), System.Base.ApplicationContext.TypeId.Method, LookupString(4026));
			if (PageSize < 1)
			{
				PageSize = 20;
			}
			if (PageIndex < 1)
			{
				PageIndex = 1;
			}
			string sql;
			if (this.DataAccess.DatabaseType != DorleRen.Framework.QueryEngine.DatabaseType.SQLServer)
			{
				return null;
			}
			// This overload uses the opposite test: the text with id 4078 is prefixed when the
			// separator string does not appear after the first character.
			if (RecordSet.Trim().IndexOf(LookupString(2166)) <= 0)
			{
				RecordSet = LookupString(4078) + RecordSet.Trim();
			}
			sql = LookupString(2184);
			sql += LookupString(4110);
			sql += LookupString(4164) + RecordSet.Trim() + LookupString(4276);
			sql += LookupString(2324) + PageSize + LookupString(2458);
			sql += LookupString(2466) + PageIndex + LookupString(2476);
			sql += LookupString(2542) + PageIndex + LookupString(2562);
			sql += LookupString(2688) + PageIndex + LookupString(2750);
			sql += LookupString(2756) + PageSize + LookupString(2858);
			sql += LookupString(2872) + PageSize + LookupString(3138);
			sql += LookupString(3152);
			sql += LookupString(4400);
			sql += LookupString(4506);
			sql += LookupString(4596);
			sql += LookupString(4678);
			sql += LookupString(4822);
			System.Data.IDataParameter para1 = this.DataAccess.CreateParameterOutput(LookupString(3800), System.Data.DbType.Int32);
			System.Data.IDataParameter para2 = this.DataAccess.CreateParameterOutput(LookupString(3840), System.Data.DbType.Int32);
			System.Data.IDataParameter para3 = this.DataAccess.CreateParameterOutput(LookupString(3876), System.Data.DbType.Int32);
			System.Data.IDataParameter para4 = this.DataAccess.CreateParameterOutput(LookupString(3914), System.Data.DbType.Int32);
			System.Data.IDataParameter para5 = this.DataAccess.CreateParameterOutput(LookupString(3954), System.Data.DbType.Int32);
			System.Data.IDataParameter para6 = this.DataAccess.CreateParameterOutput(LookupString(3990), System.Data.DbType.Int32);
			System.Data.DataSet ds = new System.Data.DataSet();
			DataAccess.SqlExecuteDataset(sql, ds, new System.Data.IDataParameter[] { para1, para2, para3, para4, para5, para6 });
			// The batch here yields an extra leading result set, so the page table is read from
			// index 1. Only the existence of index 0 is checked first.
			if (ds.Tables.Count == 0)
			{
				return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, null);
			}
			else if (Convert.ToInt32(para1.Value) == 0)
			{
				return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, ds.Tables[1]);
			}
			else
			{
				return new PagePiece(PageSize, Convert.ToInt32(para2.Value), Convert.ToInt32(para1.Value), Convert.ToInt32(para4.Value), Convert.ToInt32(para5.Value), Convert.ToInt32(para6.Value), Convert.ToInt32(para3.Value), ds.Tables[1]);
			}
		}

		#endregion
	}
}
