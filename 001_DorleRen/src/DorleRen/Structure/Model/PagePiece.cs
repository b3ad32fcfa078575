/*
 * Serializable page of query results carrying a DataTable; values are set once through the
 * constructor and then only read, while the private setters still let DataContractSerializer fill
 * them when deserializing.
 */
using System.Data;

using System.Runtime.Serialization;

namespace DorleRen.Structure.Model
{
	[DataContract()]
	public sealed class PagePiece
	{
		/// <summary>
		/// Takes the values in the order of the properties below.
		/// </summary>
		public PagePiece(int PageSize, int TotalPageNumber, int TotalRecordNumber, int CurrentStartIndex, int CurrentEndIndex, int CurrentPageSize, int CurrentPageIndex, DataTable Table)
		{
			this.PageSize = PageSize;
			this.TotalPageNumber = TotalPageNumber;
			this.TotalRecordNumber = TotalRecordNumber;
			this.CurrentStartIndex = CurrentStartIndex;
			this.CurrentEndIndex = CurrentEndIndex;
			this.CurrentPageSize = CurrentPageSize;
			this.CurrentPageIndex = CurrentPageIndex;
			this.Table = Table;
		}
		[DataMember()]
		public int PageSize { get; private set; }
		[DataMember()]
		public int TotalPageNumber { get; private set; }
		[DataMember()]
		public int TotalRecordNumber { get; private set; }
		[DataMember()]
		public int CurrentStartIndex { get; private set; }
		[DataMember()]
		public int CurrentEndIndex { get; private set; }
		[DataMember()]
		public int CurrentPageSize { get; private set; }
		[DataMember()]
		public int CurrentPageIndex { get; private set; }
		[DataMember()]
		public DataTable Table { get; private set; }
	}
}
