/*
 * List result plus four paging integers read from the response: total pages, current page, total
 * item count and page size.
 */
using SydaTia.Extensions;
using SydaTia.Models.Response;

namespace SydaTia.Models.Response
{
    public class ResultWithListPagerData<T> : ResultWithListData<T>
        where T : DataModel
    {
        #region Properties

        public int TotalPage { get; set; }

        public int CurrentPage { get; set; }

        public int TotalNumber { get; set; }

        public int PageSize { get; set; }

        #endregion
    }
}
