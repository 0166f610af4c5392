/*
 * BaseResultWithData without the DataModel constraint, so T may be any type.
 */
using SydaTia.Extensions;
using SydaTia.Models.Response;

namespace SydaTia.Models.Response
{
    public class ResultWithListNoLimitData<T> : BaseResultWithData<T>
    {

    }
}
