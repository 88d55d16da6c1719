/*
 * Carries paging input for a grid request, defaulting to page 1 with 10 rows, and carries back the
 * rows, total count, errors and extra data.
 */
using System.Collections;

namespace MelveVo.Plugin.Feed.ImportManager
{
    public class DataSourceRequest
    {
        public DataSourceRequest()
        {
            Page = 1;
            PageSize = 10;
        }

        public int Page { get; set; }
        public int PageSize { get; set; }
    }

    public class DataSourceResult
    {
        public object ExtraData { get; set; }
        public IEnumerable Data { get; set; }
        public object Errors { get; set; }
        public int Total { get; set; }
    }
}
