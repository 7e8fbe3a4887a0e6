/*
 * Holds the remoting URI EbicsAdaptor uses to create its IEbicsAdaptorAgent client proxy.
 */
using System;
using Bratania.Shell.Adaptor;

namespace Bratania.Services.BankEbics.Adaptor
{
    public class IEbicsAdaptorAgentRegistration
    {
        public IEbicsAdaptorAgentRegistration()
        {
        }
	    public static readonly string Uri = "EbicsAdaptorAgent";
    }
}
