/*
 * Returns the text form of the first address that DNS lists for the local host name.
 */
using System.Net;

namespace GARLAVEX.RetailFramework
{
	public static class NetUtils
	{
        public static string GetIPAddress()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList[0].ToString();
        }

	    
	}
}
