using DorleRen.Structure.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace DorleRen.Framework.CoreUtility
{
    public sealed partial class Utility : IUtility
    {
        #region Basic function
        /// <summary>
        /// <para>Picture out-of-service watermarking add support Stream stream direct reading.<see cref="Utility.AddWaterMark"/></para>
        /// <para>Multiple watermarks can be added repeatedly, and the system currently has no limit. It is recommended to add less than 8 and it will be displayed beautifully.</para>
        /// </summary>
        /// <remarks>
        /// <para>Source image format: JPG, Bmp, PNG, GIF, TIFF, WMF, ICON.</para>
        /// <para>Save watermarked pictures to: BMP, PNG, GIF, TIFF.</para>
        /// <para>Gif remains animated, static gifs cannot be repaired.</para>
        /// <para>.net4.0 and above versions support new overloading. Program developers .net2.0 and .net3.0, please change the reference to asynchronous Task function to the synchronous function that has the same return value.</para>
        /// </remarks>
        /// <param name="SourceFile">Source image (real absolute path).</param>
        /// <param name="WaterText">Watermark text.</param>
        /// <param name="WaterTextFont">Watermark text font.</param>
        /// <param name="WaterTextBrush">Watermark text brush.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="TargetFile">Target image (real absolute path).</param>
        public async Task AddWaterMark(string SourceFile, string WaterText, Font WaterTextFont, Brush WaterTextBrush, int x, int y, string TargetFile)
        {
            // The text watermark overload does the drawing; its failures are logged there.
            await PictureTextWatermarkAsync(SourceFile, WaterText, WaterTextFont, WaterTextBrush, x, y, TargetFile);
        }
        #endregion

        /// <summary>
        /// <para>Data paging solution (used for memory data).<see cref="Utility.MDataPaging"/></para>
        /// </summary>
        /// <remarks>
        /// <para>.net4.0 and above versions support new overloading. Program developers .net2.0 and .net3.0, please change the reference to asynchronous Task function to the synchronous function that has the same return value.</para>
        /// </remarks>
        /// <param name="Table">Data source object to be paged</param>
        /// <param name="PageSize">The number of data to be displayed per page</param>
        /// <param name="PageIndex">Page number</param>
        public async Task<PagePiece> MDataPaging(DataTable Table, int PageSize, int PageIndex)
        {
            return await Task.Run(() =>
            {
                System.Base.ApplicationContext.PlatformCulture(global::Resources.ResourceStrings.GetString(16254), global::Resources.ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, global::Resources.ResourceStrings.GetString(20772));
                System.Base.ApplicationContext.HashObjectMap(3);

                // These early returns happen before PageSize is defaulted, so an empty result
                // carries the caller's raw PageSize, even if it is zero or negative. A null table
                // yields a null data field, while an empty table is handed back as it is.
                if (Table == null)
                    return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, null);
                if (Table.Rows.Count == 0)
                    return new PagePiece(PageSize, 0, 0, 0, 0, 0, 0, Table);

                // Checking the empty table first means TotalPageNumber is never 0 below, so
                // RealPageIndex is always at least 1.
                if (PageSize < 1)
                    PageSize = 20;

                if (PageIndex < 1)
                    PageIndex = 1;

                #region Calculation page parameters
                var TotalRecordNumber = Table.Rows.Count;//Total number of data items
                // Total pages is the ceiling of rows over page size, so 45 rows at 20 per page
                // give 2.25, rounded up to 3. Math.Ceiling yields a whole number, so its text
                // always parses as an int.
                var TotalPageNumber = int.Parse(Math.Ceiling(TotalRecordNumber / Convert.ToDouble(PageSize)).ToString());//Total number of pagination pages
                int RealPageIndex;//The page number of the current page
                if (PageIndex <= 1)
                {
                    RealPageIndex = 1;
                }
                else
                {
                    // A page number past the end is clamped to the last page rather than returning
                    // an empty page. Asking for page 7 of 3 gives page 3.
                    if (PageIndex > TotalPageNumber)
                    {
                        RealPageIndex = TotalPageNumber;
                    }
                    else
                    {
                        RealPageIndex = PageIndex;
                    }
                }
                // Start and end positions are 1-based and inclusive. With 45 rows, 20 per page and
                // page 3, the start is 41.
                var StartIndex = (RealPageIndex - 1) * PageSize + 1;//The starting number of the current page
                int EndIndex;//End number of current page
                // Only the last page can be short, so its end is the row count rather than start
                // plus size. Page 3 of 45 rows ends at 45, not 60.
                if (RealPageIndex == TotalPageNumber)
                {
                    EndIndex = TotalRecordNumber;
                }
                else
                {
                    EndIndex = StartIndex + PageSize - 1;
                }
                // Page 3 of 45 rows holds 45 - 41 + 1 = 5 rows. Every other page holds exactly
                // PageSize rows.
                int CurrentPageSize = EndIndex - StartIndex + 1;//The number of data displayed on the current page
                #endregion Calculate page parameters

                #region Data paging
                // Clone copies the schema only. Each row must be copied value by value into a new
                // row, because a DataRow that already belongs to one table cannot be added to
                // another.
                var resultTable = Table.Clone();//Create a structure-only clone with the same data structure
                // The loop turns the 1-based inclusive range into 0-based row indexes. Positions
                // 41..45 read rows 40..44.
                for (var i = StartIndex - 1; i <= EndIndex - 1; i++)
                {
                    DataRow dr = Table.Rows[i];
                    DataRow ndr = resultTable.NewRow();

                    foreach (DataColumn nc in Table.Columns)
                    {
                        // Values are matched by column name, which works because the clone has the
                        // same columns as the source.
                        ndr[nc.ColumnName] = dr[nc.ColumnName];
                    }

                    resultTable.Rows.Add(ndr);
                }
                #endregion

                return new PagePiece(PageSize, TotalPageNumber, TotalRecordNumber, StartIndex, EndIndex, CurrentPageSize, RealPageIndex, resultTable);
            });
        }

        /// <summary>
        /// <para>Data paging solution list data (for Lambda assignment).<see cref="Utility.LambdaPaging"/></para>
        /// </summary>
        /// <remarks>
        /// <para>This method is used to perform batch query tasks of Object list data paging by Lambda assignment.</para>
        /// <para>PagePiece is a data paging result structure that contains a field for storing paging results.PagePiece.DataList </para>
        /// <para>.net4.0 and above versions support new overloading. Program developers .net2.0 and .net3.0, please change the reference to asynchronous Task function to the synchronous function that has the same return value.</para>
        /// </remarks>
        /// <param name="DataList">A generic List object that holds data that requires pagination. . </param>
        /// <param name="pageSize">The number of data to display per page.</param>
        /// <param name="pageIndex">Current page number.</param>
        public async Task<PagePiece<List<T>>> LambdaPaging<T>(List<T> DataList, int pageSize, int pageIndex) where T : class
        {
            return await Task.Run(() =>
            {
                System.Base.ApplicationContext.PlatformCulture(global::Resources.ResourceStrings.GetString(16254), global::Resources.ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, global::Resources.ResourceStrings.GetString(20904));
                System.Base.ApplicationContext.HashObjectMap(3);

                // A null list is not checked and fails here. An empty list returns early with all
                // counters at 0 and the same list instance as its data.
                var TotalRecordNumber = DataList.Count();//Total record
                if (TotalRecordNumber == 0)
                    return new PagePiece<List<T>>() { TotalRecordNumber = 0, TotalPageNumber = 0, CurrentPageIndex = 0, CurrentStartIndex = 0, CurrentEndIndex = 0, CurrentPageSize = 0, PageSize = pageSize, DataList = DataList };

                // Page size and index are defaulted only after the empty check, so the empty
                // result keeps the caller's pageSize unchanged.
                if (pageSize < 1) pageSize = 20;//Default each page.20 bar data
                if (pageIndex < 1) pageIndex = 1;//Default the first page

                #region Calculation pagination parameters
                // Same ceiling as the table version: 45 items at 20 per page give 3 pages. A
                // non-empty list always gives at least 1 page.
                var TotalPageNumber = int.Parse(Math.Ceiling(TotalRecordNumber / Convert.ToDouble(pageSize)).ToString());//Calculation total pages
                int RealPageIndex;//Paging result page number
                if (pageIndex < 1)
                {
                    RealPageIndex = 1;
                }
                else
                {
                    // An index past the end is clamped to the last page, so page 7 of 3 returns
                    // page 3's items.
                    if (pageIndex > TotalPageNumber)
                    {
                        RealPageIndex = TotalPageNumber;
                    }
                    else
                    {
                        RealPageIndex = pageIndex;
                    }
                }
                var CurrentStartIndex = (RealPageIndex - 1) * pageSize + 1;//Current start index number
                int CurrentEndIndex;//End index number of current page
                // Only the last page ends at the item count. The others end at start plus pageSize
                // minus 1.
                if (RealPageIndex == TotalPageNumber)
                {
                    CurrentEndIndex = TotalRecordNumber;
                }
                else
                {
                    CurrentEndIndex = CurrentStartIndex + pageSize - 1;
                }
                int CurrentPageSize = CurrentEndIndex - CurrentStartIndex + 1;//Current page displays the number of data
                #endregion Calculate page parameters

                #region Obtain paging data
                // Skip takes a 0-based count, so position 41 becomes Skip(40). Take(5) then
                // returns items 41..45, and ToList gives the page its own list.
                var result = DataList.Skip(CurrentStartIndex - 1).Take(CurrentPageSize).ToList();
                #endregion

                return new PagePiece<List<T>>() { TotalRecordNumber = TotalRecordNumber, TotalPageNumber = TotalPageNumber, CurrentPageIndex = RealPageIndex, CurrentStartIndex = CurrentStartIndex, CurrentEndIndex = CurrentEndIndex, CurrentPageSize = CurrentPageSize, PageSize = pageSize, DataList = result };
            });
        }

        /// <summary>
        /// <para>Query data paging solution.<see cref="Utility.QueryPaging"/></para>
        /// </summary>
        /// <remarks>
        /// <para>.net4.0 and above versions support new overloading. Program developers .net2.0 and .net3.0, please change the reference to asynchronous Task function to the synchronous function that has the same return value.</para>
        /// </remarks>
        public async Task<PagePiece<List<T>>> QueryPaging<T>(IQueryable<T> DataList, int pageSize, int pageIndex) where T : class
        {
            return await Task.Run(() =>
            {
                System.Base.ApplicationContext.PlatformCulture(global::Resources.ResourceStrings.GetString(16254), global::Resources.ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, global::Resources.ResourceStrings.GetString(20834));
                System.Base.ApplicationContext.HashObjectMap(3);

                // Count runs as its own query against the source, and Skip/Take later run a second
                // one. If the source changes between the two, the totals may not match the
                // returned rows.
                var TotalRecordNumber = DataList.Count();//Total record
                // In the empty case, ToList still evaluates the query, and the result is a new
                // list rather than the queryable itself.
                if (TotalRecordNumber == 0)
                    return new PagePiece<List<T>>() { TotalRecordNumber = 0, TotalPageNumber = 0, CurrentPageIndex = 0, CurrentStartIndex = 0, CurrentEndIndex = 0, CurrentPageSize = 0, PageSize = pageSize, DataList = DataList.ToList() };

                if (pageSize < 1) pageSize = 20;//Default each page.20 bar data
                if (pageIndex < 1) pageIndex = 1;//Default the first page

                #region Calculation pagination parameters
                // Same page arithmetic as the list version: 45 records at 20 per page give 3
                // pages, and page 3 spans positions 41..45.
                var TotalPageNumber = int.Parse(Math.Ceiling(TotalRecordNumber / Convert.ToDouble(pageSize)).ToString());//Calculation total pages
                int RealPageIndex;//Paging result page number
                if (pageIndex < 1)
                {
                    RealPageIndex = 1;
                }
                else
                {
                    // An index past the end is clamped to the last page, so page 7 of 3 returns
                    // page 3.
                    if (pageIndex > TotalPageNumber)
                    {
                        RealPageIndex = TotalPageNumber;
                    }
                    else
                    {
                        RealPageIndex = pageIndex;
                    }
                }
                var CurrentStartIndex = (RealPageIndex - 1) * pageSize + 1;//Current start index number
                int CurrentEndIndex;//End index number of current page
                if (RealPageIndex == TotalPageNumber)
                {
                    CurrentEndIndex = TotalRecordNumber;
                }
                else
                {
                    CurrentEndIndex = CurrentStartIndex + pageSize - 1;
                }
                int CurrentPageSize = CurrentEndIndex - CurrentStartIndex + 1;//Current page displays the number of data
                #endregion Calculate page parameters

                #region Obtain paging data
                // Skip and Take are composed onto the query before ToList, so only the requested
                // page is materialized. Some query providers require an ordered source before Skip
                // will run.
                var result = DataList.Skip(CurrentStartIndex - 1).Take(CurrentPageSize).ToList();
                #endregion

                return new PagePiece<List<T>>() { TotalRecordNumber = TotalRecordNumber, TotalPageNumber = TotalPageNumber, CurrentPageIndex = RealPageIndex, CurrentStartIndex = CurrentStartIndex, CurrentEndIndex = CurrentEndIndex, CurrentPageSize = CurrentPageSize, PageSize = pageSize, DataList = result };
            });
        }
    }
}
