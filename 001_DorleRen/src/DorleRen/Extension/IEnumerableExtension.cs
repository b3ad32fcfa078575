/*
 * Cuts one page out of a sequence and returns it with its paging figures in a PagePiece. The
 * sequence is counted, the page size and index are normalised, and the index is capped at the last
 * page. The page's 1-based start and end positions then drive a Skip/Take over the same sequence.
 */
using System.Base;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DorleRen.Structure.Model;

namespace DorleRen.Extension
{
    /// <summary>
    /// 集合类扩展类
    /// </summary>
    public static class IEnumerableExtension
    {
        #region 扩展方法：PagePartition 集合分页

        /// <summary>
        /// 集合分页（扩展方法）
        /// </summary>
        /// <typeparam name="T">集合元素数据类型</typeparam>
        /// <param name="DataList">数据集</param>
        /// <param name="pageSize">分页大小</param>
        /// <param name="pageIndex">分页索引</param>
        /// <returns>分页对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PagePiece<IEnumerable<T>> PagePartition<T>(this IEnumerable<T> DataList, int pageSize, int pageIndex)
        {
            ApplicationContext.PlatformCulture("F0F44C9D2E06E31477679E0DDA24FE6A7C7C37FD", "反射执行案例", ApplicationContext.TypeId.Method, "IEnumerableExtension");

            // Count() walks the whole sequence, and Skip/Take below walk it again.
            var allCount = DataList.Count();

            // An empty input returns early, so pageSize here is still the caller's value, even if
            // it is below 1.
            if (allCount == 0) { return new PagePiece<IEnumerable<T>>() { TotalRecordNumber = 0, TotalPageNumber = 0, CurrentPageIndex = 0, CurrentStartIndex = 0, CurrentEndIndex = 0, CurrentPageSize = 0, PageSize = pageSize, DataList = DataList }; }
            /*当每页取值小于1时默认值赋为20*/
            if (pageSize < 1) { pageSize = 20; }
            /*当前页码小于1是重置为1*/
            if (pageIndex < 1) { pageIndex = 1; }
            int totalRecordCount = allCount;
            // This rounds up, so a partial last page counts. For example, 45 records with a size
            // of 20 give 3 pages.
            int totalPageCount = int.Parse(System.Math.Ceiling((double)totalRecordCount / pageSize).ToString());
            int currentPageIndex;
            // A pageIndex past the end is capped at the last page. With 45 records, a size of 20
            // and pageIndex 5, the current page is 3.
            if (pageIndex < 1) { currentPageIndex = 1; } else if (pageIndex > totalPageCount) { currentPageIndex = totalPageCount; } else { currentPageIndex = pageIndex; }
            int currentStartIndex = (currentPageIndex - 1) * pageSize + 1;
            int currentEndIndex;
            // Only the last page can be short. On page 3 the start is 41 and the end is 45, so the
            // page holds 5 items.
            if (currentPageIndex == totalPageCount) { currentEndIndex = totalRecordCount; } else { currentEndIndex = currentStartIndex + pageSize - 1; }
            int currentPageSize = currentEndIndex - currentStartIndex + 1;
            // The start index is 1-based, so one is taken off for Skip. The result is deferred and
            // is read only when enumerated.
            var dataList = DataList.Skip(currentStartIndex - 1).Take(currentPageSize);
            return new PagePiece<IEnumerable<T>>()
            {
                TotalRecordNumber = totalRecordCount,
                TotalPageNumber = totalPageCount,
                CurrentPageIndex = currentPageIndex,
                CurrentStartIndex = currentStartIndex,
                CurrentEndIndex = currentEndIndex,
                CurrentPageSize = currentPageSize,
                PageSize = pageSize,
                DataList = dataList
            };
        }

        #endregion
    }
}
