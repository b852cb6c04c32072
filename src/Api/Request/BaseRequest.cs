/*
 * Body of every API call: the server knows this machine, and the token it issued, by its device id.
 */
using DalreTix.Os;

namespace DalreTix.Api.Request
{
    public class BaseRequest
    {
        public string DeviceId { get; set; } = AppEnvironment.DeviceId;
    }

    public class ActivateByEmailRequest : BaseRequest
    {
        public string Email { get; set; }
    }

    public class PutSerialNumberRequest : BaseRequest
    {
        public string SerialNumber { get; set; }
        public string DeviceName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
