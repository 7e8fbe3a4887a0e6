/*
 * Checks that Period and PeriodArchive read their begin and end from yyyy-MM-dd text and reject
 * bad dates. It also checks that DeclarationJson round-trips a declaration's metadata together
 * with its data string and writes enums by name.
 */
using System;
using System.Collections.Generic;
using Bratania.Services.Archives.Protocol;
using Bratania.Services.Declarations.Protocol;
using Sage.Edi.Declarations.Data.Common;
using Sage.Edi.Declarations.Data.Fiscal;
using Xunit;

namespace Backend.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void Period_ParsesItsTwoIsoDates()
        {
            var period = new Period("2015-01-01", "2015-03-31");
            Assert.Equal(new DateTime(2015, 1, 1), period.Begin);
            Assert.Equal(new DateTime(2015, 3, 31), period.End);

            // An impossible day and month-only text both give ArgumentOutOfRangeException, while a
            // non-numeric month gives FormatException, so the exception type depends on how the
            // text is wrong.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Period("2015-01-01", "2015-02-30"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Period("2015-01", "2015-03-31"));
            Assert.Throws<FormatException>(() => new Period("2015-01-01", "2015-MM-31"));
        }

        [Fact]
        public void PeriodArchive_ParsesItsTwoIsoDates()
        {
            var period = new PeriodArchive("2014-01-01", "2014-03-31");
            Assert.Equal(new DateTime(2014, 1, 1), period.Begin);
            Assert.Equal(new DateTime(2014, 3, 31), period.End);
            // Only the begin date is invalid here, so a bad begin alone is enough to make the
            // constructor throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PeriodArchive("2014-04-31", "2014-05-31"));
        }

        [Fact]
        public void DeclarationJson_RoundTripsMetaDataWithEnumNames()
        {
            var tva = new EdiTva
            {
                JourTva = "19",
                Destinataires = new List<Destinataire> { new Destinataire { DestinataireType = TypeDestinataire.Dgfip } }
            };
            string json = DeclarationJson<EdiTva>.Serialize(tva, "payload");
            // The enum is written as its name, not as its number.
            Assert.Contains("\"Dgfip\"", json);

            var back = DeclarationJson<EdiTva>.Deserialize(json);
            Assert.Equal("payload", back.Data);
            Assert.Equal("19", back.MetaData.JourTva);
            Assert.Equal(TypeDestinataire.Dgfip, back.MetaData.Destinataires[0].DestinataireType);
            // A JSON null deserializes to null rather than throwing.
            Assert.Null(DeclarationJson<EdiTva>.Deserialize("null"));
        }
    }
}
