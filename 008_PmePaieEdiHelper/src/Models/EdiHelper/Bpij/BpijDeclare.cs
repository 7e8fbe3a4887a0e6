/*
 * One SIRET's entry in a listing response. BpijHelper merges entries by siret across pages and
 * windows, appending bpijItems, and on failure it sets status to KO and builds up the message.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;

namespace PmePaieEdiHelper.Models.EdiHelper.Bpij
{
    internal class BpijDeclare : IBpijDeclare
    {
        public string siret { get; set; }

        public BpijDeclareStatus status { get; set; }

        public string message { get; set; }

        public BpijItem[] bpijItems { get; set; }

        string IBpijDeclare.siret => this.siret;

        BpijDeclareStatus IBpijDeclare.status => this.status;

        string IBpijDeclare.message => this.message;

        IBpijItem[] IBpijDeclare.bpijItems => this.bpijItems;
    }
}
