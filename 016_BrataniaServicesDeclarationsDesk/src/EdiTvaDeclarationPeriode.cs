/*
 * Keeps a declaration period's start and end dates, which the constructor copies from an
 * IEdiTVADeclaration and CreateToTva writes back.
 */
using SageEdiTvaLib;
using System;

namespace Bratania.Services.Declarations.Desktop
{
    public class EdiTvaDeclarationPeriode
    {
        private DateTime _debut;

        public DateTime Debut
        {
            get { return _debut; }
            set { _debut = value; }
        }

        private DateTime _fin;

        public DateTime Fin
        {
            get { return _fin; }
            set { _fin = value; }
        }

        public EdiTvaDeclarationPeriode(IEdiTVADeclaration periode)
        {
            _debut = periode.Debut;
            _fin = periode.Fin;
        }

        /// <summary>
        /// Both dates are assigned unconditionally, so a default DateTime held here overwrites the
        /// target's value.
        /// </summary>
        public void CreateToTva(IEdiTVADeclaration periode)
        {
            periode.Debut = _debut;
            periode.Fin = _fin;
        } 
    }
}
