/*
 * Holds one device record from the web API's JSON; the property names map directly to its keys,
 * and the whole record is sent back on upload.
 */
namespace SelraRel
{
    public class Devices
    {
        public string remotecontrol_id { get; set; }
        public string device_id { get; set; }
        public string alias { get; set; }
        public string groupid { get; set; }
        public string online_state { get; set; }
        public string description { get; set; }
    }
}
