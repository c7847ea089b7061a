/*
 * Top-level shape of the device-list JSON, whose devices array is searched by remote-control id.
 */
using System.Collections.Generic;
namespace SelraRel
{
    public class RootObject
    {
        public List<Devices> devices { get; set; }
    }

}
