/*
 * Closes BaseResultWithData over a single payload type derived from DataModel.
 */
using SydaTia.Extensions;
using SydaTia.Models.Response;

namespace SydaTia.Models.Response
{
    public class ResultWithData<T> : BaseResultWithData<T>
        where T : DataModel
    {
    }
}
