using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Informations relatives à une déclaration (télédéclaration ou téléservice).
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDual), Guid("ECC4A860-4901-48d4-9455-F4CC90B47D77")]
    public class DeclarationInfo
    {
        /// <summary>
        /// These fields back properties that are exposed to COM through an AutoDual interface with
        /// a fixed GUID and are serialized by property name. Adding, removing or reordering public
        /// members changes the dual interface seen by late- and early-bound COM clients.
        /// </summary>
        private string _declarationId;
        /// <summary>
        /// Unset, this field holds the first enum member, Unknown. In the same way, _documentFormat
        /// starts as Xml, the booleans start as false and _period starts as null.
        /// </summary>
        private OpCoCodeEnum _opCoCode;
        private string _userCode;
        private string _comments;
        /// <summary>
        /// When never assigned, this holds DateTime.MinValue, so readers cannot tell "not set" from
        /// a real value without a separate check.
        /// </summary>
        private DateTime _creationStamp;
        private Period _period;
        private string _description;     // SBMX-10129 Optimisation des performances de l'algo d'identification technique : Ajout de descriptif
        private string _documentHash;
        private DocumentFormatEnum _documentFormat;
        private bool _pdfResponse;
        private string _outputFileName;
        private bool _testFile;

        /// <summary>
        /// Déclaration.
        /// </summary>
        public string Description // SBMX-10129 Optimisation des performances de l'algo d'identification technique : Ajout de descriptif
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Identification globalement unique de la déclaration (télédéclaration ou téléservice) : date(AAAAMMJJ) + OpCo (CIL, SFR ou CCP) + "_" + uuid svnrev.
        /// </summary>
        public string DeclarationId
        {
            // No format check is made here; the composition described in the summary is up to
            // whoever builds the identifier.
            get { return _declarationId; }
            set { _declarationId = value; }
        }

        /// <summary>
        /// Code utilisateur, c.a.d. le code EDI de l'entreprise émettrice.
        /// </summary>
        public string UserCode
        {
            get { return _userCode; }
            set { _userCode = value; }
        }

        /// <summary>
        /// Code de l'OpCo qui gère la suite administrative de la télédéclaration, y compris la récupération des données de paie.
        /// </summary>
        public OpCoCodeEnum OpCoCode
        {
            get { return _opCoCode; }
            set { _opCoCode = value; }
        }


        /// <summary>
        /// Commentaires divers.
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public DateTime CreationStamp
        {
            get { return _creationStamp; }
            set { _creationStamp = value; }
        }

        /// <summary>
        /// Période de la télédéclaration (à ne pas confondre avec la période concernée par les données de la télédéclaration).
        /// </summary>
        public Period Period
        {
            // This can return null when the object was built with the parameterless constructor
            // and never assigned, so callers must check before using Begin or End.
            get { return _period; }
            set { _period = value; }
        }


        /// <summary>
        /// Hash du document (fichier) de déclaration à soumettre (sous forme de chaine de 40 caractères (base64 de sha1)).
        /// </summary>
        /// <remarks>
        /// Calculer un hash pour le document transfert permet de l'authentifier : il n'a pas été modifié depuis son émission initiale.
        /// </remarks>
        public string DocumentHash
        {
            get { return _documentHash; }
            set { _documentHash = value; }
        }

        /// <summary>
        /// Format du document de déclaration à soumettre (XML, ZIP(XML), EDI, ZIP(EDI)).
        /// </summary>
        /// <remarks>
        /// Indiquer le format du document transfert pour permettre la vérification de son hash.
        /// </remarks>
        public DocumentFormatEnum DocumentFormat
        {
            get { return _documentFormat; }
            set { _documentFormat = value; }
        }


        /// <summary>
        /// Demande d'impression du récapitulatif de la déclaration sous forme de document PDF.
        /// </summary>
        public bool PdfResponse
        {
            // Only the request flag is stored here; no PDF content is carried by this type.
            get { return _pdfResponse; }
            set { _pdfResponse = value; }
        }

        public string OutputFileName
        {
            get { return _outputFileName; }
            set { _outputFileName = value; }
        }


        /// <summary>
        /// Indique si le fichier a été généré par la fonctionnalité Test, ce fichier ne sera pas pris en compte dans les exploits et statistiques.
        /// </summary>
        public bool TestFile
        {
            get { return _testFile; }
            set { _testFile = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeclarationInfo() { }
    }
}
