/*
 * Serializable page of query results: paging counters plus a DataList of type T, all publicly
 * settable.
 */
using System.Runtime.Serialization;

namespace DorleRen.Structure.Model
{
	[DataContract()]
	public sealed class PagePiece<T>
	{
		[DataMember()]
		public int PageSize { get; set; }
		[DataMember()]
		public int TotalPageNumber { get; set; }
		[DataMember()]
		public int TotalRecordNumber { get; set; }
		[DataMember()]
		public int CurrentStartIndex { get; set; }
		[DataMember()]
		public int CurrentEndIndex { get; set; }
		[DataMember()]
		public int CurrentPageSize { get; set; }
		[DataMember()]
		public int CurrentPageIndex { get; set; }
		/// <summary>
		/// T is the type of the whole payload, so a page of rows needs T itself to be a collection
		/// type.
		/// </summary>
		[DataMember()]
		public T DataList { get; set; }
	}
}
