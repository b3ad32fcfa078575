/*<wtd-imports>*/
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using DorleRen.Framework;
using DorleRen.Framework.CoreUtility;
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.QueryEngine;
using DorleRen.Structure.Base;
using PathUtilities;
/*</wtd-imports>*/

namespace PowerAreas
{
	#region PowerAreaProvider
	/// <summary>
	/// Each interface member is implemented explicitly, so callers reach it only through one of the
	/// eight interfaces. Every Get call builds a new Error, Utility or data-access object, and
	/// nothing is cached or shared between calls.
	/// </summary>
	internal sealed class PowerAreaProvider : IWebPowerArea, ILogicPowerArea, IFramePowerArea, IDataPowerArea, IAspectPowerArea, IServicePowerArea, IGlobalPowerArea, ITestPowerArea
	{
		IError IWebPowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IWebPowerArea.GetIUtility()
		{
			return new Utility();
		}
		/// <summary>
		/// The logic class is looked up in the type's own assembly under its namespace plus
		/// ".Logic.", with the first character of the type name removed. For example, type "_Order"
		/// in namespace "Sales" gives "Sales.Logic.Order". A type with no namespace gives
		/// ".Logic.Order", because concatenating null adds nothing.
		/// </summary>
		object IWebPowerArea.FindLogicObject(Type type)
		{
			string AssemblyName = type.Assembly.FullName;
			string ModelName = type.Namespace;
			string FormName = type.Name;
			string LogicFormName = ModelName + ".Logic." + FormName.Substring(1);
			// The lookup ignores case. CreateInstance returns null when no type has that name, and
			// it needs a public parameterless constructor.
			return Assembly.Load(AssemblyName).CreateInstance(LogicFormName, true);
		}
		/// <summary>
		/// Per request: the values live in the current request's items.
		/// </summary>
		object IWebPowerArea.this[object Key]
		{
			// Outside a request, HttpContext.Current is null and both accessors throw. A key that
			// was never set reads as null.
			get { return System.Web.HttpContext.Current.Items[Key]; }
			set { System.Web.HttpContext.Current.Items[Key] = value; }
		}
		
		/// <summary>
		/// The Logic, Frame and Service areas offer only error and utility objects. Only the Data,
		/// Aspect and Global areas hand out data access.
		/// </summary>
		IError ILogicPowerArea.GetIError()
		{
			return new Error();
		}
		IUtility ILogicPowerArea.GetIUtility()
		{
			return new Utility();
		}
		
		IError IFramePowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IFramePowerArea.GetIUtility()
		{
			return new Utility();
		}

		IError IDataPowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IDataPowerArea.GetIUtility()
		{
			return new Utility();
		}
		IDataAccess IDataPowerArea.GetIDataAccess()
		{
			// Both settings come from ConfigLoader.ResolveFilePath using keys held in the resource
			// strings. The type name is parsed ignoring case, and Enum.Parse throws if it matches
			// no DatabaseType member.
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = (string)ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(70)),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(42)), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IDataPowerArea.GetIDataAccess(string databaseType, string connectionString)
		{
			// Both arguments are trimmed, so " 1 " and "1" give the same result. Enum.Parse also
			// accepts numeric text such as "1". A null argument throws at ToString.
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType.ToString().Trim(), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IDataPowerArea.GetIDataAccess(DatabaseType databaseType, string connectionString)
		{
			// The enum value is passed on without checking that it is a defined member.
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = databaseType,
				};
			return DataAccessFactory.Create(dbInfo);
		}
		
		IError IAspectPowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IAspectPowerArea.GetIUtility()
		{
			return new Utility();
		}
		/// <summary>
		/// The Aspect and Global areas repeat the three data-access members of IDataPowerArea line
		/// for line, so a change to how connections are built has to be made in all three places.
		/// </summary>
		IDataAccess IAspectPowerArea.GetIDataAccess()
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = (string)ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(70)),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(42)), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IAspectPowerArea.GetIDataAccess(string databaseType, string connectionString)
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType.ToString().Trim(), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IAspectPowerArea.GetIDataAccess(DatabaseType databaseType, string connectionString)
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = databaseType,
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IError IServicePowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IServicePowerArea.GetIUtility()
		{
			return new Utility();
		}
		IError IGlobalPowerArea.GetIError()
		{
			return new Error();
		}
		IUtility IGlobalPowerArea.GetIUtility()
		{
			return new Utility();
		}
		IDataAccess IGlobalPowerArea.GetIDataAccess()
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = (string)ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(70)),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(42)), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IGlobalPowerArea.GetIDataAccess(string databaseType, string connectionString)
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType.ToString().Trim(), true),
				};
			return DataAccessFactory.Create(dbInfo);
		}
		IDataAccess IGlobalPowerArea.GetIDataAccess(DatabaseType databaseType, string connectionString)
		{
			DatabaseInfo dbInfo =
				new DatabaseInfo
				{
					ConnectionString = connectionString.ToString().Trim(),
					DatabaseType = databaseType,
				};
			return DataAccessFactory.Create(dbInfo);
		}
		
		/// <summary>
		/// The test area exposes only a utility object, with no error or data-access member.
		/// </summary>
		IUtility ITestPowerArea.GetIUtility()
		{
			return new Utility();
		}
	}
	#endregion
	
}
