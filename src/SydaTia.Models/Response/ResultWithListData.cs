/*
 * BaseResultWithData whose payload is a List of items derived from DataModel.
 */
using System.Collections.Generic;
using SydaTia.Extensions;
using SydaTia.Models.Response;

namespace SydaTia.Models.Response
{
    public class ResultWithListData<T> : BaseResultWithData<List<T>>
        where T : DataModel
    {

    }
}
