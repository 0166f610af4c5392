/*
 * The same shape over BaseResultWithData1, restricting the payload to DataModel types.
 */
using SydaTia.Extensions;
using SydaTia.Models.Response;

namespace SydaTia.Models.Response
{
    public class ResultWithData1<T> : BaseResultWithData1<T>
        where T : DataModel
    {
    }
}
