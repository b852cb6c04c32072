/*
 * Turns one line of go-ios output into a level and message, which ResetDeviceCommand uses to spot
 * errors and the reboot notice.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DalreTix.Phone.Base
{
    /// <summary>
    /// Sample message: {"level":"info","msg":"device should be rebooting now. You can check the status by running 'ios info'","time":"2021-03-15T16:35:02-07:00"}
    /// </summary>
    struct GoIosJsonMessage
    {
        #region public properties

        public string level;
        public string msg;

        #endregion

        /// <summary>
        /// Compared lowercase, so ERROR and Error both count; a missing level is not an error.
        /// </summary>
        public bool IsError
        {
            get
            {
                return level != null && level.ToLower() == "error";
            }
        }

        public static GoIosJsonMessage FromJson(string json)
        {
            if(json == null)
            {
                return new GoIosJsonMessage() { level = "error", msg = "can't parse JSON" };
            }
            else if(json.Contains("ok") && json.Length < 5)
            {
                // A line under five characters containing ok, such as a bare ok, becomes an info
                // message without going through the JSON parser.
                return new GoIosJsonMessage() { level = "info", msg = "ok" };
            }
            try
            {
                JObject.Parse(json);
                return JsonConvert.DeserializeObject<GoIosJsonMessage>(json);
            }
            catch(JsonReaderException e)
            {
                // Unparsable JSON yields the same error message as null input.
                return new GoIosJsonMessage() { level = "error", msg = "can't parse JSON" };
            }

        }

    }
}
