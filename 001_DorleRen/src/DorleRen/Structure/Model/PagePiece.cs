using System.Data;

using System.Runtime.Serialization;

namespace DorleRen.Structure.Model
{
	[DataContract()]
	public sealed class PagePiece
	{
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
