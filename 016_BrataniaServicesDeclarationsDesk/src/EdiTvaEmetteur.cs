/*
 * Takes a snapshot of the seven string properties of an IEdiEmetteur2 sender in the constructor,
 * and CreateToTva copies them onto another IEdiEmetteur2, skipping any that are null so the target
 * keeps its existing value for those.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
    public class EdiTvaEmetteur
    {
        private string _code;

        private string _codeApplication;

        private string _eMail;

        private string _nom;

        private string _nomApplication;

        private string _sMS;

        private string _versionApplication;

        /// <summary>
        /// Each property is read once here, so later changes to the source emetteur are not
        /// reflected in this object.
        /// </summary>
        public EdiTvaEmetteur(IEdiEmetteur2 emetteur)
        {
            _code = emetteur.Code;
            _codeApplication = emetteur.CodeApplication;
            _eMail = emetteur.EMail;
            _nom = emetteur.Nom;
            _nomApplication = emetteur.NomApplication;
            _sMS = emetteur.SMS;
            _versionApplication = emetteur.VersionApplication;
        }

        /// <summary>
        /// Each field is null-checked separately, so an empty string still passes the check and
        /// overwrites the target's property.
        /// </summary>
        public void CreateToTva(IEdiEmetteur2 emetteur)
        {
            if (_code != null)
            {
                emetteur.Code = _code;
            }
            if(_codeApplication != null)
            {
                emetteur.CodeApplication = _codeApplication;
            }
            if (_eMail != null)
            {
                emetteur.EMail = _eMail;
            }
            if (_nom != null)
            {
                emetteur.Nom = _nom;
            }
            if (_nomApplication != null)
            {
                emetteur.NomApplication = _nomApplication;
            }
            if (_sMS != null)
            {
                emetteur.SMS = _sMS;
            }
            if (_versionApplication != null)
            {
                emetteur.VersionApplication = _versionApplication;
            }
        }
    }
}
