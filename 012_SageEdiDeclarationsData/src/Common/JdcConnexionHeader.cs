/*
 * Groups the connection values for a concentrator: identifiers, login and password, a
 * global-account flag and the concentrator kind.
 */
using System;

namespace Sage.Edi.Declarations.Data.Common
{
    public sealed class JdcConnexionHeader
    {
		public String CoolID { get; set; }

		public String LoginJDC { get; set; }

		public String PwdJDC { get; set; }

		public Boolean CompteGlobal { get; set; }

        public TypeConcentrateur Concentrateur { get; set; }
    }
}
