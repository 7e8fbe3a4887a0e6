/*
 * One page of a listing response. BpijHelper keeps requesting further pages while currentPage is
 * below countPage.
 */
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;

namespace PmePaieEdiHelper.Models.EdiHelper.Bpij
{
    internal class BpijResponse : IBpijResponse
    {
        public BpijDeclarant declarant { get; set; }

        public int currentPage { get; set; }

        public int countPage { get; set; }

        IBpijDeclarant IBpijResponse.declarant => this.declarant;

        int IBpijResponse.currentPage => this.currentPage;

        int IBpijResponse.countPage => this.countPage;
    }
}
