/*
 * Plain mutable implementation of IFpoc with auto-properties only, holding one record's
 * identifiers, two dates, Producteur and Porteur strings and raw XML.
 */
using Sage.EdiPostFront.ComModels;
using System;

namespace Sage.EdiPostFront.FpocModels
{
    public class Fpoc : IFpoc
    {
        public string SiretDeclarant {
            get;
            set; 
        }

        public string Siren {
            get;
            set; 
        }

        public string Nic {
            get;
            set; 
        }

        public string Ensemble {
            get;
            set; 
        }

        /// <summary>
        /// Publication and Production are plain DateTime, so an unset value reads as
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime Publication {
            get;
            set; 
        }

        public DateTime Production {
            get;
            set; 
        }

        public string Producteur {
            get;
            set; 
        }

        public string Porteur {
            get;
            set; 
        }

        public string XmlContent {
            get;
            set; 
        }
    }
}
