/*
 * Collects the reports found in declaration status replies and republishes them as a single JSON
 * text. Each AddDeclarationBilan call unzips the status details and extracts the report. It raises
 * the latest modification stamp when the report carries a later one, then stores the report. It
 * then reserializes the whole list as an object with a Bilans array through BilanConverter, which
 * turns repeating report elements into arrays.
 */
using Newtonsoft.Json;
using PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager;
using PmePaieEdiHelper.Core.EdiPortalServiceHelper;
using PmePaieEdiHelper.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using BilanConvert = PmePaieEdiHelper.Models.EdiPortalServices.BilanConverter;

namespace PmePaieEdiHelper.Models.EdiPortalServices
{
    public class DeclarationBilan : IDeclarationBilan
    {
        private XmlDocument docBilans;

        private List<XmlDocument> listBilans;
        /// <summary>
        /// Null until a report is added. Each successful add replaces it with the JSON of every
        /// report so far, so the cost of an add grows with the number of reports.
        /// </summary>
        public string bilan { get; set; }
        private DateTime lastModificationDateTime { get; set; }
        string IDeclarationBilan.Bilan
        {
            get => this.bilan;
        }
        DateTime IDeclarationBilan.LastModificationDateTime
        {
            get => this.lastModificationDateTime;
        }

        public void AddDeclarationBilan(DeclarationStatusInfo declarationStatus)
        {
            XmlDocument docStatusDetails = new XmlDocument();
            docStatusDetails.LoadXml(declarationStatus.StatusDetails.OuterXml);
            EdiDsnDeclarationFile ediDeclarationFile = new EdiDsnDeclarationFile();
            XmlDocument tempFile = ediDeclarationFile.ExtractBilan(docStatusDetails.UnZipXmlDocument(Encoding.UTF8));
            // When ExtractBilan finds no report it returns null, and the object is left unchanged.
            if(tempFile != null)
            {
                XmlDocument bilan = new XmlDocument();
                bilan.LoadXml(tempFile.OuterXml);
                XmlNode ModificationStamp = bilan.SelectSingleNode("//StatusDetails/StatusDetail/ModificationStamp");
                if (ModificationStamp != null)
                {
                    // DateTime.Parse follows the current culture and throws on text it cannot
                    // read. That exception leaves this method before the report is stored.
                    DateTime dtModificationStamp = DateTime.Parse(ModificationStamp.InnerText);
                    if (DateTime.Compare(this.lastModificationDateTime, dtModificationStamp) < 0)
                        this.lastModificationDateTime = dtModificationStamp;
                }
                XmlNode importedNode = this.docBilans.ImportNode(bilan.DocumentElement, true);
                this.docBilans.DocumentElement.AppendChild(importedNode);
                this.listBilans.Add(bilan);
                var root = new { Bilans = this.listBilans };
                this.bilan = JsonConvert.SerializeObject(root, new BilanConvert());
            }     
        }

        public DeclarationBilan()
        {
            this.docBilans = new XmlDocument();
            this.docBilans.AppendChild(this.docBilans.CreateElement("Bilans"));
            this.listBilans = new List<XmlDocument>();
            this.lastModificationDateTime = DateTime.MinValue;
        }
    }
}
