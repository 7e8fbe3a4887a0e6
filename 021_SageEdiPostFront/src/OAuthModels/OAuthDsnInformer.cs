/*
 * Public mutable implementation of IDsnInformer: four int properties with no range check, each 0
 * until set.
 */
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.OAuthModels
{
    public class OAuthDsnInformer : IDsnInformer
    {
        public int Nature {
            get; set;
        }

        public int Status {
            get; set; 
        }

        public int SendMode {
            get; set;
        }

        public int Count {
            get; set; 
        }
    }
}
