using System;
using DorleRen.Framework.QueryEngine;

namespace DorleRen.Structure.Model
{
	/// <summary>
	/// Provides for defining data source settings as a part of the Data Layer definition
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DataSourceAttribute : Attribute
	{
		DatabaseType dtDatabaseType;
		string strConnectionString;

		/// <summary>
		/// Initializes a new instance of the DataSourceAttribute object
		/// </summary>
		/// <param name="DatabaseType">A string representing the database type</param>
		/// <param name="ConnectionString">A string representing the connection string to the data source</param>
		public DataSourceAttribute(string DatabaseType, string ConnectionString)
		{
			strConnectionString = ConnectionString;
			// Parsing ignores case and surrounding spaces; an unknown name throws when the
			// attribute is read by reflection, not at compile time.
			dtDatabaseType = (DorleRen.Framework.QueryEngine.DatabaseType)Enum.Parse(typeof(DorleRen.Framework.QueryEngine.DatabaseType), DatabaseType.Trim(), true);
		}

		/// <summary>
		/// Specifies a DatabaseType value for the data source
		/// </summary>
		public DatabaseType DatabaseType
		{
			get
			{
				return dtDatabaseType;
			}

			set
			{
				dtDatabaseType = value;
			}
		}

		/// <summary>
		/// Specifies a string containing the connection string for the data source
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return strConnectionString;
			}

			set
			{
				strConnectionString = value;
			}
		}
	}
}
