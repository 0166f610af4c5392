/*
 * Empty non-generic base class from which AccountService and AppService derive.
 */
namespace SydaTia.ServiceLogic
{
    public class BaseService
    {
        public BaseService()
        {
        }
    }
}
