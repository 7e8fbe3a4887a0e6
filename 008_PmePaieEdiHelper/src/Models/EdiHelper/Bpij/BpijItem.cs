/*
 * One listed document: its publication time and the token that BpijHelper.DownloadFile places in
 * the download path.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;
using System;

namespace PmePaieEdiHelper.Models.EdiHelper.Bpij
{
    internal class BpijItem : IBpijItem
    {
        public DateTime publication { get; set; }

        public string fileToken { get; set; }

        DateTime IBpijItem.publication => this.publication;

        string IBpijItem.fileToken => this.fileToken;
    }
}
