/*
 * Client for a registry service reached by WCF over basic HTTP on the local machine, passing get,
 * set and delete calls straight to the service. Two static helpers convert strings to and from the
 * byte form used for stored proxy credentials.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.ServiceModel;
using LANTARIACustomBootStrapper.RegistryService;

namespace LANTARIACustomBootStrapper.Classes
{
    public class RegistryServiceHelper
    {
        private readonly IRegistryService Client;


        public RegistryServiceHelper()
        {
            var address = string.Format("http://localhost:8524/RegistryService");
            var channelFactory = new ChannelFactory<IRegistryService>(new BasicHttpBinding());
            // The channel is created but not opened here; WCF opens it on the first call, so an
            // unreachable service shows up then as an exception.
            this.Client = channelFactory.CreateChannel(new EndpointAddress(address));
        }

        public bool DeleteRegistry(string key)
        {
            return Client.DeleteRegistry(key);
        }

        public object GetValue(string registryKeyName)
        {
            return Client.GetValue(registryKeyName);
        }

        public void SetValue(string registryKeyName, object value, Microsoft.Win32.RegistryValueKind registryValueKind = RegistryValueKind.String)
        {
            Client.SetValue(registryKeyName, value, registryValueKind);
        }
        public static string ConvertToString(byte[] regValue)
        {
            // Null or empty input gives an empty string.
            string value = string.Empty;
            if (regValue != null)
            {
                if (regValue.Length != 0)
                {
                    var decArr = new byte[regValue.Length];
                    int index = 0;
                    // Reverses ConvertToArray by subtracting 32 and the byte's own position, e.g.
                    // 97,99 gives 65,66, which is AB. The lambda reads index lazily as foreach
                    // pulls each item, before index++, so it sees that item's position. A result
                    // below zero wraps the char, and Convert.ToByte then throws OverflowException.
                    foreach(var i in regValue.Select(by => (char)by).Select(ch => (char)(ch - 32)).Select(ch => (char)(ch - Convert.ToChar(index))))
                    {
                        decArr[index] = Convert.ToByte(i);
                        index++;
                    }
                    value = System.Text.Encoding.ASCII.GetString(decArr);
                }
            }
            return value;
        }
        public static byte[] ConvertToArray(string value)
        {
            byte[] convertedArray= null;
            if (!string.IsNullOrEmpty(value))
            {
                // Characters outside ASCII become question marks here.
                var arr = System.Text.Encoding.ASCII.GetBytes(value);
                var encArr = new byte[arr.Length];
                int index2 = 0;
                // Each byte gets 32 plus its position added, e.g. AB gives 97,99. A sum above 255
                // makes Convert.ToByte throw OverflowException.
                foreach (var i in arr.Select(by => (char)by).Select(ch => (char)(ch + 32)).Select(ch => (char)(ch + Convert.ToChar(index2))))
                {
                    encArr[index2] = Convert.ToByte(i);
                    index2++;
                }
                if (encArr.Length != 0)
                {
                    convertedArray = encArr;
                }
            }            
            // Null or empty input gives null, not an empty array.
            return convertedArray;
        }

    }
}
