/*
 * Read-only description of one CRM: IdEnvoi, DatePublication, Regime and Fraction strings, a
 * result state, a compression kind, and a file's name, content and clear content.
 */
using System.Runtime.InteropServices;
using Sage.EdiPostFront.PasModel.PasResultCrm;
using Sage.EdiPostFront.PasModels;

namespace Sage.EdiPostFront.ComModels.Pas.PasResultCrm
{
    [ComVisible(true)]
    [Guid("83FF37A2-F86A-48C0-B773-F414A7FE4BD2")]
    public interface IPasResultCrm
    {
        string IdEnvoi
        {
            get;
        }

        string DatePublication
        {
            get;
        }

        string Regime
        {
            get;
        }

        string Fraction
        {
            get;
        }

        /// <summary>
        /// Resultat is Disponible or NonRestitue, and Compression below is None, Deflate or Gzip.
        /// </summary>
        PasCrmResultat Resultat
        {
            get;
        }

        PasCrmCompression Compression
        {
            get;
        }

        string FileName
        {
            get;
        }

        string FileContent
        {
            get;
        }

        string FileClearContent
        {
            get;
        }
    }
}
