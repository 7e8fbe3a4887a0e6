/*
 * COM interface reached through IOAuthHelper.ApiCall: indicator rows for a period and Siret,
 * EdiOnline URLs with or without an int DsnFilter, and the client's user infos; dates travel as
 * strings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;
using System;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("2628DA08-DC45-46C5-87CE-B03AC5F6621D")]
    public interface IOAuthApiHelper
    {
        IDsnInformer[] GetIndicatorByPeriodSiren(string StartDate, string EndDate, string Siret);

        string GetUrlConnectToEdiOnline();

        string GetUrlConnectToEdiOnlineDsnWithFilter(int DsnFilter, string StartDate, string EndDate, string Siret);

        IClientUserInfos GetClientUserInfos();
    }
}
