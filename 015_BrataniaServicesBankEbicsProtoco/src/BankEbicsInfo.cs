/*
 * Plain data holder for a bank's name, bank code and BIC, marked serializable and exposed to COM;
 * it has no logic, so each property returns whatever was last set, or null before that.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("4c32df2e-6405-8480-bc5d-4f95468c8c39")]
    public class BankEbicsInfo
    {
        private string _nombanque;        
        private string _codeBanque;        
        private string _codeBic;

        /// <summary>
        /// Public parameterless constructor lets COM clients and serializers create instances.
        /// </summary>
        public BankEbicsInfo()
        {
        }


        public string NomBanque
        {
            get { return _nombanque; }
            set { _nombanque = value; }
        }
        public string CodeBanque
        {
            get { return _codeBanque; }
            set { _codeBanque = value; }
        }
        public string CodeBic
        {
            get { return _codeBic; }
            set { _codeBic = value; }
        }



    }
}
